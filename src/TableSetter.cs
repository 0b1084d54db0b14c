/*
 * Reads a saved colour for a PlayerPrefs key by parsing four comma-separated, invariant-culture
 * floats as red, green, blue and alpha.
 */
using UnityEngine;

public class TableSetter : MonoBehaviour
{
    public Material Cloth;
    public Color[] Colours;
    public MeshRenderer Table;

    void Awake()
    {
    }

    public static Color GetSaveColor(string key)
    {
        string SavedColor = PlayerPrefs.GetString(key);
        string[] colors = SavedColor.Split(',');
        Color s_color = new Color();
        s_color = new Color(.016f, .69f, .39f, 1);
        try
        {
            // A missing or empty key returns Color.green, not the fixed default used when parsing
            // fails.
            if (SavedColor == "")
                return Color.green;

            colors = SavedColor.Split(',');
            for (int i = 0; i < 4; i++)
            {
                s_color[i] = float.Parse(colors[i], System.Globalization.CultureInfo.InvariantCulture);
            }

            Debug.Log(s_color);
            return s_color;
        }
        catch (System.Exception)
        {
            Debug.Log("no color.");
            s_color = new Color(.016f, .69f, .39f, 1);
            return s_color;
        }
    }
}
