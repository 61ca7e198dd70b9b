/*
 * A two-button confirmation box shown over a ProfileScreen. LoadContent builds a background and OK
 * and No buttons from embedded textures and places them in two layers. Pressing a button plays a
 * click sound and switches it to its highlighted image. Releasing it stores the choice in
 * StateManager under "UseNewName", closes the box and calls SubmitInformation(true) on the profile
 * screen. Back closes the box without storing a choice or submitting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ExifLib;
using MelraRel.WP7.GameFramework.UI.Control;
using MelraRel.WP7.GameFramework.XNA;
using Microsoft.Xna.Framework.Audio;

namespace MelraRel.WP7.GameFramework.UI
{
    public class MessageBoxScreen : GameScreen
    {
        private Button button_ok;
        private Button button_no;
        private ProfileScreen gamescreen;

        private Texture2D Message_Bg_ChangeName;
        private Texture2D Message_Button_Ok;
        private Texture2D Message_Button_Ok_On;
        private Texture2D Message_Button_No;
        private Texture2D Message_Button_No_On;
        private AEGame game;
        private EmbeddedContentManager embeddedContent;

        /// <summary>
        /// BackGroundLayer gets a lower ZIndex than ButtonLayer.
        /// </summary>
        Layer BackGroundLayer = new Layer { ZIndex = 1 };
        Layer ButtonLayer = new Layer { ZIndex = 2 };

        public MessageBoxScreen(ProfileScreen gamescreen)
        {
            this.gamescreen = gamescreen;
        }

        #region Loading and Unloading

        protected override void LoadContent()
        {
            BackKeyPressed += new EventHandler<System.ComponentModel.CancelEventArgs>(MessageBoxScreen_BackKeyPressed);
            // With an "as" cast, a Context that is not an AEGame gives null here and the next line
            // throws NullReferenceException.
            game = Context as AEGame;
            embeddedContent = game.EmbeddedContent;
            //背景
            Message_Bg_ChangeName = embeddedContent.LoadTexture2D("bg_changename", true);

            //按钮
            Message_Button_Ok = embeddedContent.LoadTexture2D("btn_ok_profile", true);
            // Passing true makes EmbeddedContentManager decode these raw bytes itself and cache
            // them by name, so opening the box again reuses the same textures.
            Message_Button_Ok_On = embeddedContent.LoadTexture2D("btn_ok_on_profile", true);
            Message_Button_No = embeddedContent.LoadTexture2D("btn_no", true);
            Message_Button_No_On = embeddedContent.LoadTexture2D("btn_no_on", true);
            //音效
            AudioManager.Current.AddSoundEffect("XNA_button_click",
                embeddedContent.Load<SoundEffect>("button_click"));
            Background background = new Background();
            background.Name = "background";
            background.Image = Message_Bg_ChangeName;
            background.ZIndex = 100;
            BackGroundLayer.AddChild(background);

            button_ok = new Button();
            button_ok.Name = "button_ok";
            button_ok.Background = Message_Button_Ok;
            //原生横屏和竖屏不太一样，考虑横屏情况
            if (width > height)
            {
                // In landscape both buttons sit at y 294, No at x 226 and OK at x 503. In portrait
                // they sit at y 404, No at x 53 and OK at x 360.
                button_ok.Position = new Vector2(503, 294);
            }
            else
            {
                button_ok.Position = new Vector2(360, 404);
            }
            // Pressed only gives feedback; the choice itself is made on Released.
            button_ok.Pressed += new EventHandler<TouchEventArgs>(button_ok_Pressed);
            button_ok.Released += new EventHandler<TouchEventArgs>(button_ok_Released);

            ButtonLayer.AddChild(button_ok);

            button_no = new Button();
            button_no.Name = "button_no";
            button_no.Background = Message_Button_No;
            //原生横屏和竖屏不太一样，考虑横屏情况
            if (width > height)
            {
                button_no.Position = new Vector2(226, 294);
            }
            else
            {
                button_no.Position = new Vector2(53, 404);
            }
            button_no.Pressed += new EventHandler<TouchEventArgs>(button_no_Pressed);
            button_no.Released += new EventHandler<TouchEventArgs>(button_no_Released);

            ButtonLayer.AddChild(button_no);

            
            AddLayer(BackGroundLayer);
            AddLayer(ButtonLayer);

            base.LoadContent();
        }

        void button_ok_Pressed(object sender, EventArgs e)
        {
            // The key matches the sound registered in LoadContent, so this relies on LoadContent
            // having run first.
            AudioManager.Current.PlaySoundEffect("XNA_button_click");
            button_ok.Background = Message_Button_Ok_On;
        }

        void button_ok_Released(object sender, EventArgs e)
        {
            // ExitScreen comes first, yet the rest of the handler still runs: the image is reset,
            // true is stored and the profile screen is told to submit.
            ExitScreen();
            button_ok.Background = Message_Button_Ok;
            StateManager.Current.SetState<bool>("UseNewName", true);
            gamescreen.SubmitInformation(true);
        }
        void button_no_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("XNA_button_click");
            button_no.Background = Message_Button_No_On;
        }

        void button_no_Released(object sender, EventArgs e)
        {
            // No stores false, then exits and submits just as OK does.
            StateManager.Current.SetState<bool>("UseNewName", false);
            ExitScreen();
            gamescreen.SubmitInformation(true);
        }
        void MessageBoxScreen_BackKeyPressed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancel marks the Back press as handled for the code that raised it. The box closes
            // with UseNewName left unchanged and no call to SubmitInformation.
            e.Cancel = true;
            ExitScreen();
        }

        #endregion

        /// <summary>
        /// Passes straight to the base screen, which handles the layers and buttons.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Update(elapsedTime, totalTime);
        }

    }
}
