/*
 * Base for a clickable inventory item. While it is enabled it listens to its Button; a click on an
 * item not already marked Selected asks InventoryManager to select its category and index. SetNFT
 * and OnDeselect are empty hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public class NFTselector : MonoBehaviour
{
    public NFTTypes Category;
    public RawImage NFTImage;

    public Button b;

    public GameObject Selected;

    public int NFTNumber;

    protected virtual void Start()
    {
        b = GetComponent<Button>();
    }


    public virtual void SetNFT()
    {

    }

    private void OnDestroy()
    {

    }

    private void OnEnable()
    {

        if (b == null)
            b = GetComponent<Button>();

        b.onClick.AddListener(OnSelect);
    }

    private void OnDisable()
    {
        b.onClick.RemoveListener(OnSelect);
    }

    protected virtual void OnSelect()
    {
        // A click on the already selected item sends nothing, so the event does not fire again.
        if (Selected.gameObject.activeSelf)
            return;

        Debug.Log("NFTSelector::OnSelect()  " + Category.ToString() + " with number " + NFTNumber.ToString());

        InventoryManager.Instance.SelectItem(Category, NFTNumber);
    }

    public virtual void OnDeselect()
    {

    }

}
