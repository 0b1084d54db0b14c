/*
 * Holds four lists of scene transforms, grouped under NPC role names.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCManager : MonoBehaviour
{
    public List<Transform> joggerPoints;
    public List<Transform> golferPoints;
    public List<Transform> karterPoints;
    public List<Transform> wandererPoints;
}
