/*
 * Drives the game through GameHarness to check two things: that the help screen's two pages slide
 * under horizontal drags and Back returns to the menu, and that each screen change swaps in a new
 * banner placed for that screen. Both tests read private fields by name through GameHarness.Field,
 * so renaming those fields in the screens breaks them. Checks made after a slide or a banner retry
 * wait with Until, not a fixed frame count, because the change takes several frames.
 */
using System.Linq;
using System.Reflection;
using DoodleDash.Screens;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Advertising.Mobile.Xna;
using MelraRel.WP7.GameFramework.Input;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class HelpAndAdTests
    {
        [Fact]
        public void HelpShowsTwoPagesDraggedLeftAndRightAndBackReturnsToTheMenu()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                harness.TapOn(menu, "button_help");
                HelpScreen help = harness.WaitFor<HelpScreen>();
                Label first = GameHarness.Field<Label>(help, "helpBack1");
                Label second = GameHarness.Field<Label>(help, "helpBack2");
                // The pages start side by side: page one at the origin and page two exactly one
                // page width to its right, so each slide moves both by one width.
                Assert.Equal(Vector2.Zero, first.Position);
                Assert.Equal(new Vector2(first.Width, 0), second.Position);

                // A right-to-left drag of 400 pixels in five steps asks for page two; the slide is
                // animated, so the test waits until page two reaches x = 0 and only then checks
                // that page one sits one width off to the left.
                harness.Drag(new Vector2(600, 240), new Vector2(200, 240));
                harness.Until(() => second.Position.X == 0);
                Assert.Equal(-first.Width, first.Position.X);

                harness.Drag(new Vector2(200, 240), new Vector2(600, 240));
                harness.Until(() => first.Position.X == 0);

                // A finger turning back while the first page slides away: the slide ends on page two.
                harness.Touch(new Vector2(600, 240), InputType.Pressed);
                // The finger moves 100 pixels left, then 60 back right, so it lifts 40 pixels left
                // of where it pressed; page two must arrive within 30 frames and still be in place
                // five frames later.
                harness.Touch(new Vector2(500, 240), InputType.Moved);
                harness.Touch(new Vector2(560, 240), InputType.Moved);
                harness.Touch(new Vector2(560, 240), InputType.Released);
                harness.Until(() => second.Position.X == 0, 30);
                harness.Frames(5);
                Assert.Equal(0, second.Position.X);
                // Dragging back restores the starting layout before Back is pressed.
                harness.Drag(new Vector2(200, 240), new Vector2(600, 240));
                harness.Until(() => first.Position.X == 0);

                harness.Back();
                harness.WaitFor<MenuScreen>();
            }
        }

        [Fact]
        public void EachScreenChangeReplacesTheBannerWithOneTheNewScreenPlaces()
        {
            using (var harness = new GameHarness())
            {
                MenuScreen menu = harness.WaitFor<MenuScreen>();
                // The game registers its ad component as the current one, and after each screen
                // change it must hold exactly one ad, the banner the game exposes as BannerAd.
                Assert.Contains(AdGameComponent.Current, harness.Game.Components.OfType<AdGameComponent>());
                DrawableAd menuBanner = harness.Game.BannerAd;
                Assert.Same(menuBanner, AdGameComponent.Current.Ads.Single());
                // The 480 by 80 banner starts at x = 160 on the menu, (800 − 480) / 2 in the
                // 800-wide view; on the highscore screen it sits at y = 720 = 800 − 80, along the
                // bottom of the 480 by 800 view.
                Assert.Equal(new Rectangle(160, 0, 480, 80), menuBanner.DisplayRectangle);

                harness.TapOn(menu, "button_highscore");
                harness.WaitFor<MelraRel.WP7.GameFramework.UI.BaseHighscoreScreen>();
                DrawableAd highBanner = harness.Game.BannerAd;
                Assert.NotSame(menuBanner, highBanner);
                Assert.Same(highBanner, AdGameComponent.Current.Ads.Single());
                Assert.Equal(new Rectangle(0, 720, 480, 80), highBanner.DisplayRectangle);
                Assert.True(highBanner.Visible);

                // The stand-in has no ad to serve and says so: the game asks again 30 s later.
                harness.Frames(1);
                Assert.Same(highBanner, harness.Game.BannerAd);
                // Writing 0.1 into the game's private retry timer brings the retry within the 30
                // frames the next line allows; the new banner must keep the old one's rectangle
                // and again be the only ad.
                typeof(MelraRel.WP7.GameFramework.AEGame).GetField("timespanSinceLastAdRetry", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(harness.Game, 0.1);
                harness.Until(() => harness.Game.BannerAd != highBanner, 30);
                Assert.Equal(highBanner.DisplayRectangle, harness.Game.BannerAd.DisplayRectangle);
                Assert.Same(harness.Game.BannerAd, AdGameComponent.Current.Ads.Single());
            }
        }
    }
}
