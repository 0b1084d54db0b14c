using PoolGame.UI.Home;

namespace MetaHub.UI.Home
{
    /// <summary>
    /// The launcher's main menu, which the library pages' back buttons open again.
    /// </summary>
    public class MainMenuPanel : HomeMenuPanel
    {
    }
}
