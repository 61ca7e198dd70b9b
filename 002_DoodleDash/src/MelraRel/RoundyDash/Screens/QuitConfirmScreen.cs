/*
 * Shows a quit dialog over a background, with exit, cancel, try and recommended-game buttons.
 * LoadContent builds the background and button layers and hides the game's banner ad. Each Pressed
 * handler swaps in an "_On" texture, and exit and cancel also play a click. On release, exit
 * closes the game, cancel and the back key close only this screen, and both the try and
 * recommended buttons go to a store page. Update swaps in the recommended game's icon once
 * RecommendGameManager reports completion, and the isShown flag limits that to one swap. Every way
 * out sets the banner ad visible again, which undoes what LoadContent did.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI.Control;
using MelraRel.WP7.GameFramework.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Phone.Tasks;
using DoodleDash;

namespace MelraRel.RoundyDash.Screens
{
    public class QuitConfirmScreen: GameScreen
    {
        Button button_yes;
        Button button_download;
        Button button_no;
        Button button_recommend;

        /// <summary>
        /// Set once the recommended-game texture has been applied, so Update stops reassigning it
        /// on later frames.
        /// </summary>
        bool isShown = false;

        protected override void LoadContent()
        {
            BackKeyPressed += new EventHandler<CancelEventArgs>(QuitConfirmScreen_BackKeyPressed);

            Layer backgroundLayer = new Layer() { ZIndex = 1 };
            // This layer has a higher ZIndex than the background layer, so the buttons draw on top
            // of it.
            Layer buttonLayer = new Layer() { ZIndex = 2 };

            Background background = new Background();
            background.Name = "background";
            // Every texture key used on this screen is loaded in SplashScreen; Get here only looks
            // each one up by key in the Shared group.
            background.Image = Get<Texture2D>("Shared", "Bg_Quith");
            background.ZIndex = 100;
            backgroundLayer.AddChild(background);

            button_yes = new Button();
            button_yes.Background = Get<Texture2D>("Shared", "Button_Exit");
            button_yes.Position = new Vector2(365, 406);
            button_yes.Pressed += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_yes_Pressed);
            button_yes.Released += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_yes_Released);
            buttonLayer.AddChild(button_yes);

            button_download = new Button();
            button_download.Background = Get<Texture2D>("Shared", "Button_Try");
            // The three bottom buttons share Y 406. Try sits at X 238, exit at 365 and cancel at
            // 496.
            button_download.Position = new Vector2(238, 406);
            button_download.Pressed += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_download_Pressed);
            button_download.Released += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_download_Released);
            buttonLayer.AddChild(button_download);

            button_no = new Button();
            button_no.Background = Get<Texture2D>("Shared", "Button_Cancel");
            button_no.Position = new Vector2(496, 406);
            button_no.Pressed += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_no_Pressed);
            button_no.Released += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_no_Released);
            buttonLayer.AddChild(button_no);

            button_recommend = new Button();
            // Starts with a bundled image. Update replaces it with the recommended game's icon
            // once that is ready.
            button_recommend.Background = Get<Texture2D>("Shared", "AirHockey346x200");
            button_recommend.Position = new Vector2(238, 182);
            // Only Released is hooked, to the same handler as the try button, so this image gives
            // no pressed feedback and opens the same target as try.
            button_recommend.Released += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(button_download_Released);
            buttonLayer.AddChild(button_recommend);

            AddLayer(backgroundLayer);
            AddLayer(buttonLayer);

            (Context as DoodleDashGame).BannerAd?.Visible = false;

            base.LoadContent();
        }

        void button_download_Pressed(object sender, MelraRel.WP7.GameFramework.TouchEventArgs e)
        {
            // Only swaps the texture; unlike exit and cancel, no click sound plays here.
            button_download.Background = Get<Texture2D>("Shared", "Button_Try_On");
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Because isShown is checked first, the manager is no longer queried once the swap has
            // been done.
            if (!isShown && RecommendGameManager.Current.IsCompleted)
            {
                isShown = true; 
                button_recommend.Background = RecommendGameManager.Current.Recommend.Icon346x200Texture;
            }

            base.Update(elapsedTime, totalTime);
        }

        void button_yes_Pressed(object sender, EventArgs e)
        {
            MelraRel.WP7.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
            button_yes.Background = Get<Texture2D>("Shared", "Button_Exit_On");
        }

        void button_yes_Released(object sender, EventArgs e)
        {
            (Context as DoodleDashGame).BannerAd?.Visible = true;
            (Context as DoodleDashGame).Exit();
        }

        void button_download_Released(object sender, EventArgs e)
        {
            // Once the recommendation has finished loading, its own AppDownload handles the tap.
            // Until then a MarketplaceDetailTask opens the store details page for the application
            // identifier set below.
            if (RecommendGameManager.Current.IsCompleted)
            {
                RecommendGameManager.Current.Recommend.AppDownload(sender, e);
            }
            else
            {
                MarketplaceDetailTask market = new MarketplaceDetailTask();
                market.ContentType = Microsoft.Phone.Tasks.MarketplaceContentType.Applications;
                market.ContentIdentifier = "YOUR_MARKETPLACE_APP_ID";
                market.Show();
            }
        }

        void button_no_Pressed(object sender, EventArgs e)
        {
            MelraRel.WP7.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
            button_no.Background = Get<Texture2D>("Shared", "Button_Cancel_On");
        }

        void button_no_Released(object sender, EventArgs e)
        {
            (Context as DoodleDashGame).BannerAd?.Visible = true;
            ExitScreen();
        }

        void QuitConfirmScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            MelraRel.WP7.GameFramework.AudioManager.Current.PlaySoundEffect("Button_Click");
            // Setting Cancel marks the back press as handled, so it closes only this dialog
            // instead of going on to other handling.
            e.Cancel = true;
            (Context as DoodleDashGame).BannerAd?.Visible = true;
            ExitScreen();
        }
    }
}
