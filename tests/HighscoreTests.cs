/*
 * Plays a run to game over, submits it, and walks the highscore screen through its local, 24-hour
 * and all-time lists, paging by buttons, by vertical drags and by a tap on the player's own
 * record, then clears the local list. Rival scores go straight into Store before the submit, so
 * the online lists already hold them when the screen asks for them. Rows are read from the
 * screen's private label lists, and each check after a list or page change waits with Until
 * because the lists fill over several frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DoodleDash.Screens;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Scoreloop.CoreSocial.API.Model;
using Xunit;

namespace Tests
{
    public class HighscoreTests
    {
        /// <summary>
        /// Gives the text of each name label in display order, with a null text read as an empty
        /// string, so an unfilled row compares equal to string.Empty.
        /// </summary>
        private static List<string> Rows(BaseHighscoreScreen high)
        {
            return GameHarness.Field<List<Label>>(high, "nameLabels").Select(l => l.Text ?? string.Empty).ToList();
        }

        /// <summary>Other players' scores on the online leaderboard, all better than a short run.</summary>
        private static void AddRivals(int count, int mode)
        {
            // Users and scores are added while holding Store.Lock.
            lock (Store.Lock)
            {
                for (int i = 0; i < count; i++)
                {
                    var user = new User { Login = "rival" + i };
                    Store.Users.Add(user);
                    // Results start at 100000 and rise with i; even i score now and odd i 30 hours
                    // ago, so of 24 rivals twelve fall within the last 24 hours and all 24 count
                    // for all time.
                    Store.Scores.Add(new Score { User = user, Mode = mode, Result = 100000 + i, CreatedAt = DateTime.UtcNow.AddHours(-30 * (i % 2)) });
                }
            }
        }

        [Fact]
        public void ASubmittedScoreIsRankedInTheOnlineListsThatPageAndTheLocalListClears()
        {
            using (var harness = new GameHarness())
            {
                GameOverScreen over = PlayTests.RunToGameOver(harness);
                int mode = harness.Game.GameModes[0].ModeNo;
                // The rivals go in after the run ends and before the submit, under the mode number
                // of the first game mode, the one whose latest run is read below.
                AddRivals(24, mode);
                harness.TapOn(over, "button_submit");
                BaseHighscoreScreen high = harness.WaitFor<BaseHighscoreScreen>();
                // The highscore screen shows in a 480 by 800 view; the last line of the test
                // checks that the menu is 800 wide again.
                Assert.Equal(480, harness.Game.GraphicsDevice.Viewport.Width);
                Assert.Equal(800, harness.Game.GraphicsDevice.Viewport.Height);
                string login = harness.Game.ScoreloopClient.Session.User.Login;
                Assert.NotEmpty(login);

                // Local: the run is ranked first on this phone.
                GameData run = Leaderboard.Current.GetLatest(harness.Game.GameModes[0]);
                // Each name carries its rank in front, with two spaces in the local list and three
                // in the online ones, as the row prefixes below show.
                Assert.Equal("1  Player1", Rows(high)[0]);
                Assert.Equal(((int)run.Score).ToString(), GameHarness.Field<List<Label>>(high, "scoreLabels")[0].Text);

                // 24 hours: twelve rivals played today, so the run is 13th, on the second page.
                harness.TapOn(high, "button24Hours");
                // Row 2 holds the first ranked entry; with twelve rivals ahead the player's rank
                // label must read 13.
                harness.Until(() => Rows(high)[2].StartsWith("1   rival"));
                harness.Until(() => GameHarness.Field<Label>(high, "myRank").Text == "13");
                // On the first page only Next is shown.
                Assert.True(GameHarness.Field<Button>(high, "button_Next").Visible);
                Assert.False(GameHarness.Field<Button>(high, "button_Previous").Visible);
                harness.TapOn(high, "button_Next");
                // The second page opens on rank 12, the player's 13 follows in row 3, and row 4
                // stays empty because there is no rank 14.
                harness.Until(() => Rows(high)[2].StartsWith("12   "));
                Assert.Equal("13   " + login, Rows(high)[3]);
                Assert.Equal(string.Empty, Rows(high)[4]);
                harness.TapOn(high, "button_Previous");
                harness.Until(() => Rows(high)[2].StartsWith("1   "));

                // Dragging the list up and down pages too; a tap on the own record opens its page.
                harness.Drag(new Vector2(200, 500), new Vector2(200, 300));
                harness.Until(() => Rows(high)[2].StartsWith("12   "));
                harness.Drag(new Vector2(200, 300), new Vector2(200, 500));
                harness.Until(() => Rows(high)[2].StartsWith("1   "));
                harness.Tap(new Vector2(200, 170));
                harness.Until(() => Rows(high)[3] == "13   " + login);

                // All time: all 24 rivals are ahead of it.
                harness.TapOn(high, "buttonHistory");
                // All time also counts the twelve rivals from 30 hours ago, so the rank becomes
                // 25.
                harness.Until(() => GameHarness.Field<Label>(high, "myRank").Text == "25");

                // Clear asks first, then empties the local list.
                harness.TapOn(high, "buttonLocal");
                harness.TapOn(high, "buttonClear");
                // The Clear tap only opens the confirm layer; the OK tap is what leaves GetList
                // empty for the played mode.
                Assert.True(GameHarness.Field<Layer>(high, "confirmLayer").Visible);
                harness.TapOn(high, "buttonOk");
                Assert.Empty(Leaderboard.Current.GetList(harness.Game.GameModes[0]));

                // Once the confirmation has closed, a drag pages the online lists again.
                harness.TapOn(high, "button24Hours");
                harness.Until(() => Rows(high)[2].StartsWith("1   rival"));
                harness.Drag(new Vector2(200, 500), new Vector2(200, 300));
                harness.Until(() => Rows(high)[2].StartsWith("12   "));

                // Back from the highscore screen returns to the menu, whose view must be 800 wide
                // again.
                harness.Back();
                harness.WaitFor<MenuScreen>();
                Assert.Equal(800, harness.Game.GraphicsDevice.Viewport.Width);
            }
        }
    }
}
