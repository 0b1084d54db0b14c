using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Boots the program as the host does, in a fresh user folder, for one test.</summary>
    public abstract class TestGame : IDisposable
    {
        protected readonly string UserFolder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

        protected void Boot() => Host.Game.Boot(UserFolder);

        public virtual void Dispose()
        {
            UnityEngine.EngineLoop.Reset();
            try { Directory.Delete(UserFolder, true); } catch (IOException) { }
        }
    }
}
