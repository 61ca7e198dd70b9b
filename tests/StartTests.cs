/*
 * Checks how the game starts: launch shows the splash screen, then the menu once shared content is
 * fully loaded and the main music plays. Also checks that the menu's play sprite swaps to its
 * pressed picture on press and opens the run only on release.
 */
using DoodleDash.Screens;
using DoodleDash.Sprites;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
                // By the time the menu is up, the shared content has loaded to a progress of 1 and
                // the splash has left the stack.
                Assert.True(harness.Game.BackgroundContent.IsLoaded);
                Assert.Equal(1f, harness.Game.BackgroundContent.Progress);
                Assert.Equal(1, harness.Game.Screens.Count);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, AudioManager.Current.GetState("Main_Music"));
            }
        }

        [Fact]
        public void TheMenusPlaySpriteTakesItsPressedPictureOnPressAndOpensTheRunOnRelease()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                ButtonSprite play = GameHarness.Field<ButtonSprite>(menu, "button_play");
                // A press alone swaps in the pressed texture from shared content and leaves the
                // menu focused; the release opens the run.
                harness.Touch(play.Bounds.Center.ToVector2(), InputType.Pressed);
                Assert.Same(harness.Game.BackgroundContent.Get<Texture2D>("Shared", "Button_Play_On"), play.Texture);
                Assert.IsType<MenuScreen>(harness.Game.Screens.FocusScreen);
                harness.Touch(play.Bounds.Center.ToVector2(), InputType.Released);
                harness.WaitFor<GamePlayScreen>();
            }
        }
    }
}
