using TMPro;
using UnityEngine;

/// <summary>
/// Sets an orange outline, 0.2 wide, on this object's TextMeshPro text.
/// </summary>
public class TextOutLine : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        TextMeshPro myText = GetComponent<TextMeshPro>();
        myText.outlineWidth = 0.2f;
        myText.outlineColor = new UnityEngine.Color32(255, 128, 0, 255);
    }

    private void Awake()
    {
        TextMeshPro myText = GetComponent<TextMeshPro>();
        myText.outlineWidth = 0.2f;
        myText.outlineColor = new UnityEngine.Color32(255, 128, 0, 255);
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
