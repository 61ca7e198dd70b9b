/*
 * Drives the game end to end through a GameHarness by tapping and touching screen points, pressing
 * Back and stepping frames. Each check reads the values the game keeps in the shared StateManager,
 * such as "Journey", "GameState", "Speed" and "DoodlePosition". StartRun takes a run through the
 * menu and its two opening tips, and RunToGameOver builds on it, so every test here passes through
 * those steps first. The tests cover scoring and leaderboard saving, pausing by button or Back,
 * name entry on the game-over screen fed from Console input, and a run saved on deactivation and
 * restored by a second harness that shares its settings directory.
 */
using System.IO;
using System.IO.Pipes;
using System.Linq;
using DoodleDash;
using DoodleDash.Screens;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Point tapped on the menu to open the run; Anywhere is a point used where a tap or press
        /// only has to land on the play screen.
        /// </summary>
        private static readonly Vector2 PlayButton = new Vector2(440, 320);
        private static readonly Vector2 Anywhere = new Vector2(300, 240);

        /// <summary>
        /// Reads one shared game value by key, typed as the caller expects it for that key.
        /// </summary>
        private static T State<T>(string key) { return StateManager.Current.GetState<T>(key); }

        /// <summary>Plays the two tips (a tap, then a held jump) that start the run proper.</summary>
        internal static GamePlayScreen StartRun(GameHarness harness)
        {
            harness.WaitFor<MenuScreen>();
            harness.Tap(PlayButton);
            GamePlayScreen play = harness.WaitFor<GamePlayScreen>();
            // Steps three frames on the play screen before the tap that answers the first tip.
            harness.Frames(3);
            harness.Tap(Anywhere);
            // The tap alone puts the doodle into Jumping, checked before any further frame runs.
            Assert.Equal(DoodleState.Jumping, State<DoodleState>("DoodleState"));
            // The second tip starts only once the doodle is back to Running and "ObsTerrian" is
            // set.
            harness.Until(() => State<DoodleState>("DoodleState") == DoodleState.Running && State<bool>("ObsTerrian"));
            // The press is held until the game reports "FirstHigherPressed", then released, so the
            // run goes on with no touch held down.
            harness.Touch(Anywhere, InputType.Pressed);
            harness.Until(() => State<bool>("FirstHigherPressed"));
            harness.Touch(Anywhere, InputType.Released);
            return play;
        }

        /// <summary>Runs until the last life is lost and the game-over screen is up.</summary>
        internal static GameOverScreen RunToGameOver(GameHarness harness)
        {
            StartRun(harness);
            // No more input is given, so the run is left to end on its own; 4000 is the limit
            // passed to Until.
            harness.Until(() => harness.Game.Screens.FocusScreen is GameOverScreen, 4000);
            return harness.WaitFor<GameOverScreen>();
        }

        [Fact]
        public void ARunCountsTheDistanceSpeedsUpPassesTheRecordAndEndsSavedOnTheGameOverScreen()
        {
            using (var harness = new GameHarness())
            {
                GameMode mode = harness.Game.GameModes[0];
                // Seeds the leaderboard with a score of 5 so the run can pass it.
                Leaderboard.Current.Save(new GameData { Mode = mode, Nickname = "Old", Score = 5 });
                GamePlayScreen play = StartRun(harness);

                // A journey over 60 shows a score of at least 6, above the seeded 5, so the record
                // tip must be on one of the layers.
                harness.Until(() => State<float>("Journey") > 60);
                Assert.Equal(GameState.Playing, State<GameState>("GameState"));
                Assert.True(HasRecordTip(play));
                // The shown number is the journey divided by 10 and truncated: a journey of 63.7
                // shows 6.
                Assert.Equal((int)(State<float>("Journey") / 10), GameHarness.Field<ImageNumbers>(play, "imageNum").Numbers);

                // Jumping the journey to 1995 brings on the speed-up; the first speed above 360
                // must be exactly 380.
                StateManager.Current.SetState<float>("Journey", 1995f);
                harness.Until(() => State<Vector2>("Speed").X > 360);
                Assert.Equal(380f, State<Vector2>("Speed").X);

                harness.Until(() => harness.Game.Screens.FocusScreen is GameOverScreen, 4000);
                GameData saved = Leaderboard.Current.GetLatest(mode);
                // The saved score is the final journey over 10, cut the same way as the on-screen
                // number.
                Assert.Equal((int)(State<float>("Journey") / 10), (int)saved.Score);
                // The new entry carries the nickname of the earlier save, and the list holds both
                // entries.
                Assert.Equal("Old", saved.Nickname);
                Assert.Equal(2, Leaderboard.Current.GetList(mode).Count);
            }
        }

        /// <summary>
        /// True if any layer of the play screen holds a child named "newrecordtip".
        /// </summary>
        private static bool HasRecordTip(GamePlayScreen play)
        {
            foreach (Layer layer in play.Layers)
            {
                if (layer.HasChild("newrecordtip")) return true;
            }
            return false;
        }

        [Fact]
        public void ThePauseButtonOrBackPausesTheRunWhichResumesWhereItStoppedOrLeavesForTheMenu()
        {
            using (var harness = new GameHarness())
            {
                GamePlayScreen play = StartRun(harness);
                harness.TapOn(play, "Btn_Pause");
                GamePauseScreen pause = harness.WaitFor<GamePauseScreen>();
                // While paused, ten frames pass with the journey and doodle position unchanged,
                // and the play screen stays in the stack under the pause screen.
                Assert.Equal(GameState.Pause, State<GameState>("GameState"));
                float journey = State<float>("Journey");
                Vector2 doodle = State<Vector2>("DoodlePosition");
                harness.Frames(10);
                Assert.Equal(journey, State<float>("Journey"));
                Assert.Equal(doodle, State<Vector2>("DoodlePosition"));
                Assert.Contains(play, harness.Game.Screens.GetScreens());

                // Resuming returns focus to the same play screen instance and the journey grows
                // again.
                harness.TapOn(pause, "button_play");
                Assert.Same(play, harness.Game.Screens.FocusScreen);
                Assert.Equal(GameState.Playing, State<GameState>("GameState"));
                harness.Until(() => State<float>("Journey") > journey);

                // Back pauses the run, and a second Back on the pause screen resumes it.
                harness.Back();
                pause = harness.WaitFor<GamePauseScreen>();
                harness.Back();
                Assert.Equal(GameState.Playing, State<GameState>("GameState"));

                harness.Back();
                pause = harness.WaitFor<GamePauseScreen>();
                // Choosing the menu from the pause screen also takes the play screen out of the
                // stack.
                harness.TapOn(pause, "button_menu");
                harness.WaitFor<MenuScreen>();
                Assert.Null(harness.Screen<GamePlayScreen>());
            }
        }

        [Fact]
        public void TheGameOverScreenShowsTheRunAndTheBestTakesATypedNameAndStartsAgain()
        {
            using (var harness = new GameHarness())
            {
                GameOverScreen over = RunToGameOver(harness);
                GameMode mode = harness.Game.GameModes[0];
                // The score comes from the leaderboard's latest entry; both the current and the
                // best number show it and the record label is visible.
                int score = (int)Leaderboard.Current.GetLatest(mode).Score;
                Assert.Equal(score, GameHarness.Field<ImageNumbers>(over, "currentScoreNum").Numbers);
                Assert.Equal(score, GameHarness.Field<ImageNumbers>(over, "highScoreNum").Numbers);
                Assert.True(GameHarness.Field<Label>(over, "NewRecord").Visible);

                // Console.In feeds the phone keyboard here; the real reader is put back in
                // finally.
                TextReader keyboard = System.Console.In;
                try
                {
                    // The twelve typed characters are saved as "Runner_123", the first ten of
                    // them, and the harness output logs the keyboard opening.
                    System.Console.SetIn(new StringReader("Runner_12345\n"));
                    harness.TapOn(over, "input_name");
                    harness.Until(() => Leaderboard.Current.GetLatest(mode).Nickname == "Runner_123");
                    Assert.Contains("[keyboard]", harness.Output.ToString());

                    // A name holding '!' is refused, so the saved nickname does not change.
                    System.Console.SetIn(new StringReader("bad!name\n"));
                    harness.TapOn(over, "input_name");
                    harness.Frames(10);
                    Assert.Equal("Runner_123", Leaderboard.Current.GetLatest(mode).Nickname);

                    // The end of input is the keyboard cancelled: the name stays.
                    System.Console.SetIn(new StringReader(string.Empty));
                    harness.TapOn(over, "input_name");
                    harness.Frames(10);
                    // The box keeps the full twelve-character text while the saved nickname stays
                    // at ten.
                    Assert.Equal("Runner_12345", GameHarness.Field<InputBox>(over, "input_name").Text);
                    Assert.Equal("Runner_123", Leaderboard.Current.GetLatest(mode).Nickname);

                    // The keyboard left open on this screen is given up by the next run's: the
                    // typed name goes to the latest run only.
                    using (var typing = new AnonymousPipeServerStream(PipeDirection.Out))
                    using (var typed = new StreamWriter(typing) { AutoFlush = true })
                    {
                        // Reads from the pipe wait until text is written, so this keyboard stays
                        // open while the retry starts and the second run ends.
                        System.Console.SetIn(new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, typing.ClientSafePipeHandle)));
                        harness.TapOn(over, "input_name");
                        harness.TapOn(over, "button_retry");
                        harness.WaitFor<GamePlayScreen>();
                        Assert.Equal(GameState.Playing, State<GameState>("GameState"));
                        // Retry starts a fresh run with 3 lives.
                        Assert.Equal(3, State<int>("Lifes"));
                        harness.Until(() => harness.Game.Screens.FocusScreen is GameOverScreen, 4000);
                        harness.TapOn(harness.WaitFor<GameOverScreen>(), "input_name");
                        // The typed line reaches the second game-over screen only; sorted, the
                        // list holds the first run's name and "Second".
                        typed.WriteLine("Second");
                        harness.Until(() => Leaderboard.Current.GetLatest(mode).Nickname == "Second");
                        Assert.Equal(new[] { "Runner_123", "Second" }, Leaderboard.Current.GetList(mode).Select(d => d.Nickname).OrderBy(n => n));
                    }
                }
                finally
                {
                    System.Console.SetIn(keyboard);
                }
            }
        }

        [Fact]
        public void BackOnTheGameOverScreenReturnsToTheMenu()
        {
            using (var harness = new GameHarness())
            {
                RunToGameOver(harness);
                // Back on the game-over screen goes straight to the menu.
                harness.Back();
                harness.WaitFor<MenuScreen>();
            }
        }

        [Fact]
        public void LeavingPausesAndSavesTheRunAndComingBackRestoresItPaused()
        {
            string settings;
            float journey;
            Vector2 doodle;
            using (var harness = new GameHarness())
            {
                StartRun(harness);
                harness.Until(() => State<float>("Journey") > 50);
                // Focus has to be gained once before losing it counts as leaving.
                harness.Focus(true);
                // Another window takes the focus: the phone's Deactivated.
                harness.Focus(false);
                // Losing focus pauses the run and records the play screen as the focused one,
                // before the pause screen is up.
                Assert.Equal(GameState.Pause, State<GameState>("GameState"));
                Assert.Equal("GamePlayScreen", State<string>("FocusScreen"));
                harness.Focus(true);
                harness.WaitFor<GamePauseScreen>();
                // With the pause screen up, the Deactivated event records it as the focused
                // screen.
                PhoneApplicationService.Current.RaiseDeactivated();
                Assert.Equal("GamePauseScreen", State<string>("FocusScreen"));
                journey = State<float>("Journey");
                doodle = State<Vector2>("DoodlePosition");
                // The settings directory is kept so the second harness can load what the first one
                // saved.
                settings = harness.SettingsDir;
            }
            // Launched as activated, the game shows the splash first, then the pause screen over a
            // restored play screen with the same journey and position.
            using (var harness = new GameHarness(activated: true, settingsDir: settings))
            {
                Assert.IsType<SplashScreen>(harness.Game.Screens.FocusScreen);
                GamePauseScreen pause = harness.WaitFor<GamePauseScreen>();
                Assert.NotNull(harness.Screen<GamePlayScreen>());
                Assert.Equal(journey, State<float>("Journey"));
                Assert.Equal(doodle, State<Vector2>("DoodlePosition"));
                // Resuming continues the restored run, so the journey grows past its saved value.
                harness.TapOn(pause, "button_play");
                harness.Until(() => State<float>("Journey") > journey);
            }
        }
    }
}
