/*
 * Shows two help pages side by side and slides between them on horizontal swipes. LoadContent
 * loads the three help textures and places page 2 directly to the right of page 1. UnloadContent
 * releases the same keys. HandleInput only sets the leftFan or rightFan flag. Update then moves
 * both pages by one fifth of a page width per timer tick, and clears the flag when page 1 reaches
 * -Width or 0. The back key returns to the menu.
 */
using System;
using Microsoft.Phone.Tasks;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.ComponentModel;
using MelraRel.RoundyDash.Screens;
namespace DoodleDash.Screens
{
    public class HelpScreen : GameScreen
    {
        private Layer BackGroundLayer;
        private Layer HelpLayer;

        private Background background;

        private Label helpBack1;
        private Label helpBack2;

        private BackgroundContentManager bgContentManager;

        /// <summary>
        /// Set by HandleInput and cleared by Update when a slide reaches its end. leftFan moves the
        /// pages left to show page 2, and rightFan moves them back.
        /// </summary>
        private bool leftFan;
        private bool rightFan;
        /// <summary>
        /// Gates the slide steps: the pages move only on frames where Run returns true, not on
        /// every frame.
        /// </summary>
        private TimeContrl timeControl;

        public override void Initialize()
        {
            // Both drag types must be enabled for input.Gestures to contain them, and HandleInput
            // treats the two alike.
            EnabledGestures = GestureType.HorizontalDrag | GestureType.FreeDrag;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            bgContentManager = (Context as DoodleDashGame).BackgroundContent;

            BackKeyPressed += new EventHandler<CancelEventArgs>(HelpScreen_BackKeyPressed);

            // These are loaded synchronously here and released by the same keys in UnloadContent.
            LoadSync<Texture2D>("Shared", "Bg_Help", @"Textures\bg_help.jpg");
            LoadSync<Texture2D>("Shared", "Bg_Help1", @"Textures\help1.png");
            LoadSync<Texture2D>("Shared", "Bg_Help2", @"Textures\help2.png");

            BackGroundLayer = new Layer { ZIndex = 0 };
            HelpLayer = new Layer { ZIndex = 1 };

            AddLayer(BackGroundLayer);
            AddLayer(HelpLayer);

            timeControl = new TimeContrl(0.03f);

            background = new Background();
            background.Image = Get<Texture2D>("Shared", "Bg_Help");
            BackGroundLayer.AddChild(background);

            helpBack1 = new Label();
            helpBack1.Background = Get<Texture2D>("Shared", "Bg_Help1");
            helpBack1.Position = new Vector2(0, 0);
            HelpLayer.AddChild(helpBack1);

            helpBack2 = new Label();
            helpBack2.Background = Get<Texture2D>("Shared", "Bg_Help2");
            // Page 2 starts one page width to the right, for example at X 800 when page 1 is 800
            // wide, and it moves in step with page 1.
            helpBack2.Position = helpBack1.Position + new Vector2(helpBack1.Width, 0);
            HelpLayer.AddChild(helpBack2);

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            for (int i = 0; i < input.Gestures.Count; i++)
            {
                GestureSample gestureSample = input.Gestures[i];

                switch (gestureSample.GestureType)
                {
                    case GestureType.HorizontalDrag:
                    case GestureType.FreeDrag:
                        // A left swipe only starts a slide while page 1 is fully shown. A right
                        // swipe only starts once page 1 has moved fully left, so the two slides
                        // never run at once.
                        if (gestureSample.Delta.X < 0)
                        {
                            if (helpBack1.Position.X == 0)
                            {
                                leftFan = true;
                            }
                        }
                        else if (gestureSample.Delta.X > 0)
                        {
                            if (helpBack1.Position.X == -helpBack1.Width)
                            {
                                rightFan = true;
                            }
                        }

                        break;
                }
            }
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Each step moves both pages by Width / 5. With a width of 800 that is 160 per step,
            // so five steps take page 1 from 0 to -800, where the exact comparison below ends the
            // slide.
            if (leftFan && timeControl.Run(elapsedTime))
            {
                helpBack1.Position -= new Vector2(helpBack1.Width / 5, 0);
                helpBack2.Position -= new Vector2(helpBack2.Width / 5, 0);

                if (helpBack1.Position.X == -helpBack1.Width)
                {
                    leftFan = false;
                }
            }

            if (rightFan && timeControl.Run(elapsedTime))
            {
                // This is the reverse slide: five steps of Width / 5 bring page 1 from -Width back
                // to 0.
                helpBack1.Position += new Vector2(helpBack1.Width / 5, 0);
                helpBack2.Position += new Vector2(helpBack2.Width / 5, 0);

                if (helpBack1.Position.X == 0)
                {
                    rightFan = false;
                }
            }

            base.Update(elapsedTime, totalTime);
        }

        void HelpScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            // Leaves help for a new MenuScreen; Cancel on e is left unset.
            Navigate(new MenuScreen());
        }

        public override void UnloadContent()
        {
            UnLoad("Shared", "Bg_Help");
            UnLoad("Shared", "Bg_Help1");
            UnLoad("Shared", "Bg_Help2");

            base.UnloadContent();
        }
    }
}
