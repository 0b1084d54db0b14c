/*
 * A MonoBehaviour whose Start and Update are empty, so attaching it adds no behavior.
 */
using UnityEngine;

public class Wardrobe : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
