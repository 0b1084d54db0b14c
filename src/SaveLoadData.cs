/*
 * Static wrapper that stores and reads objects under a string key through ES3, with Load returning
 * null when an IOException occurs.
 */
using Newtonsoft.Json;

public static class SaveLoadData
{
    // Save Data
    public static void Save(object data, string name)
    {
        ES3.Save(name, data);
    }

    // Load Data
    public static object Load( string name)
    {
        try
        {
            return ES3.Load(name);
        }
        catch (System.IO.IOException)
        {
            return null;
        }
    }

}
