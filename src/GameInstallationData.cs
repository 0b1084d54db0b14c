using System;

/// <summary>
/// One game of the external library: where it downloads from, the file it downloads to, and where
/// it lands once installed (a directory under Program Files (x86) and the file found there).
/// </summary>
[Serializable]
public class GameInstallationData
{
    public string GameName;
    public string GameDescription;
    public string GameFeatures;
    /// <summary>
    /// Download address of the game's file.
    /// </summary>
    public string GamePath;
    /// <summary>
    /// Name of the downloaded file in the temporary cache folder, e.g. "Game.zip".
    /// </summary>
    public string FileExtension;
    /// <summary>
    /// Appended to the Program Files (x86) path, so it begins with a backslash, e.g. "\Game".
    /// </summary>
    public string InstalledFileDirectory;
    /// <summary>
    /// The game's file to run, looked for anywhere under InstalledFileDirectory.
    /// </summary>
    public string InstalledFileName;
    public bool InstalledToDevice;
}
