/*
 * Checks the profile screen, reached from the menu through the highscore screen, against the
 * Scoreloop session user and the users held in Store.Users. Name changes are typed through a
 * keyboard fed from Console.In, confirmed in a message box, and judged by which TipsScreen key
 * comes up. Picture tests point DOODLEDASH_PHOTO at a test image, pick it through the chooser and
 * read the avatar texture's pixels. The test that sets the variable clears it again in finally.
 */
using System;
using System.IO;
using System.Linq;
using MelraRel.RoundyDash.Screens;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Scoreloop.CoreSocial.API.Model;
using Xunit;

namespace Tests
{
    public class ProfileTests
    {
        /// <summary>Opens the profile screen from the menu's highscore screen, once the session has signed in.</summary>
        private static ProfileScreen OpenProfile(GameHarness harness, out BaseHighscoreScreen high)
        {
            MenuScreen menu = harness.WaitFor<MenuScreen>();
            harness.TapOn(menu, "button_highscore");
            high = harness.WaitFor<BaseHighscoreScreen>();
            harness.TapOn(high, "buttonProfile");
            // Waits for the profile screen to be focused and loaded, since its name box is read at
            // once.
            harness.Until(() => harness.Game.Screens.FocusScreen is ProfileScreen && harness.Game.Screens.FocusScreen.IsLoaded);
            return (ProfileScreen)harness.Game.Screens.FocusScreen;
        }

        private static void WaitForTip(GameHarness harness, string tipKey)
        {
            // Also requires exactly one TipsScreen in the stack, so the wait is not met by an
            // earlier tip left open.
            harness.Until(() => harness.Game.Screens.FocusScreen is TipsScreen tip && GameHarness.Field<string>(tip, "tipKey") == tipKey
                && harness.Game.Screens.GetScreens().OfType<TipsScreen>().Count() == 1);
        }

        /// <summary>Types a name into the profile's name box and confirms it in the dialog.</summary>
        private static void SubmitName(GameHarness harness, ProfileScreen profile, string name)
        {
            // The real Console.In is restored even if the wait for the typed name fails.
            TextReader keyboard = Console.In;
            try
            {
                Console.SetIn(new StringReader(name + "\n"));
                harness.TapOn(profile, "input_name");
                harness.Until(() => GameHarness.Field<InputBox>(profile, "input_name").Text == name);
            }
            finally
            {
                Console.SetIn(keyboard);
            }
            // Submitting opens a message box, and its OK button confirms the new name.
            harness.TapOn(profile, "submitBtn");
            harness.TapOn(harness.WaitFor<MessageBoxScreen>(), "button_ok");
        }

        [Fact]
        public void ANewNameIsConfirmedThenRefusedWhenTakenOrBadlyLetteredAndOtherwiseRenamesThePlayer()
        {
            using (var harness = new GameHarness())
            {
                ProfileScreen profile = OpenProfile(harness, out BaseHighscoreScreen high);
                string login = harness.Game.ScoreloopClient.Session.User.Login;
                // The name box starts with the session user's current login.
                Assert.Equal(login, GameHarness.Field<InputBox>(profile, "input_name").Text);
                // Adds an existing user "Taken" under the store's lock so the first name is
                // refused as already used.
                lock (Store.Lock) { Store.Users.Add(new User { Login = "Taken" }); }

                SubmitName(harness, profile, "Taken");
                WaitForTip(harness, "Tips_Bg_AlreadyUsed");
                // A refused name puts the box back to the old login, and Back closes the tip onto
                // the same profile screen.
                Assert.Equal(login, GameHarness.Field<InputBox>(profile, "input_name").Text);
                harness.Back();
                Assert.Same(profile, harness.Game.Screens.FocusScreen);

                // A name with a space is refused with the not-allowed tip.
                SubmitName(harness, profile, "bad name");
                WaitForTip(harness, "Tips_Bg_NotAllowed");
                harness.Back();

                SubmitName(harness, profile, "Dasher");
                WaitForTip(harness, "Tips_Bg_Succefull");
                // An accepted name renames the session user.
                Assert.Equal("Dasher", harness.Game.ScoreloopClient.Session.User.Login);
            }
        }

