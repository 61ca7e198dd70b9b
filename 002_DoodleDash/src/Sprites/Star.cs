/*
 * Blinking star sprite that scrolls with the play field. Each update copies the shared speed and
 * direction from StateManager and flips Visible every 0.1 s.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.WP7.GameFramework.Sprite;
using MelraRel.WP7.GameFramework;
using DoodleDash.Screens;

namespace DoodleDash.Sprites
{
    public class Star : MultipleAutomaticSprite
    {
        /// <summary>
        /// Created in Initialize, not the constructor, so Initialize must run before Update.
        /// </summary>
        TimeContrl timeControl;
        public Star(BackgroundContentManager backgroundContent)
            : base(true)
        {
            // A single frame covering the whole "Xin" texture.
            Texture = backgroundContent.Get<Texture2D>(new string[2] { "Shared", "Xin" });
            FrameSize = new Point(Texture.Width, Texture.Height);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);
            zIndex = 6;
        }
        public override void Initialize()
        {
            timeControl = new TimeContrl(0.1f);
            base.Initialize();
        }
       
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // After game over the star freezes: no speed update, no blinking and no base.Update.
            if (StateManager.Current.GetState<GameState>(StateKeys.GameState) != GameState.Gameover)
            {
                Speed = StateManager.Current.GetState<Vector2>(StateKeys.Speed).X;
                Direction = StateManager.Current.GetState<Vector2>(StateKeys.Direction);
                // TimeContrl fires every 0.1 s, so the star shows for one period and hides for the
                // next. With 0.033 s steps each period is about 0.132 s.
                if (timeControl.Run(elapsedTime))
                {
                    if (Visible)
                    {
                        Visible = false;
                    }
                    else
                    {
                        Visible = true;
                    }
                }
                base.Update(elapsedTime, totalTime);
            }
        }
    
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }
    }
}
