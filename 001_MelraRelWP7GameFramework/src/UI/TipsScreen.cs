using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.WP7.GameFramework.UI.Control;
using MelraRel.WP7.GameFramework.XNA;

namespace MelraRel.WP7.GameFramework.UI
{
    /// <summary>
    /// The profile screen's tip popup. The tip key names its embedded picture. The loading tip
    /// stays while the "Loading" state is true; the chooser opens the photo library or the
    /// camera through the profile screen; any other tip closes on OK or Back.
    /// </summary>
    public class TipsScreen : GameScreen
    {
        private readonly ProfileScreen owner;
        private readonly string tipKey;
        private readonly bool chooser;

        private Layer backGroundLayer = new Layer { ZIndex = 1 };
        private Layer buttonLayer = new Layer { ZIndex = 2 };

        public TipsScreen(ProfileScreen owner, string tipKey, bool chooser)
        {
            this.owner = owner;
            this.tipKey = tipKey;
            this.chooser = chooser;
        }

        protected override void LoadContent()
        {
            EmbeddedContentManager embeddedContent = (Context as AEGame).EmbeddedContent;
            BackKeyPressed += new EventHandler<CancelEventArgs>(TipsScreen_BackKeyPressed);

            Texture2D tip = embeddedContent.LoadTexture2D(tipKey, true);
            Vector2 tipPosition = new Vector2((width - tip.Width) / 2, (height - tip.Height) / 2);
            backGroundLayer.AddChild(new Label { Background = tip, Position = tipPosition });

            if (chooser)
            {
                AddButton(embeddedContent.LoadTexture2D("btn_choose_photo", true), tipPosition + new Vector2(20, tip.Height - 80), "photoTask");
                AddButton(embeddedContent.LoadTexture2D("btn_choose_camera", true), tipPosition + new Vector2(tip.Width / 2 + 10, tip.Height - 80), "camraTask");
            }
            else if (tipKey != "Icon_Loading")
            {
                Texture2D ok = embeddedContent.LoadTexture2D("btn_ok_profile", true);
                AddButton(ok, tipPosition + new Vector2((tip.Width - ok.Width) / 2, tip.Height + 10), null);
            }

            AddLayer(backGroundLayer);
            AddLayer(buttonLayer);
            base.LoadContent();
        }

        /// <summary>
        /// A button that closes the tip; with a task, the profile screen then starts it.
        /// </summary>
        private void AddButton(Texture2D texture, Vector2 position, string task)
        {
            Button button = new Button { Background = texture, Position = position };
            button.Released += delegate
            {
                ExitScreen();
                if (task != null)
                {
                    StateManager.Current.SetState<string>("Task", task);
                    owner.TaskStart();
                }
            };
            buttonLayer.AddChild(button);
        }

        private void TipsScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ExitScreen();
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (tipKey == "Icon_Loading" && !StateManager.Current.GetState<bool>("Loading"))
            {
                ExitScreen();
                return;
            }
            base.Update(elapsedTime, totalTime);
        }
    }
}
