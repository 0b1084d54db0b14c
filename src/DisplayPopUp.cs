using UnityEngine;

/// <summary>
/// Pops its object: it grows to popScale when enabled or asked, then eases back to normal size.
/// </summary>
public class DisplayPopUp : MonoBehaviour
{
    public float popScale = 1.2f;
    public float shrinkSpeed = 1f;

    private void OnEnable()
    {
        IncreaseSize();
    }

    public void IncreaseSize()
    {
        transform.localScale = popScale * Vector3.one;
    }

    private void Update()
    {
        transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, shrinkSpeed * Time.deltaTime);
    }
}
