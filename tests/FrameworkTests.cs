/*
 * Tests of the framework parts the game rests on: the leaderboard, the state store, sound, the
 * background loader, UI controls and the doodle's collision, driven through their Current
 * singletons. The settings stub is one store for the whole process, so each leaderboard and state
 * test that saves first calls UseFreshSettings, which points the store at a new empty folder, and
 * nothing from earlier tests or runs leaks in. The other tests start the game in a GameHarness and
 * wait with WaitFor or Until before they check anything.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using DoodleDash;
using DoodleDash.Screens;
using DoodleDash.Sprites;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    /// <summary>The framework's parts that the game rests on, beside the jobs' own paths.</summary>
    public class FrameworkTests
    {
        /// <summary>
        /// Every mode made here gets the same first argument, 7, and the modes differ only in name,
        /// order and score format.
        /// </summary>
        private static GameMode Mode(string name, Order order, ScoreFormat format = ScoreFormat.INT)
        {
            return new GameMode(7, name, order, format);
        }

        private static GameData Entry(GameMode mode, double score, string nickname = "p")
        {
            return new GameData { Mode = mode, Score = score, Nickname = nickname };
        }

        private static void UseFreshSettings()
        {
            // CreateTempSubdirectory makes a new, empty folder, so the Reload finds no settings
            // file and starts with an empty store. The stub reads the variable again on each use,
            // so later Saves in the test also write to this folder.
            Environment.SetEnvironmentVariable("DOODLEDASH_SETTINGS_DIR", Directory.CreateTempSubdirectory("doodledash-test").FullName);
            IsolatedStorageSettings.ApplicationSettings.Reload();
        }

        [Fact]
        public void TheLeaderboardKeepsTheTenBestOfEachModeInItsOrder()
        {
            UseFreshSettings();
            GameMode high = Mode("High", Order.DESC), low = Mode("Low", Order.ASC);
            // Twelve scores, 1 to 12, go to each mode. The DESC mode is expected to keep 12 down
            // to 3 and the ASC mode 1 to 10, so in each mode two entries fall off past the tenth
            // place.
            for (int i = 1; i <= 12; i++)
            {
                Leaderboard.Current.Save(Entry(high, i));
                Leaderboard.Current.Save(Entry(low, i));
            }
            // A second 3 only ties the tenth DESC entry. The expected list still holds a single 3,
            // so a tie with the last place is not let in.
            Leaderboard.Current.Save(Entry(high, 3));

            Assert.Equal(new double[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3 }, Leaderboard.Current.GetList(high).Select(g => g.Score));
            Assert.Equal(Enumerable.Range(1, 10).Select(i => (double)i), Leaderboard.Current.GetList(low).Select(g => g.Score));
            // Ranks are expected to count from 1 in list order, so the ASC score 1 has rank 1.
            Assert.Equal(Enumerable.Range(1, 10), Leaderboard.Current.GetList(low).Select(g => g.Rank));
            Assert.Equal(12, Leaderboard.Current.GetHighest(high).Score);
            Assert.Equal(1, Leaderboard.Current.GetHighest(low).Score);
        }

        [Fact]
        public void TheLeaderboardUpdatesAnEntryByItsTimestampAndFindsTheLatest()
        {
            UseFreshSettings();
            GameMode mode = Mode("Update", Order.DESC);
            GameData first = Entry(mode, 50, "first");
            Leaderboard.Current.Save(first);
            GameData latest = Entry(mode, 10, "second");
            // One second later than the first entry makes this entry the latest, though its score
            // of 10 ranks below 50.
            latest.Timestamp = first.Timestamp.AddSeconds(1);
            Leaderboard.Current.Save(latest);

            Assert.Same(latest, Leaderboard.Current.GetLatest(mode));
            // This is a new object that shares only the Timestamp with the latest entry. Update is
            // expected to find the entry by that timestamp and replace "second", not add a third
            // entry.
            var renamed = new GameData { Mode = mode, Score = 10, Nickname = "renamed", Timestamp = latest.Timestamp };
            Leaderboard.Current.Update(renamed);
            Assert.Equal(new[] { "first", "renamed" }, Leaderboard.Current.GetList(mode).Select(g => g.Nickname));
            Assert.Equal("renamed", Leaderboard.Current.GetLatestNickname(mode));
            // A mode with no entries is expected to give null and not throw.
            Assert.Null(Leaderboard.Current.GetLatest(Mode("Empty", Order.DESC)));
        }

        [Fact]
        public void TheLeaderboardClearsOneModeOrAllAndKeepsTheLatestNickname()
        {
            UseFreshSettings();
            GameMode one = Mode("One", Order.DESC), two = Mode("Two", Order.DESC);
            Leaderboard.Current.Save(Entry(one, 1, "ann"));
            Leaderboard.Current.Save(Entry(two, 2));
            Leaderboard.Current.Clear(one);
            Assert.Empty(Leaderboard.Current.GetList(one));
            Assert.Single(Leaderboard.Current.GetList(two));
            // Clear has emptied mode one, yet its latest nickname "ann" is still expected, so the
            // nickname outlives the entries it came from.
            Assert.Equal("ann", Leaderboard.Current.GetLatestNickname(one));
            Leaderboard.Current.Save(Entry(one, 1));
            Leaderboard.Current.ClearAll();
            Assert.Empty(Leaderboard.Current.GetList(one));
            Assert.Empty(Leaderboard.Current.GetList(two));
        }

        [Fact]
        public void TheLeaderboardFormatsScoresInEveryFormat()
        {
            // INT truncates: 9.9 gives "9". LONG also truncates, and 12345678901 lies beyond the
            // int range.
            Assert.Equal("9", Leaderboard.Current.FormatScore(Mode("f", Order.DESC, ScoreFormat.INT), 9.9));
            Assert.Equal("12345678901", Leaderboard.Current.FormatScore(Mode("f", Order.DESC, ScoreFormat.LONG), 12345678901.7));
            // The FLOAT and DOUBLE expectations are built with ToString, so the test holds under
            // any current culture's decimal separator.
            Assert.Equal(2.5f.ToString(), Leaderboard.Current.FormatScore(Mode("f", Order.DESC, ScoreFormat.FLOAT), 2.5));
            Assert.Equal(2.25.ToString(), Leaderboard.Current.FormatScore(Mode("f", Order.DESC, ScoreFormat.DOUBLE), 2.25));
            // TIME splits seconds: 125.3 is 2 min 5.3 s, giving "02:05.3", and 3725.5 is 1 h 2 min
            // 5.5 s, giving "01:02:05.5". A leading hours field appears only for an hour or more.
            Assert.Equal(string.Format("02:{0:00.0}", 5.3), Leaderboard.Current.FormatScore(Mode("f", Order.DESC, ScoreFormat.TIME), 125.3));
            Assert.Equal(string.Format("01:02:{0:00.0}", 5.5), Leaderboard.Current.FormatScore(Mode("f", Order.DESC, ScoreFormat.TIME), 3725.5));
        }

        [Fact]
        public void StatesAreKeptAcrossRunsAndAStorageErrorRaisesSaveFailed()
        {
            UseFreshSettings();
            // An enum, a list of Vector2 and a GameMode are stored, and each has to survive the
            // settings file's DataContractSerializer round trip.
            StateManager.Current.SetState<GameState>("GameState", GameState.Pause);
            StateManager.Current.SetState("Positions", new System.Collections.Generic.List<Vector2> { new Vector2(1, 2) });
            StateManager.Current.SetState("Mode", Mode("Kept", Order.ASC, ScoreFormat.TIME));
            bool saved = false;
            EventHandler<EventArgs> onSaved = (sender, e) => saved = true;
            StateManager.Current.Saved += onSaved;
            StateManager.Current.Save();
            // Each handler is taken off again right after the call, so the singleton's events keep
            // no lambda of this test.
            StateManager.Current.Saved -= onSaved;
            Assert.True(saved);

            // Reload discards the objects in memory, so the gets below see only what Save wrote to
            // the file, as a new run would.
            IsolatedStorageSettings.ApplicationSettings.Reload();
            Assert.Equal(GameState.Pause, StateManager.Current.GetState<GameState>("GameState"));
            Assert.Equal(new Vector2(1, 2), StateManager.Current.GetState<System.Collections.Generic.List<Vector2>>("Positions")[0]);
            Assert.Equal(ScoreFormat.TIME, StateManager.Current.GetState<GameMode>("Mode").ScoreFormat);

            // GetTempFileName creates a file. With the settings folder set to that file,
            // Directory.CreateDirectory in the stub's Save throws an IOException, which the stub
            // turns into an IsolatedStorageException. StateManager is expected to report it
            // through SaveFailed and not let it escape.
            string file = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("DOODLEDASH_SETTINGS_DIR", file);
            bool failed = false;
            EventHandler<IsolatedStorageExceptionEventArgs> onFailed = (sender, e) => failed = true;
            StateManager.Current.SaveFailed += onFailed;
            StateManager.Current.Save();
            StateManager.Current.SaveFailed -= onFailed;
            Assert.True(failed);
        }

        [Fact]
        public void ACountedSoundStopsAfterItsCountAndCallsBackAndTheFrameRateShowsWhenAsked()
        {
            // DisplayFPS is set in setup before the game runs, and the test later expects exactly
            // one FrameRateCounter among the components.
            using (var harness = new GameHarness(setup: game => game.DisplayFPS = true))
            {
                harness.Frames(1);
                string ended = null;
                // The sound is played with a count of 2 and a callback that receives the sound's
                // key. Until waits, with a limit, for that callback.
                AudioManager.Current.PlaySoundEffect("Doodle_Jump", 2, key => ended = key);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, AudioManager.Current.GetState("Doodle_Jump"));
                harness.Until(() => ended != null, 60);
                Assert.Equal("Doodle_Jump", ended);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Stopped, AudioManager.Current.GetState("Doodle_Jump"));
                // Pausing and resuming after the counted sound has ended must not start it again,
                // so its state stays Stopped.
                AudioManager.Current.PauseSoundEffect();
                AudioManager.Current.ResumeSoundEffect();
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Stopped, AudioManager.Current.GetState("Doodle_Jump"));

                FrameRateCounter counter = harness.Game.Components.OfType<FrameRateCounter>().Single();
                // FrameRate is only expected to become positive once frames have passed, so the
                // test waits for it, with a limit.
                harness.Until(() => counter.FrameRate > 0, 90);
            }
        }

        [Fact]
        public void TheLoaderAndTheLayersFinishLoadingWhenNothingIsLeftToLoad()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                Assert.All(menu.Layers, layer => Assert.True(layer.IsLoaded));
                BackgroundContentManager content = harness.Game.BackgroundContent;
                // One texture is queued and then unloaded under the same two names before it can
                // finish. IsLoaded is still expected to become true, so a dropped pending item
                // must not leave the loader waiting for ever.
                content.Load<Texture2D>("Dropped", "Pending", "Textures\\bg_help.jpg");
                content.UnLoad("Dropped", "Pending");
                harness.Until(() => content.IsLoaded, 5);
            }
        }

        [Fact]
        public void AScrollingBackgroundFillsBehindItAZeroTimeFadeShowsAndAnEmptyInputBoxDraws()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                var background = new MelraRel.WP7.GameFramework.UI.Control.Background { Image = harness.Game.BackgroundContent.Get<Texture2D>("Shared", "Bg_Home_Page"), Direction = new Vector2(0, 1), Speed = 300 };
                // The background goes onto the layer with the lowest ZIndex.
                menu.Layers.OrderBy(layer => layer.ZIndex).First().AddChild(background);
                for (int i = 0; i < 2; i++) background.Update(TimeSpan.FromMilliseconds(100), TimeSpan.Zero);
                var visible = GameHarness.Field<System.Collections.Generic.List<Vector2>>(background, "visiblePositions");
                // One visible copy is expected at Y 30 and another a full image height above it,
                // so the strip the moving image leaves behind is filled.
                Assert.Contains(visible, position => position.Y == 30);
                Assert.Contains(visible, position => position.Y == 30 - background.Height);

                // Only StayTime is set. After two 16 ms updates, the message is expected at full
                // opacity.
                var message = new Message { Animation = MessageAnimation.Fade, StayTime = TimeSpan.FromSeconds(1) };
                for (int i = 0; i < 2; i++) message.Update(TimeSpan.FromMilliseconds(16), TimeSpan.Zero);
                Assert.Equal(1f, message.Opacity);

                var label = new Label { Font = harness.Game.DefaultFont, Text = "a", Background = background.Image };
                // Text and Background set back to null must be accepted; the test asserts nothing
                // about them.
                label.Text = null;
                label.Background = null;
                var box = new InputBox { Font = harness.Game.DefaultFont };
                using (var batch = new SpriteBatch(harness.Game.GraphicsDevice))
                {
                    batch.Begin();
                    // Drawing an InputBox with no text must not throw; nothing else is asserted.
                    box.Draw(batch, TimeSpan.Zero, TimeSpan.Zero);
                    batch.End();
                }
            }
        }

        [Fact]
        public void TheDoodleCollidesWithObstaclesByRectangleAndByPixelAndItsJumpHoldsTheLastFrame()
        {
            using (var harness = new GameHarness())
            {
                GamePlayScreen play = PlayTests.StartRun(harness);
                play.Pause(true);
                Doodle doodle = GameHarness.Field<Doodle>(play, "doodle");
                Obstruction obstacle = GameHarness.Field<Obstruction>(play, "obstructions");
                obstacle.Positions.Clear();
                // Position minus Origin is the doodle's top-left corner. Adding the obstacle's
                // Origin puts the obstacle's top-left 10 px right of and 10 px below it, so the
                // two overlap.
                obstacle.Positions.Add(doodle.Position - doodle.Origin + obstacle.Origin + new Vector2(10, 10));
                obstacle.Update(TimeSpan.Zero, TimeSpan.Zero);
                Vector2[] hits;
                // The third argument picks the check: true tests by pixels and false by
                // rectangles, as the case at the edge below shows. Overlapping at one obstacle
                // position gives exactly one hit.
                Assert.True(doodle.DetectCollision(obstacle, out hits, true));
                Assert.True(doodle.DetectCollision(obstacle, out hits, false));
                Assert.Single(hits);

                // A shift of the doodle's width plus 20 px puts the obstacle clear of the doodle,
                // so both checks are expected to fail.
                obstacle.Positions[0] += new Vector2(doodle.Width + 20, 0);
                obstacle.Update(TimeSpan.Zero, TimeSpan.Zero);
                Assert.False(doodle.DetectCollision(obstacle, out hits, true));
                Assert.False(doodle.DetectCollision(obstacle, out hits, false));

                // Touching only the collision offset: the rectangles' margins do not meet, the pixels do.
                obstacle.Positions[0] = doodle.Position - doodle.Origin + obstacle.Origin + new Vector2(doodle.Width - 2, 10);
                obstacle.Update(TimeSpan.Zero, TimeSpan.Zero);
                Assert.True(doodle.DetectCollision(obstacle, out hits, true));
                Assert.False(doodle.DetectCollision(obstacle, out hits, false));

                doodle.Change(DoodleState.Jumping);
                for (int i = 0; i < 20; i++) doodle.Update(TimeSpan.FromMilliseconds(25), TimeSpan.Zero);
                // Twenty updates of 25 ms give 500 ms of jumping. The frame is expected to hold at
                // (11, 0), the jump's last frame, and not wrap back to the first.
                Assert.Equal(new Point(11, 0), doodle.CurrentFrame);
            }
        }
    }
}
