using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Program.Tests
{
    public class PoolDevTests : TestGame
    {
        readonly ITestOutputHelper log;
        public PoolDevTests(ITestOutputHelper log) { this.log = log; }

        [Fact]
        public void Dev()
        {
            var first = new PoolTests(); first.TheBlackWinsOnlyForAPlayerOnItWithoutAFoul(true, false, true); first.Dispose();
            log.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Boot();
            Play("wait 6");
            log.WriteLine(Screen());
            Play("click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 1");
            log.WriteLine(Screen());
            log.WriteLine("auth user " + AuthManager.Instance?.auth?.CurrentUser?.Email);
        }
    }
}
