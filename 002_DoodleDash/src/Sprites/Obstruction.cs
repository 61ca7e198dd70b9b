/*
 * Single-frame sprite drawn from the "Shared" texture named by the name passed in. It is updated
 * exactly like Life, but it keeps the default origin and has no collision offsets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.WP7.GameFramework;

namespace DoodleDash.Sprites
{
    public class Obstruction : MelraRel.WP7.GameFramework.Sprite.MultipleAutomaticSprite
    {
        public Obstruction(BackgroundContentManager backgroundContent, string name)
            : base(true)
        {
            this.Name = name;
            this.Texture = backgroundContent.Get<Texture2D>("Shared", name);
            this.FrameSize = new Point(this.Texture.Width, this.Texture.Height);
            this.CurrentFrame = new Point(0, 0);
            this.SheetSize = new Point(1, 1);

            // This puts it at zIndex 6, the same as Life.
            this.zIndex = 6;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            GameState gs = StateManager.Current.GetState<GameState>("GameState");

            // Once the state is Gameover, base.Update no longer runs and the sprite is frozen.
            // Until then, it takes the X of the shared "Speed" and the shared "Direction" every
            // frame.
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
