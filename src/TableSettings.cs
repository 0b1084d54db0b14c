/*
 * Applies a saved cloth colour to the table's first material on Awake, and lets callers pick one
 * of the preset Colours, which is then applied and saved. Colours are kept in PlayerPrefs as
 * comma-separated RGBA text and parsed back with the invariant culture.
 */
using UnityEngine;

public class TableSettings : MonoBehaviour
{
    public Material Cloth;
    public Color[] Colours;
    public Color C;
    public MeshRenderer Table;

    void Awake()
    {
        Table.materials[0].color = GetSaveColor("tableclothcolour");
    }

    public void SetClothColour(int i)
    {
        // The colour is saved before it is applied. i must be a valid index into Colours.
        SaveColor(Colours[i], "tableclothcolour");
        Table.materials[0].color = Colours[i];
    }

    public static Color GetSaveColor(string key)
    {
        string SavedColor = PlayerPrefs.GetString(key);
        string[] colors = SavedColor.Split(',');
        Color s_color = new Color();
        s_color = new Color(.016f, .69f, .39f, 1);
        // An empty or missing key keeps the default colour. There is no catch here, so a string
        // with fewer than four numbers throws.
        if (SavedColor != "")
        {
            for (int i = 0; i < 4; i++)
            {
                s_color[i] = float.Parse(colors[i], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        return s_color;

    }

    public static void SaveColor(Color color, string key)
    {
        // Color.ToString gives text like "RGBA(0.016, 0.690, 0.390, 1.000)", and stripping the
        // wrapper leaves the four numbers that GetSaveColor splits on commas.
        string SavedColor = color.ToString();
        SavedColor = SavedColor.Replace("RGBA(", "");
        SavedColor = SavedColor.Replace(")", "");
        PlayerPrefs.SetString(key, SavedColor);
        PlayerPrefs.Save();
    }
}
