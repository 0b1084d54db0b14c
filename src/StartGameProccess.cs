using System.Diagnostics;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Installs downloaded library games and runs installed ones.
/// </summary>
public class StartGameProccess
{
    /// <summary>
    /// Root of the install directories, as HubManager looks for them.
    /// </summary>
    const string InstallRoot = @"C:\Program Files (x86)";

    /// <summary>
    /// Puts the downloaded file into the game's install directory (a .zip is unpacked there, any
    /// other file is copied in as InstalledFileName), then raises NewGameInstalled so the hub
    /// checks the install and the library pages list it.
    /// </summary>
    public void StartNewInstallation(string downloadedFile, GameInstallationData gamedata)
    {
        downloadedFile = downloadedFile.Replace('\\', Path.DirectorySeparatorChar);
        string directory = Directory.CreateDirectory((InstallRoot + gamedata.InstalledFileDirectory).Replace('\\', Path.DirectorySeparatorChar)).FullName;
        if (Path.GetExtension(downloadedFile).ToLowerInvariant() == ".zip")
            ZipFile.ExtractToDirectory(downloadedFile, directory, true);
        else
            File.Copy(downloadedFile, Path.Combine(directory, gamedata.InstalledFileName), true);
        EventManager.OnNewGameInstalled(gamedata);
    }

    /// <summary>
    /// Answers EventManager.LaunchGame: runs the installed game's file as a process from its own
    /// folder.
    /// </summary>
    public static void LaunchGame(GameInstallationData gamedata)
    {
        string file = UtlDataLoad.FindAFileInADirectoryRecursively(InstallRoot + gamedata.InstalledFileDirectory, gamedata.InstalledFileName);
        if (file == null)
        {
            UnityEngine.Debug.LogError("Game file not found: " + gamedata.InstalledFileName);
            return;
        }
        file = Path.GetFullPath(file);
        Process.Start(new ProcessStartInfo(file) { WorkingDirectory = Path.GetDirectoryName(file) });
    }
}
