/*
 * Checks the menu's buttons and prompts: the sound toggle and its saved choice, the rate prompt on
 * a later launch, the more-games and recommended-game links, the quit prompt, and a menu with ads
 * turned off. Tests that span restarts run several harnesses one after another over the same
 * settings folder, raising Closing on PhoneApplicationService before each is disposed, as the
 * phone does when the app closes, and hand that folder to the next harness. Links are checked
 * through the lines the game writes to the console, which the harness captures in Output.
 */
using DoodleDash;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Fetches a texture from the Shared group of the game's background content by key, so a
        /// button's background can be compared by reference with Assert.Same.
        /// </summary>
        private static Texture2D Shared(GameHarness harness, string key)
        {
            return harness.Game.BackgroundContent.Get<Texture2D>("Shared", key);
        }

        [Fact]
        public void TheSpeakerButtonTurnsSoundOffAndOnAndTheChoiceSurvivesARestart()
        {
            string settings;
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                // With sound off the speaker button wears Button_Laba_On, and with sound on
                // Button_Laba; both runs check the pairing.
                harness.TapOn(menu, "button_music");
                Assert.False(AudioManager.Current.IsPlaySounds);
                Assert.Same(Shared(harness, "Button_Laba_On"), GameHarness.Field<Button>(menu, "button_music").Background);
                // Closing is raised before the harness is disposed; the second run depends on it
                // to find sound still off in the same settings folder.
                PhoneApplicationService.Current.RaiseClosing();
                settings = harness.SettingsDir;
            }
            using (var harness = new GameHarness(settingsDir: settings))
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                // The restarted game has read the saved choice by the time its menu is up, before
                // any tap.
                Assert.False(AudioManager.Current.IsPlaySounds);
                Assert.Same(Shared(harness, "Button_Laba_On"), GameHarness.Field<Button>(menu, "button_music").Background);
                harness.TapOn(menu, "button_music");
                Assert.True(AudioManager.Current.IsPlaySounds);
                Assert.Same(Shared(harness, "Button_Laba"), GameHarness.Field<Button>(menu, "button_music").Background);
            }
        }

        [Fact]
        public void TheFifthLaunchPopsTheRatePromptOnceAndItsYesOpensTheReviewPage()
        {
            string settings;
            using (var harness = new GameHarness())
            {
                harness.WaitFor<MenuScreen>();
                // Setting the count to 3 during the first run makes the next launch the fourth,
                // which shows no prompt, and the one after it the fifth, which does.
                StateManager.Current.SetState<int>("LaunchCount", 3);
                PhoneApplicationService.Current.RaiseClosing();
                settings = harness.SettingsDir;
            }
            using (var harness = new GameHarness(settingsDir: settings))
            {
                harness.WaitFor<MenuScreen>();
                Assert.Null(harness.Screen<RateScreen>());
                PhoneApplicationService.Current.RaiseClosing();
            }
            using (var harness = new GameHarness(settingsDir: settings))
            {
                RateScreen rate = harness.WaitFor<RateScreen>();
                harness.TapOn(rate, "buttonOk");
                // Opening the review page shows only as a console line, so the test searches
                // Output for it.
                Assert.Contains("review page", harness.Output.ToString());
                // One more frame lets the prompt leave the screen stack.
                harness.Frames(1);
                Assert.Null(harness.Screen<RateScreen>());
                PhoneApplicationService.Current.RaiseClosing();
            }
            // A sixth launch must not show the prompt again.
            using (var harness = new GameHarness(settingsDir: settings))
            {
                harness.WaitFor<MenuScreen>();
                harness.Frames(2);
                Assert.Null(harness.Screen<RateScreen>());
            }
        }

        [Fact]
        public void BackOrSkipClosesTheRatePromptAndTheMenusRateButtonOpensTheReviewPage()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                // The prompt is popped over the menu directly, without the launch count, to test
                // the two ways of closing it.
                menu.Popup(new RateScreen());
                harness.WaitFor<RateScreen>();
                harness.Back();
                Assert.Same(menu, harness.Game.Screens.FocusScreen);
                menu.Popup(new RateScreen());
                harness.TapOn(harness.WaitFor<RateScreen>(), "buttonCancel");
                Assert.Same(menu, harness.Game.Screens.FocusScreen);
                // Neither Back nor Cancel writes the review line; after them only the menu's rate
                // button does.
                Assert.DoesNotContain("review page", harness.Output.ToString());

                harness.TapOn(menu, "button_rate");
                Assert.Contains("review page", harness.Output.ToString());
            }
        }

        [Fact]
        public void MoreGamesOpensTheStudiosPageInTheBrowserEachTime()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                harness.TapOn(menu, "button_moregames");
                harness.TapOn(menu, "button_moregames");
                string output = harness.Output.ToString();
                string line = "web browser opens http://www.studio.example/moregames/index_wp.html";
                // Splitting on the line gives one more piece than it has occurrences, so two taps
                // must give exactly three pieces.
                Assert.Equal(2, output.Split(line).Length - 1);
            }
        }

        [Fact]
        public void TheRecommendedGameShowsOnTheMenuAndItsButtonOpensItsStorePage()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                // The recommendation comes from the local server reached through the http_proxy
                // that GameHarness sets; its icon is handed to the game thread, so the test waits
                // until the manager completes and then runs one more frame before reading the
                // button.
                harness.Until(() => RecommendGameManager.Current.IsCompleted);
                Assert.Equal("AeSolitaire", RecommendGameManager.Current.Recommend.Id);
                harness.Frames(1);
                Button recommend = GameHarness.Field<Button>(menu, "button_recommend");
                Assert.True(recommend.Visible);
                Assert.Same(RecommendGameManager.Current.Recommend.IconTexture, recommend.Background);
                harness.TapOn(menu, "button_recommend");
                Assert.Contains("store opens the page of 00000000-0000-0000-0000-000000000001", harness.Output.ToString());
            }
        }

        [Fact]
        public void BackOnTheMenuOpensTheQuitPromptWhoseButtonsCancelTryAndExit()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                // The wait for the recommendation comes first because the prompt's download button
                // opens the same store page the recommend test checks.
                harness.Until(() => RecommendGameManager.Current.IsCompleted);
                harness.Back();
                harness.WaitFor<QuitConfirmScreen>();
                harness.Back();
                Assert.Same(menu, harness.Game.Screens.FocusScreen);

                harness.Back();
                harness.TapOn(harness.WaitFor<QuitConfirmScreen>(), "button_no");
                Assert.Same(menu, harness.Game.Screens.FocusScreen);

                harness.Back();
                QuitConfirmScreen quit = harness.WaitFor<QuitConfirmScreen>();
                harness.TapOn(quit, "button_download");
                Assert.Contains("store opens the page of 00000000-0000-0000-0000-000000000001", harness.Output.ToString());

                bool exited = false;
                // Exiting is subscribed just before Yes, so the flag can only be set by that tap.
                harness.Game.Exiting += (sender, e) => exited = true;
                harness.TapOn(quit, "button_yes");
                Assert.True(exited);
            }
        }

        [Fact]
        public void WithoutABannerAdTheMenuAndItsQuitPromptStillOpenAndClose()
        {
            // The setup action runs after Program.Prepare and before Launching is raised, so the
            // game starts with ads already off and never makes a banner.
            using (var harness = new GameHarness(setup: game => game.AdEnabled = false))
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                Assert.Null(harness.Game.BannerAd);
                harness.Back();
                harness.TapOn(harness.WaitFor<QuitConfirmScreen>(), "button_no");
                Assert.Same(menu, harness.Game.Screens.FocusScreen);
            }
        }
    }
}
