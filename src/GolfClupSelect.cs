/*
 * Swaps a UI Image among default, hover and clicked sprites as the pointer enters it, leaves it
 * and clicks it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class GolfClupSelect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Sprite DefaultSprite;
    public Sprite HoverSprite;
    public Sprite SelectedSprite;
    private Image image;
    private bool isSelected = false;
    
    void Start()
    {
        // Loading from Resources in Start replaces any sprites assigned in the inspector.
        DefaultSprite = Resources.Load<Sprite>("Art/UI/Generic/Special Buttion/Special Button Default");;
        HoverSprite = Resources.Load<Sprite>("Art/UI/Generic/Special Buttion/Special Button Hover");;
        SelectedSprite = Resources.Load<Sprite>("Art/UI/Generic/Special Buttion/Special Button Clicked");
        image = GetComponent<Image>();

    }
    
    /// <summary>
    /// This explicit interface method only forwards to the public OnPointerOver.
    /// </summary>
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        OnPointerOver(eventData);
    }

    public void OnPointerOver(PointerEventData eventData)
    {
        Debug.Log("hover");
        image.sprite = HoverSprite;
    }

    /// <summary>
    /// Exit restores the default sprite even after a click, so the clicked sprite lasts only until
    /// the pointer leaves.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        image.sprite = DefaultSprite;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        image.sprite = SelectedSprite;
    }
}
