/*
 * Keeps a reference to a list GameObject for a list-building UI.
 */
using UnityEngine;

public class ListCreateUI : MonoBehaviour
{
    public GameObject ListObject;


    private void CreateList() {

    }
}
