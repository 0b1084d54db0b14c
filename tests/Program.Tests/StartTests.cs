/*
 * Checks that the splash scene stays active for the length of its own `delay` and then hands over
 * to Home.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class StartTests : TestGame
    {
        [Fact]
        public void SplashScreenLoadsHomeAfterItsDelay()
        {
            Boot();
            Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
            // The delay is read from the component itself, so the test follows any change to it;
            // running 0.1 short and then 0.1 past brackets the switch.
            float delay = Object.FindObjectOfType<SplashScreen>().delay;
            EngineLoop.Run(delay - 0.1f);
            Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
            EngineLoop.Run(0.2f);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
        }
    }
}
