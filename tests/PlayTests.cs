using DoodleDash.Screens;
using MelraRel.RoundyDash.Screens;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class PlayTests
    {
        [Fact]
        public void PlayOnTheMenuOpensTheRunningScreen()
        {
            using (var harness = new GameHarness())
            {
                harness.WaitFor<MenuScreen>();
                harness.Tap(new Vector2(440, 320));
                harness.WaitFor<GamePlayScreen>();
            }
        }
    }
}
