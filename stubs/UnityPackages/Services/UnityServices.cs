// Stand-in for Unity.Services.Core (Unity Gaming Services): initialization, which here needs no network.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }
        public static Task InitializeAsync() { State = ServicesInitializationState.Initialized; return Task.CompletedTask; }
    }
}
