/*
 * Pause overlay for a running GamePlayScreen, which it receives in its constructor and keeps as
 * the screen to pause and resume. LoadContent calls Pause(true) on that screen before building the
 * layers. Both ways back into play, the play button and the back key, call ExitScreen and then
 * Pause(false). The menu button instead exits the gameplay screen and navigates to a new
 * MenuScreen. A third button toggles the shared "IsPlaySounds" setting in both StateManager and
 * AudioManager, while Update keeps "Main_Music" stopped as long as the overlay is up.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;

using MelraRel.RoundyDash.Screens;

namespace DoodleDash.Screens
{
    class GamePauseScreen : GameScreen
    {
        Button button_play;
        Button button_menu;
        Button button_laba;

        GamePlayScreen gameplayScreen;
        public override void Initialize()
        {
            base.Initialize();

            // This runs only when the game has a banner ad. The ad is centred horizontally, with x
            // equal to half of the back buffer width minus the ad width, and its bottom edge sits
            // on the bottom of the back buffer.
            if ((this.Context as DoodleDashGame).BannerAd != null)
            {
                (this.Context as DoodleDashGame).BannerAd.DisplayRectangle = new Rectangle(((this.Context as DoodleDashGame).Graphics.PreferredBackBufferWidth - Config.AD_WIDTH) / 2, (this.Context as DoodleDashGame).Graphics.PreferredBackBufferHeight - Config.AD_HEIGHT, Config.AD_WIDTH, Config.AD_HEIGHT);
            }
        }

        public GamePauseScreen(GamePlayScreen gameplayScreen)
        {
            this.gameplayScreen = gameplayScreen;
        }

        protected override void LoadContent()
        {
            // Play is paused before anything is built, so the game underneath stops while the
            // overlay loads. The matching Pause(false) calls are in the play and back-key
            // handlers.
            gameplayScreen.Pause(true);

            this.BackKeyPressed += new EventHandler<CancelEventArgs>(PauseScreen_BackKeyPressed);

            #region layer
            Layer backgroundLayer = new Layer() { ZIndex = 1 };
            Layer buttonLayer = new Layer() { ZIndex = 2 };

            Background bg = new Background();
            bg.Name = "background";
            // These textures are only fetched from "Shared" and not loaded here, so they must
            // already be in that group when this runs. UnloadContent does not release them either.
            bg.Image = Get<Texture2D>("Shared", "Bg_Pause");
            backgroundLayer.AddChild(bg);

            {
                button_play = new Button();
                button_play.Name = "button_homepage";
                button_play.Background = Get<Texture2D>("Shared", "Button_Play");
                button_play.Position = new Vector2(240, 278);
                button_play.Pressed += new EventHandler<TouchEventArgs>(button_play_Pressed);
                button_play.Released += new EventHandler<TouchEventArgs>(button_play_Released);
                buttonLayer.AddChild(button_play);

                button_menu = new Button();
                button_menu.Name = "button_resume";
                button_menu.Background = Get<Texture2D>("Shared", "Button_Menu");
                button_menu.Position = new Vector2(453, 278);
                button_menu.Pressed += new EventHandler<TouchEventArgs>(button_menu_Pressed);
                button_menu.Released += new EventHandler<TouchEventArgs>(button_menu_Released);
                buttonLayer.AddChild(button_menu);

                button_laba = new Button();
                button_laba.Name = "button_music";
                // The button image shows the current setting: Button_Laba when sounds are on and
                // Button_Laba_On when they are off.
                if (StateManager.Current.GetState<bool>("IsPlaySounds"))
                {
                    button_laba.Background = Get<Texture2D>("Shared", "Button_Laba");
                }
                else
                {
                    button_laba.Background = Get<Texture2D>("Shared", "Button_Laba_On");
                }
                button_laba.Position = new Vector2(541, 210);
                button_laba.Released += new EventHandler<TouchEventArgs>(button_laba_Released);
                buttonLayer.AddChild(button_laba);
            }

            AddLayer(backgroundLayer);
            AddLayer(buttonLayer);
            #endregion

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        void button_laba_Released(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");

            // This flips the setting and keeps three things in step: the button image, the
            // StateManager value and AudioManager's flag. The click above is played before the
            // flag changes.
            if (StateManager.Current.GetState<bool>("IsPlaySounds"))
            {
                this.button_laba.Background = Get<Texture2D>("Shared", "Button_Laba_On");
                StateManager.Current.SetState<bool>("IsPlaySounds", false);
                AudioManager.Current.IsPlaySounds = false;
            }
            else
            {
                this.button_laba.Background = Get<Texture2D>("Shared", "Button_Laba");
                StateManager.Current.SetState<bool>("IsPlaySounds", true);
                AudioManager.Current.IsPlaySounds = true;
            }
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // This is called every frame, so the main music stays stopped for as long as the pause
            // screen updates.
            AudioManager.Current.StopSoundEffect("Main_Music");
            
            base.Update(elapsedTime, totalTime);
        }

        void button_menu_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            button_menu.Background = Get<Texture2D>("Shared", "Button_Menu_On");
        }

        void button_menu_Released(object sender, EventArgs e)
        {
            // The gameplay screen is exited rather than resumed, so the paused game is dropped on
            // the way to the menu.
            gameplayScreen.ExitScreen();
            this.Navigate(new MenuScreen());
        }

        void button_play_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            button_play.Background = Get<Texture2D>("Shared", "Button_Play_On");
        }

        void button_play_Released(object sender, EventArgs e)
        {
            this.ExitScreen();
            gameplayScreen.Pause(false);
        }

        void PauseScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            
            // This works like the play button. The back key is cancelled so that it closes only
            // this overlay, and then play resumes.
            e.Cancel = true;
            this.ExitScreen();
            gameplayScreen.Pause(false);
        }
    }
}
