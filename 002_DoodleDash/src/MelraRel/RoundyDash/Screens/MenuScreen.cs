/*
 * Builds and runs the game's main menu: LoadContent puts the background, the plain framework
 * buttons and the animated ButtonSprite buttons on three z-ordered layers and hooks up each
 * button's Pressed and Released events. Pressed handlers play a click and swap in a highlighted
 * texture. Released handlers put the normal texture back where the screen stays, then act:
 * toggling sound, opening the store review, opening a web page, or moving to the play, help or
 * highscore screen. Sound state is kept in StateManager under "IsPlaySounds" and copied into
 * AudioManager, and Update polls RecommendGameManager to reveal the recommendation button.
 */
using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using DoodleDash;
using DoodleDash.Screens;
using DoodleDash.Sprites;
using MelraRel.WP7.GameFramework.Extensions;
using Scoreloop.CoreSocial;
using Scoreloop.CoreSocial.SCFramework;
using Scoreloop.CoreSocial.UI;
namespace MelraRel.RoundyDash.Screens
{
    public class MenuScreen : GameScreen
    {
        #region fields
        /// <summary>
        /// Plain framework buttons live on the middle layer; their look is changed by replacing
        /// Background.
        /// </summary>
        MelraRel.WP7.GameFramework.UI.Control.Button button_music;
        MelraRel.WP7.GameFramework.UI.Control.Button button_moregames;
        MelraRel.WP7.GameFramework.UI.Control.Button button_recommend;
        MelraRel.WP7.GameFramework.UI.Control.Button button_rate;
     
        /// <summary>
        /// Background Content Manager
        /// </summary>
        BackgroundContentManager bgContentManager;
        #endregion

        #region constructors
        public MenuScreen()
        {
        
        }
        #endregion

        /// <summary>
        /// Animated sprite buttons on the top layer; their Pressed handlers replace the texture and
        /// freeze the animation.
        /// </summary>
        ButtonSprite button_play;
        ButtonSprite button_highscore;
        ButtonSprite button_help;
        /// <summary>
        /// Kept so the highscore screen's back-key handler stays subscribed while that screen is
        /// shown.
        /// </summary>
        BaseHighscoreScreen highScreen;
        #region methods

        public override void Initialize()
        {
            base.Initialize();


            // Centres the banner horizontally at the top of the back buffer; with an 800-wide
            // buffer and a 480-wide ad, x is (800 - 480) / 2 = 160.
            if ((Context as DoodleDashGame).BannerAd != null)
            {
                (Context as DoodleDashGame).BannerAd.DisplayRectangle =
                    new Rectangle(((Context as DoodleDashGame).Graphics.PreferredBackBufferWidth - Config.AD_WIDTH) / 2,0 ,Config.AD_WIDTH,Config.AD_HEIGHT);
            }
        }

