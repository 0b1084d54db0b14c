/*
 * Switches the active locale to the available locale at the chosen dropdown index, so both lists
 * must share order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class LocaleDropdown : MonoBehaviour
{
    public TMP_Dropdown dropdown;

    public void LocaleSelected(int index)
    {
        Debug.Log("Settings Page: English Selecled");
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
    }
}
