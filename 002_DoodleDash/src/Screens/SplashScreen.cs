/*
 * Shows a splash image with a progress bar while the game's shared textures and fonts load, then
 * moves on to the right first screen. LoadContent loads the splash image and the two bar textures
 * synchronously so they can be drawn at once. It requests every other asset with Load under the
 * "Shared" group and starts the main music. Draw paints the bar from BackgroundContent.Progress on
 * each frame. Update waits for BackgroundContent.IsLoaded, then navigates to the screen named by
 * the "FocusScreen" state, or to the menu; other screens such as QuitConfirmScreen fetch these
 * keys with Get.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using System.ComponentModel;

namespace DoodleDash.Screens
{
    public class SplashScreen : GameScreen
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            Layer backgroundLayer = new Layer { ZIndex = 1 };

            // Draw uses White and Gray from the first frame, so they are loaded synchronously
            // rather than with Load.
            LoadSync<Texture2D>("Shared", "White", @"Textures\white.png");
            LoadSync<Texture2D>("Shared", "Gray", @"Textures\gray.png");

            // The back key on this screen quits the whole game.
            BackKeyPressed += new EventHandler<CancelEventArgs>(SplashScreen_BackKeyPressed);

            // LoadSync returns the texture, so it can go straight into the background control
            // below.
            Texture2D splashScreenTexture = LoadSync<Texture2D>("Shared", "Splash_Background_Texture",
                @"Textures\splash_background.jpg");

            backgroundLayer.AddChild(new Background() { Image = splashScreenTexture });
            AddLayer(backgroundLayer);

            // Font
            Load<SpriteFont>("Shared", "mainFont", @"Fonts\main");
            Load<SpriteFont>("Shared", "highscoreFont", @"Fonts\highscore");

            // Images
            Load<Texture2D>("Shared", "Icon", @"Textures\icon74.png");

            // Each character move comes as three separate textures: a plain one, a "Hurting_" one
            // and a "Wudi_" one.
            Load<Texture2D>("Shared", "Jumping_DoodleDash", @"Textures\tiao4.png");
            Load<Texture2D>("Shared", "Hurting_Jumping_DoodleDash", @"Textures\tiao4_2.png");
            Load<Texture2D>("Shared", "Wudi_Jumping_DoodleDash", @"Textures\tiao4_1.png");


            Load<Texture2D>("Shared", "Running_DoodleDash", @"Textures\pao.png");
            Load<Texture2D>("Shared", "Hurting_Running_DoodleDash", @"Textures\pao1.png");
            Load<Texture2D>("Shared", "Wudi_Running_DoodleDash", @"Textures\pao2.png");

            Load<Texture2D>("Shared", "Rolling_DoodleDash", @"Textures\gun2.png");
            Load<Texture2D>("Shared", "Hurting_Rolling_DoodleDash", @"Textures\gun_1.png");
            Load<Texture2D>("Shared", "Wudi_Rolling_DoodleDash", @"Textures\gun_2.png");

            Load<Texture2D>("Shared", "Bg_Game", @"Textures\bg_Game_elements.png");
            Load<Texture2D>("Shared", "Bg_Hill", @"Textures\bg_hill.png");
            Load<Texture2D>("Shared", "Bg_Cloud", @"Textures\cloud.png");

            // Terrain and FlyingEffect look up their textures by name in the Shared group. Any
            // name they are created with must therefore be one of the keys loaded in this method.
            Load<Texture2D>("Shared", "dimian1", @"Textures\dimian1.png");
            Load<Texture2D>("Shared", "dimian3", @"Textures\dimian3.png");
            Load<Texture2D>("Shared", "dimian2", @"Textures\dimian2.png");
            Load<Texture2D>("Shared", "dimian4", @"Textures\dimian4.png");
            Load<Texture2D>("Shared", "dimian5", @"Textures\dimian5.png");
            Load<Texture2D>("Shared", "dimian6", @"Textures\dimian6.png");
            Load<Texture2D>("Shared", "dimian8", @"Textures\dimian8.png");
            Load<Texture2D>("Shared", "dimian9", @"Textures\dimian9.png");

            Load<Texture2D>("Shared", "Zhangai", @"Textures\zhangai.png");
            Load<Texture2D>("Shared", "Zhangai1", @"Textures\zhangai1.png");
            Load<Texture2D>("Shared", "Zhangai2", @"Textures\zhangai2.png");
            Load<Texture2D>("Shared", "Zhangai3", @"Textures\zhangai3.png");
         
            Load<Texture2D>("Shared", "Xin", @"Textures\xin1.png");
            Load<Texture2D>("Shared", "icon_life", @"Textures\xin.png");
          
            Load<Texture2D>("Shared", "TapToJump", @"Textures\taptojump.png");
            Load<Texture2D>("Shared", "HoldToJump", @"Textures\holdtojump.png");

            Load<Texture2D>("Shared", "Bg_Pause", @"Textures\bg_pause.png");
            Load<Texture2D>("Shared", "Button_Laba", @"Textures\btn_laba.png");
            Load<Texture2D>("Shared", "Button_Laba_On", @"Textures\btn_laba_on.png");
            Load<Texture2D>("Shared", "Button_Play", @"Textures\btn_play.png");
            Load<Texture2D>("Shared", "Button_Play_1", @"Textures\btn_play_1.png");
            Load<Texture2D>("Shared", "Button_Play_On", @"Textures\btn_play_on.png");
            Load<Texture2D>("Shared", "Button_Menu", @"Textures\btn_manu.png");
            Load<Texture2D>("Shared", "Button_Menu_On", @"Textures\btn_manu_on.png");
            Load<Texture2D>("Shared", "Button_Pause", @"Textures\btn_pause.png");
            Load<Texture2D>("Shared", "Button_Pause_On", @"Textures\btn_pause_on.png");

            Load<Texture2D>("Shared", "Bg_Home_Page", @"Textures\bg_home_page.jpg");
            Load<Texture2D>("Shared", "Button_Ae", @"Textures\btn_ae.png");
            Load<Texture2D>("Shared", "Button_Ae_1", @"Textures\btn_ae1.png");
            Load<Texture2D>("Shared", "Button_Ae_On", @"Textures\btn_ae_on.png");
            Load<Texture2D>("Shared", "Button_Help", @"Textures\btn_help.png");
            Load<Texture2D>("Shared", "Button_Help_1", @"Textures\btn_help_1.png");
            Load<Texture2D>("Shared", "Button_Help_On", @"Textures\btn_help_on.png");
            Load<Texture2D>("Shared", "Button_High", @"Textures\btn_high1.png");
            Load<Texture2D>("Shared", "Button_High_1", @"Textures\btn_high_1.png");
            Load<Texture2D>("Shared", "Button_High_On", @"Textures\btn_high_on.png");
            Load<Texture2D>("Shared", "Button_Rate", @"Textures\btn_rate.png");
            Load<Texture2D>("Shared", "Button_Rate_On", @"Textures\btn_rate_on.png");
          
            Load<Texture2D>("Shared", "Figure", @"Textures\figure.png");
            Load<Texture2D>("Shared", "ZhuangSi_1", @"Textures\zhuangsi_1.png");
            Load<Texture2D>("Shared", "ZhuangSi_2", @"Textures\zhuangsi_2.png");
            Load<Texture2D>("Shared", "ZhuangSi_3", @"Textures\zhuangsi_3.png");

            Load<Texture2D>("Shared", "Bg_GameOver", @"Textures\bg_game over.jpg");
            Load<Texture2D>("Shared", "Button_Again", @"Textures\btn_again.png");
            Load<Texture2D>("Shared", "Button_Again_On", @"Textures\btn_again_on.png");
            Load<Texture2D>("Shared", "Button_Submit", @"Textures\btn_submit.png");
            Load<Texture2D>("Shared", "Button_Submit_On", @"Textures\btn_submit_on.png");
            Load<Texture2D>("Shared", "Figure1", @"Textures\figure1.png");

            // QuitConfirmScreen's textures start here. Its recommended-game button begins with the
            // "AirHockey346x200" key, which is loaded from the file named on this line.
            Load<Texture2D>("Shared", "AirHockey346x200", @"Textures\quit_solitaire.png");
            Load<Texture2D>("Shared", "Bg_Quith", @"Textures\QuitScreen\bg_quith.png");
            Load<Texture2D>("Shared", "Button_Cancel", @"Textures\QuitScreen\button_cancel.png");
            Load<Texture2D>("Shared", "Button_Cancel_On", @"Textures\QuitScreen\button_cancel_on.png");
            Load<Texture2D>("Shared", "Button_Exit", @"Textures\QuitScreen\button_exit.png");
            Load<Texture2D>("Shared", "Button_Exit_On", @"Textures\QuitScreen\button_exit_on.png");
            Load<Texture2D>("Shared", "Button_Try", @"Textures\QuitScreen\button_try.png");
            Load<Texture2D>("Shared", "Button_Try_On", @"Textures\QuitScreen\button_try_on.png");
            Load<Texture2D>("Shared", "NewRecord", @"Textures\newrecord.png");

            // The music starts before the remaining assets finish loading, so it plays during the
            // splash.
            AudioManager.Current.PlaySoundEffect("Main_Music", true);

            base.LoadContent();
        }

        void SplashScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            (Context as DoodleDashGame).Exit();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {

            // Until the background content manager reports everything loaded, the splash stays up
            // and only the bar advances.
            if ((Context as DoodleDashGame).BackgroundContent.IsLoaded)
            {
                // Restores the screen recorded in the "FocusScreen" state. Both the play and pause
                // values resume in GamePlayScreen, and any value not listed opens the menu.
                switch (StateManager.Current.GetState<string>("FocusScreen"))
                {
                    case "HelpScreen":
                        Navigate(new HelpScreen());
                        break;
                    case "GameOverScreen":
                        Navigate(new GameOverScreen());
                        break;
                    case "GamePlayScreen":
                    case "GamePauseScreen":
                        Navigate(new GamePlayScreen());
                        break;

                    default:
                        Navigate(new MelraRel.RoundyDash.Screens.MenuScreen());
                        break;
                }
            }
            // base.Update still runs on the frame that calls Navigate.
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The base draws the splash layer first, so the bar lands on top of it.
            base.Draw(spriteBatch, elapsedTime, totalTime);
            spriteBatch.Begin();
            // White is the full 400 by 20 track at (200, 350). Gray fills it from the left by
            // Progress, so a Progress of 0.25 gives a fill 100 pixels wide.
            spriteBatch.Draw(Get<Texture2D>("Shared", "White"), new Rectangle(200, 350, 400, 20), Color.White);
            spriteBatch.Draw(Get<Texture2D>("Shared", "Gray"), new Rectangle(200, 350, (int)(400 * (Context as DoodleDashGame).BackgroundContent.Progress), 20), Color.White);
            spriteBatch.End();
        }
    }
}
