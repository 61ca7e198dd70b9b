/*
 * Scrolling backdrop sprite built from the "Shared" texture named by the name passed in. A zero
 * speed gives one fixed copy. Any other speed lays three copies side by side, 800 apart, so the
 * image can tile as it scrolls, and Update adds copies back whenever the list falls below three.
 * Each frame, the direction is read from the shared "Direction" state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using MelraRel.WP7.GameFramework;

namespace DoodleDash.Sprites
{
    public class Background : MelraRel.WP7.GameFramework.Sprite.MultipleAutomaticSprite
    {
        public Vector2 OffsetPosition
        {
            get
            {
                return new Vector2(800, 0);
            }
        }

        bool moved = false;

        public Background(BackgroundContentManager backgroundContent, string name, Vector2 speed, int zIndex)
        {
            this.Name = name;
            this.Texture = backgroundContent.Get<Texture2D>("Shared", name);
            this.FrameSize = new Point(this.Texture.Width, this.Texture.Height);
            this.CurrentFrame = new Point(0, 0);
            this.SheetSize = new Point(1, 1);

            switch (name)
            {
                case "ground":
                    // The "ground" image is pinned to the bottom of a 480-high area, so a texture
                    // 100 high gets y = 380.
                    this.Position = new Vector2(0, (480 - this.height));
                    break;
                default:
                    this.Position = Vector2.Zero;
                    break;
            }

            this.Positions.Add(this.Position);

            if (speed != Vector2.Zero)
            {
                moved = true;

                this.Positions.Add(this.Position + OffsetPosition);
                this.Positions.Add(this.Position + 2 * OffsetPosition);
            }

            this.Speed = speed.X;

            this.zIndex = zIndex;

            this.AutomaticallyRemoveInvisiblePosition = true;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (moved)
            {
                int count = this.Positions.Count;

                if (count < 3)
                {
                    // This appends one copy 800 to the right of the last one. For example,
                    // positions at x -400 and 400 gain a third at 1200.
                    this.Positions.Add(this.Positions[count - 1] + OffsetPosition);
                }
            }

            this.Direction = StateManager.Current.GetState<Vector2>("Direction");
            
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch,elapsedTime, totalTime);
        }
    }
}