        protected override void LoadContent()
        {
            // Must be set before any ButtonSprite below is built, because each one receives this
            // manager.
            this.bgContentManager = (Context as DoodleDashGame).BackgroundContent;

            // Routes the hardware back key to a quit confirmation instead of leaving the screen
            // directly.
            this.BackKeyPressed += new EventHandler<CancelEventArgs>(MenuScreen_BackKeyPressed);


            // 图片层 
            var imageLayer = new Layer() { ZIndex = 1 };
            // 按钮层
            var btnLayer = new Layer() { ZIndex = 2 };

            // Highest ZIndex, so the play, help and highscore sprites draw above the other buttons
            // and the background.
            var logoLayer = new Layer() { ZIndex = 3 };
            
            // 添加背景

            imageLayer.AddChild(new MelraRel.WP7.GameFramework.UI.Control.Background
            {
                Image = Get<Texture2D>("Shared", "Bg_Home_Page")
            });

            // 声音按钮
            button_music = new MelraRel.WP7.GameFramework.UI.Control.Button();
            button_music.Name = "button_music";
            
            // The icon follows the saved sound setting: "Button_Laba" while sound is on,
            // "Button_Laba_On" while it is off, the same mapping button_music_Released uses.
            if (StateManager.Current.GetState<bool>("IsPlaySounds"))
            {
                button_music.Background = Get<Texture2D>("Shared", "Button_Laba");
            }
            else
            {
                button_music.Background = Get<Texture2D>("Shared", "Button_Laba_On");
            }
            
            button_music.Position = new Vector2(4, 383);

            button_music.Released += new EventHandler<TouchEventArgs>(button_music_Released);
            btnLayer.AddChild(button_music);

            // 帮助
            button_help = new ButtonSprite(bgContentManager,"Button_Help_1");
            button_help.Position = new Vector2(613, 378);
            button_help.Pressed += new EventHandler<TouchEventArgs>(button_help_Pressed);
            button_help.Released += new EventHandler<TouchEventArgs>(button_help_Released);
            logoLayer.AddChild(button_help);

            // 开始游戏
            button_play = new ButtonSprite(bgContentManager,"Button_Play_1");
            button_play.Position = new Vector2(394, 284);
            button_play.Pressed += new EventHandler<TouchEventArgs>(button_play_Pressed);
            button_play.Released += new EventHandler<TouchEventArgs>(button_play_Released);
            logoLayer.AddChild(button_play);

            // 高分
            button_highscore = new ButtonSprite(bgContentManager,"Button_High_1");
            button_highscore.Position = new Vector2(191, 378);
            button_highscore.Pressed += new EventHandler<TouchEventArgs>(button_highscore_Pressed);
            button_highscore.Released += new EventHandler<TouchEventArgs>(button_highscore_Released);
            logoLayer.AddChild(button_highscore);

            button_moregames = new MelraRel.WP7.GameFramework.UI.Control.Button();
            button_moregames.Name = "button_moregames";
            button_moregames.Background = Get<Texture2D>("Shared", "Button_Ae");
            button_moregames.Position = new Vector2(638, 80);
            button_moregames.Pressed += new EventHandler<TouchEventArgs>(button_moregames_Pressed);
            button_moregames.Released += new EventHandler<TouchEventArgs>(button_moregames_Released);
            btnLayer.AddChild(button_moregames);

            button_rate = new MelraRel.WP7.GameFramework.UI.Control.Button();
            button_rate.Name = "button_rate";
            button_rate.Background = Get<Texture2D>("Shared", "Button_Rate");
            button_rate.Position = new Vector2(719, 81);
            button_rate.Pressed += new EventHandler<TouchEventArgs>(button_rate_Pressed);
            button_rate.Released += new EventHandler<TouchEventArgs>(button_rate_Released);
            btnLayer.AddChild(button_rate);


            // Starts with no background, disabled and hidden; Update fills it in once the
            // recommendation is ready.
            button_recommend = new MelraRel.WP7.GameFramework.UI.Control.Button();

            button_recommend.Enabled = false;
            button_recommend.Visible = false;
            btnLayer.AddChild(button_recommend);
           

            // 将层加入本场景的层集合
            AddLayer(imageLayer);
            AddLayer(btnLayer);
            AddLayer(logoLayer);

            (Context as DoodleDashGame).BannerAd?.Visible = true;

            base.LoadContent();

            // Shows the rating prompt at most once: the flag is saved before the popup, so later
            // launches skip it even if the user dismisses it. With a threshold of 3, the prompt
            // first appears on the third counted launch.
            if (!StateManager.Current.GetState<bool>("RateScreenShown")
                && StateManager.Current.GetState<int>("LaunchCount") >= Config.SHOWRATESCREENAFTERLAUNCHCOUNT)
            {
                StateManager.Current.SetState("RateScreenShown", true);
                Popup(new RateScreen());
            }
        }

        private void button_rate_Released(object sender, TouchEventArgs e)
        {
            // Puts back the normal texture set by button_rate_Pressed before the phone's store
            // review page is opened.
            button_rate.Background = Get<Texture2D>("Shared", "Button_Rate");

            Microsoft.Phone.Tasks.MarketplaceReviewTask task = new Microsoft.Phone.Tasks.MarketplaceReviewTask();
            task.Show();
        }

        private void button_rate_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // Highlighted texture shown while the finger is down; the Released handler undoes it.
            button_rate.Background = Get<Texture2D>("Shared", "Button_Rate_On");
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Checking Enabled makes this block run once: after it sets Enabled, later frames skip
            // it, so AppDownload is subscribed to Released only a single time.
            if (!button_recommend.Enabled && RecommendGameManager.Current.IsCompleted)
            {
                button_recommend.Enabled = true;
                button_recommend.Visible = true;
                button_recommend.Background = RecommendGameManager.Current.Recommend.IconTexture;
                button_recommend.Released += RecommendGameManager.Current.Recommend.AppDownload;

            }
            
            // Runs every frame, so the menu music is requested again whenever the sound setting is
            // on, including right after it is switched back on.
            UpdateMusicMenu();


            base.Update(elapsedTime, totalTime);
        }

        public void UpdateMusicMenu()
        {
            if (StateManager.Current.GetState<bool>("IsPlaySounds"))
            {
                // The second argument is passed as true for the music track; the single click
                // effects elsewhere leave it out.
                AudioManager.Current.PlaySoundEffect("Main_Music",true);
            }
        }

