/*
 * Single-frame sprite using the "icon_life" texture. It moves with the shared "Speed" and
 * "Direction" states and stops updating once "GameState" is Gameover.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.WP7.GameFramework;

namespace DoodleDash.Sprites
{
    public class Life : MelraRel.WP7.GameFramework.Sprite.MultipleAutomaticSprite
    {
        public Life(BackgroundContentManager backgroundContent)
            : base(true)
        {
            this.Name = "Life";
            this.Texture = backgroundContent.Get<Texture2D>("Shared", "icon_life");
            this.FrameSize = new Point(this.Texture.Width, this.Texture.Height);
            this.CurrentFrame = new Point(0, 0);
            this.SheetSize = new Point(1, 1);
            this.origin = new Vector2(width * 0.5f, height * 0.5f);

            this.zIndex = 6;

            // Each collision offset is twice the matching size, so a 40 x 30 icon gets 80 left and
            // right and 60 top and bottom. The base sprite decides how these offsets shape the hit
            // area.
            this.CollisionOffsetLeft = this.CollisionOffsetRight = width * 2;
            this.CollisionOffsetTop = this.CollisionOffsetBottom = height * 2;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            GameState gs = StateManager.Current.GetState<GameState>("GameState");

            // Speed and direction are read again every frame, so changes to the shared state apply
            // at once. From Gameover on, base.Update is skipped and the icon stays where it is.
            if (gs != GameState.Gameover)
            {
                this.Speed = StateManager.Current.GetState<Vector2>("Speed").X;
                this.Direction = StateManager.Current.GetState<Vector2>("Direction");

                base.Update(elapsedTime, totalTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }
    }
}
