/*
 * Keeps one of a fixed set of GameObjects active as the current page and tracks its index.
 */
using UnityEngine;

public class UiPageSelector
{
    /// <summary>
    /// items for selecting page
    /// </summary>
    private GameObject[] pages;

    private int pageSelected;

    public UiPageSelector(GameObject[] pages)
    {
        this.pages = pages;
    }

    /// <summary>
    /// this will reset to show only first
    /// </summary>
    public void ResetPages()
    {
        // Needs at least one page, because index 0 is always shown afterwards.
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetActive(false);
        }

        pageSelected = 0;

        pages[pageSelected].SetActive(true);
    }

    public void Selectpage(int n)
    {
        pages[pageSelected].SetActive(false);
        // Any other page left active is hidden as well. Pages under an inactive parent report
        // activeInHierarchy false and are skipped.
        for (int i = 0; i < pages.Length; i++)
        {
            if (pages[i].activeInHierarchy)
            {
                pages[i].SetActive(false);
            }
        }

        // n is not range-checked, so it must be a valid index into pages.
        pageSelected = n;
        pages[pageSelected].SetActive(true);
    }
}
