/*
 * On Awake, moves this object onto the layer named by the serialized string.
 */
using UnityEngine;

public class LayerSetter : MonoBehaviour
{

    [SerializeField] private string layer;

    private void Awake()
    {
        SetLayer();
    }

    private void SetLayer()
    {
        gameObject.layer = LayerMask.NameToLayer(layer);
    }
}