        /// <summary>Picks the picture through the chooser's photo (0) or camera (1) button; the avatar's pixels.</summary>
        private static Color[] Choose(GameHarness harness, ProfileScreen profile, int button, string opened)
        {
            // The camera button opens a chooser TipsScreen; its "Layer2" child at the given index
            // is the photo or camera button.
            harness.TapOn(profile, "cameraBtn");
            TipsScreen chooser = harness.WaitFor<TipsScreen>();
            harness.Tap(chooser.GetLayer("Layer2").Children[button].Bounds.Center.ToVector2());
            // The harness output names which picker opened.
            Assert.Contains(opened, harness.Output.ToString());
            // Two frames pass before the avatar texture is read.
            harness.Frames(2);
            Texture2D avatar = GameHarness.Field<Label>(profile, "headImageBtn").Background;
            Assert.Equal(146, avatar.Width);
            // Pixels are row by row, so index row * 146 + column; 20 * 146 + 110 is near the top
            // right and 126 * 146 + 36 near the bottom left.
            Color[] pixels = new Color[146 * 146];
            avatar.GetData(pixels);
            return pixels;
        }

        [Fact]
        public void APictureFromTheLibraryOrTheCameraBecomesTheAvatarUploadedAndShownOnTheHighscoreScreen()
        {
            string photo = Path.Combine(AppContext.BaseDirectory, "data", "photo.jpg");
            // Points the picker at the test image; cleared again in finally.
            Environment.SetEnvironmentVariable("DOODLEDASH_PHOTO", photo);
            try
            {
                using (var harness = new GameHarness())
                {
                    ProfileScreen profile = OpenProfile(harness, out BaseHighscoreScreen high);

                    // The photo is 40x20, red on the left, blue on the right, with EXIF orientation
                    // "right top". From the library it is taken as it is: blue stays on the right.
                    Color[] pixels = Choose(harness, profile, 0, "[phone] photo library opens");
                    // Taken as it is, the top right shows blue.
                    Assert.True(pixels[20 * 146 + 110].B > 200 && pixels[20 * 146 + 110].R < 60);

                    // From the camera it is turned upright: the red half is on top.
                    pixels = Choose(harness, profile, 1, "[phone] camera opens");
                    // Turned upright, the top right is red and the bottom left blue.
                    Assert.True(pixels[20 * 146 + 110].R > 200 && pixels[20 * 146 + 110].B < 60);
                    Assert.True(pixels[126 * 146 + 36].B > 200 && pixels[126 * 146 + 36].R < 60);

                    // Submitting with only a new picture succeeds and uploads it; the user's image
                    // URL names a file on local disk.
                    harness.TapOn(profile, "submitBtn");
                    WaitForTip(harness, "Tips_Bg_Succefull");
                    string url = harness.Game.ScoreloopClient.Session.User.ImageURL;
                    Assert.True(harness.Game.ScoreloopClient.Session.User.HasValidImage);
                    Assert.True(File.Exists(new Uri(url).LocalPath));

                    // A new picture saved later with a new name is uploaded too.
                    harness.Back();
                    Choose(harness, profile, 0, "[phone] photo library opens");
                    SubmitName(harness, profile, "Pictured");
                    WaitForTip(harness, "Tips_Bg_Succefull");
                    Assert.Equal("Pictured", harness.Game.ScoreloopClient.Session.User.Login);
                    // Saving again gives the user a new image URL.
                    Assert.NotEqual(url, harness.Game.ScoreloopClient.Session.User.ImageURL);

                    // Two Backs close the tip and the profile screen, returning to the same
                    // highscore screen.
                    harness.Back();
                    harness.Back();
                    Assert.Same(high, harness.Game.Screens.FocusScreen);
                    Texture2D before = GameHarness.Field<Label>(high, "myAvatar").Background;
                    // Changing the highscore period reloads the list, and the user's avatar
                    // texture is replaced.
                    harness.TapOn(high, "button24Hours");
                    harness.Until(() => GameHarness.Field<Label>(high, "myAvatar").Background != before);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("DOODLEDASH_PHOTO", null);
            }
        }
    }
}
