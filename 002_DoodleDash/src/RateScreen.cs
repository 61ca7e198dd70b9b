/*
 * Shows a prompt asking the user to rate the app, with a yes button and a skip button over a
 * background image. LoadContent loads five textures synchronously into the "Shared" group, puts a
 * background layer under a button layer, and wires the touch and back-key handlers. UnloadContent
 * releases the same five keys. Pressing a button plays a click and swaps in its highlighted
 * texture. Releasing yes opens the Marketplace review page through MarketplaceReviewTask;
 * releasing skip or pressing back only closes the screen.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Phone.Tasks;

namespace DoodleDash
{
    public class RateScreen : GameScreen
    {
        Button buttonOk;
        Button buttonCancel;

        protected override void LoadContent()
        {
            // The ZIndex values order the layers, so the background at 1 is drawn under the
            // buttons at 2.
            Layer backgroundLayer = new Layer() { ZIndex = 1 };
            Layer buttonLayer = new Layer() { ZIndex = 2 };

            // These textures are loaded synchronously so the Get calls below find each one at
            // once. The _On textures are loaded now, although they only appear once a button is
            // pressed.
            LoadSync<Texture2D>("Shared", "Rate_Background", "Textures\\RateScreen\\bg_rating.png");
            LoadSync<Texture2D>("Shared", "Button_Yes", "Textures\\RateScreen\\btn_y.png");
            LoadSync<Texture2D>("Shared", "Button_Yes_On", "Textures\\RateScreen\\btn_y_on.png");
            LoadSync<Texture2D>("Shared", "Button_Skip", "Textures\\RateScreen\\btn_x.png");
            LoadSync<Texture2D>("Shared", "Button_Skip_On", "Textures\\RateScreen\\btn_x_on.png");

            Background bg = new Background();
            bg.Image = Get<Texture2D>("Shared", "Rate_Background");
            backgroundLayer.AddChild(bg);

            buttonOk = new Button();
            buttonOk.Background = Get<Texture2D>("Shared", "Button_Yes");
            // Both buttons share y 339. The yes button is on the right at x 521 and the skip
            // button is on the left at x 174.
            buttonOk.Position = new Vector2(521, 339);
            buttonOk.Pressed += new EventHandler<TouchEventArgs>(buttonOk_Pressed);
            buttonOk.Released += new EventHandler<TouchEventArgs>(buttonOk_Released);
            buttonLayer.AddChild(buttonOk);

            buttonCancel = new Button();
            buttonCancel.Background = Get<Texture2D>("Shared", "Button_Skip");
            buttonCancel.Position = new Vector2(174, 339);
            buttonCancel.Pressed += new EventHandler<TouchEventArgs>(buttonCancel_Pressed);
            buttonCancel.Released += new EventHandler<TouchEventArgs>(buttonCancel_Released);
            buttonLayer.AddChild(buttonCancel);

            AddLayer(backgroundLayer);
            AddLayer(buttonLayer);

            this.BackKeyPressed += new EventHandler<CancelEventArgs>(RateScreen_BackKeyPressed);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Every key loaded in LoadContent is unloaded here, including the two pressed-state
            // textures.
            UnLoad("Shared", "Rate_Background");
            UnLoad("Shared", "Button_Yes");
            UnLoad("Shared", "Button_Yes_On");
            UnLoad("Shared", "Button_Skip_On");
            UnLoad("Shared", "Button_Skip");
            base.UnloadContent();
        }

        void RateScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // Cancelled, as in the other popups, so the back key only closes the prompt.
            e.Cancel = true;
            this.ExitScreen();
        }

        void buttonOk_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            buttonOk.Background = Get<Texture2D>("Shared", "Button_Yes_On");
        }

        void buttonOk_Released(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one plays no click. It opens the Marketplace review
            // page for this app and then closes the prompt.
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();

            this.ExitScreen();
        }

        void buttonCancel_Pressed(object sender, EventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            buttonCancel.Background = Get<Texture2D>("Shared", "Button_Skip_On");
        }

        void buttonCancel_Released(object sender, EventArgs e)
        {
            this.ExitScreen();
        }
    }
}