        void MenuScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // Cancelling stops the default back-key handling, and the decision to quit passes to
            // QuitConfirmScreen.
            e.Cancel = true;


            Popup(new QuitConfirmScreen());
        }

        /// <summary>
        /// 关闭或打开声音按钮
        /// </summary>
        void button_music_Released(object sender, EventArgs e)
        {
            // The click plays before the setting flips, so turning sound off still gives audible
            // feedback through AudioManager.
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // Both the saved state and AudioManager.IsPlaySounds are updated together so they stay
            // in step; the icon is swapped to match.
            if (StateManager.Current.GetState<bool>("IsPlaySounds"))
            {
                StateManager.Current.SetState("IsPlaySounds", false);
                AudioManager.Current.IsPlaySounds = false;
                button_music.Background = Get<Texture2D>("Shared", "Button_Laba_On");
            }
            else
            {
                StateManager.Current.SetState("IsPlaySounds", true);
                AudioManager.Current.IsPlaySounds = true;
                button_music.Background = Get<Texture2D>("Shared", "Button_Laba");
            }
        }

        void sessionController_SessionAuthenticated(object sender, Scoreloop.CoreSocial.API.Model.SessionEventArgs e)
        {
            
        }
        void button_moregames_Released(object sender, EventArgs e)
        {

           button_moregames.Background = Get<Texture2D>("Shared", "Button_Ae");
            // Opens an external page; the Pressed highlight is cleared just before leaving.
            Navigate(new Uri("http://www.studio.example/moregames/index_wp.html"));
        }

        void button_moregames_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            button_moregames.Background = Get<Texture2D>("Shared", "Button_Ae_On");
        }
        void button_highscore_Released(object sender, EventArgs e)
        {
            // A new highscore screen is built on every press, and the back buffer is switched to
            // 480 by 800 before navigating to it.
            highScreen = new BaseHighscoreScreen();
            (Context as AEGame).Graphics.PreferredBackBufferWidth = 480;
            (Context as AEGame).Graphics.PreferredBackBufferHeight = 800;
            (Context as AEGame).Graphics.ApplyChanges();

            
            highScreen.Icon = Get<Texture2D>("Shared", "Icon");
            highScreen.OneModeName = "Doodle Dash";
            // The menu subscribes to the highscore screen's back key so it can undo the resolution
            // change on exit.
            highScreen.BackKeyPressed += new EventHandler<CancelEventArgs>(highScreen_BackKeyPressed);
            Navigate(highScreen);
        }

        void highScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // Does nothing more if another handler has already cancelled the back press; otherwise
            // it restores the 800 by 480 buffer and leaves through a new MenuScreen built from the
            // highscore screen.
            if (!e.Cancel)
            {
                (Context as AEGame).Graphics.PreferredBackBufferWidth = 800;
                (Context as AEGame).Graphics.PreferredBackBufferHeight = 480;
                (Context as AEGame).Graphics.ApplyChanges();

                (sender as BaseHighscoreScreen).Navigate(new MenuScreen());
            }
        }

        void button_highscore_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // The 1 by 1 sheet, frame (0, 0) and no looping make the sprite show the single
            // pressed image instead of animating.
            button_highscore.Texture = Get<Texture2D>("Shared", "Button_High_On");
            button_highscore.SheetSize = new Point(1, 1);
            button_highscore.IsFrameLoop = false;
            button_highscore.CurrentFrame = new Point(0, 0);
        }
        /// <summary>
        /// Clears the game's restore flag before the gameplay screen is created; the button texture
        /// is not reset because the menu is left.
        /// </summary>
        void button_play_Released(object sender, EventArgs e)
        {
            (Context as DoodleDashGame).restore = false;

            Navigate(new GamePlayScreen());
        }

        void button_play_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            button_play.Texture = Get<Texture2D>("Shared", "Button_Play_On");
            button_play.IsFrameLoop = false;
            button_play.SheetSize = new Point(1, 1);
            button_play.CurrentFrame = new Point(0, 0);
        }

        void button_help_Released(object sender, EventArgs e)
        {
            // Like play, the Pressed highlight is not undone since navigation replaces this
            // screen.
            Navigate(new HelpScreen());
        }

        void button_help_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            button_help.Texture = Get<Texture2D>("Shared", "Button_Help_On");
            button_help.SheetSize = new Point(1, 1);
            button_help.IsFrameLoop = false;
            button_help.CurrentFrame = new Point(0, 0);
        }

        public override void UnloadContent()
        {
            // Only the base unload runs; the layers and handlers set up in LoadContent get no
            // separate cleanup here.
            base.UnloadContent();
        }
        #endregion
    }
}
