/*
 * Counts Draw calls and, once Update has summed a full second of game time, publishes that count
 * as FrameRate and starts counting again. The number shown is therefore the previous second's
 * count. For example, 58 draws during one second make the next second show "fps: 58".
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// Draws the frames drawn in the last second in the top-left corner.
    /// </summary>
    public class FrameRateCounter : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;
        private int frameRate;
        private int frameCounter;
        private TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(AEGame game) : base(game)
        {
            // Components with a lower DrawOrder draw first, so int.MaxValue draws the text after
            // them and keeps it on top.
            DrawOrder = int.MaxValue;
        }

        public int FrameRate { get { return frameRate; } }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;
            if (elapsedTime >= TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of zeroing carries the surplus over: 1.02 s
                // leaves 0.02 s toward the next second, so the count windows do not drift.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            frameCounter++;
            spriteBatch.Begin();
            spriteBatch.DrawString((Game as AEGame).DefaultFont, string.Format("fps: {0}", frameRate), new Vector2(10, 10), Color.White);
            spriteBatch.End();
        }
    }
}
