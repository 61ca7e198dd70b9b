using System.Linq;
using DoodleDash;
using DoodleDash.Screens;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Input;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class PlayTests
    {
        private static readonly Vector2 PlayButton = new Vector2(440, 320);
        private static readonly Vector2 Anywhere = new Vector2(300, 240);

        private static T State<T>(string key) { return StateManager.Current.GetState<T>(key); }

        /// <summary>Plays the two tips (a tap, then a held jump) that start the run proper.</summary>
        internal static GamePlayScreen StartRun(GameHarness harness)
        {
            harness.WaitFor<MenuScreen>();
            harness.Tap(PlayButton);
            GamePlayScreen play = harness.WaitFor<GamePlayScreen>();
            harness.Frames(3);
            harness.Tap(Anywhere);
            Assert.Equal(DoodleState.Jumping, State<DoodleState>("DoodleState"));
            harness.Until(() => State<DoodleState>("DoodleState") == DoodleState.Running && State<bool>("ObsTerrian"));
            harness.Touch(Anywhere, InputType.Pressed);
            harness.Until(() => State<bool>("FirstHigherPressed"));
            harness.Touch(Anywhere, InputType.Released);
            return play;
        }

        [Fact]
        public void ARunCountsTheDistanceUntilTheLastLifeIsLostThenSavesItAndShowsTheGameOverScreen()
        {
            using (var harness = new GameHarness())
            {
                StartRun(harness);
                harness.Until(() => State<float>("Journey") > 100);
                Assert.Equal(GameState.Playing, State<GameState>("GameState"));
                harness.Until(() => harness.Game.Screens.FocusScreen is GameOverScreen, 4000);

                GameData saved = Leaderboard.Current.GetLatest(harness.Game.GameModes[0]);
                Assert.Equal((int)(State<float>("Journey") / 10), (int)saved.Score);
                Assert.Equal("Player1", saved.Nickname);
            }
        }
    }
}
