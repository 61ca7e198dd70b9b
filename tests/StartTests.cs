using DoodleDash.Screens;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchingOpensTheSplashScreenThenTheMenuOnceTheSharedContentHasLoaded()
        {
            using (var harness = new GameHarness())
            {
                Assert.IsType<SplashScreen>(harness.Game.Screens.FocusScreen);
                harness.WaitFor<MenuScreen>();
                Assert.True(harness.Game.BackgroundContent.IsLoaded);
                Assert.Equal(1f, harness.Game.BackgroundContent.Progress);
                Assert.Equal(1, harness.Game.Screens.Count);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, AudioManager.Current.GetState("Main_Music"));
            }
        }
    }
}
