/*
 * A sprite made of repeated copies of one texture, looked up in the Shared group by the sprite's
 * name and drawn at zIndex 6, below FlyingEffect's 7. Each Update copies the X of the shared
 * "Speed" state and the "Direction" state from StateManager before the base moves it. Movement
 * stops once the game state is Gameover.
 */
using System;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoodleDash.Sprites
{
    public class Terrain
        : MultipleAutomaticSprite
    {
        public int changeTerrain = 0;
        public int ChangeTerrain
        {
            get { return changeTerrain; }
            set { changeTerrain = value; }
        }

        private BackgroundContentManager bgManager;

        public Terrain(BackgroundContentManager backgroundContent, string name)
            : base(true)
        {
            Name = name;
            bgManager = backgroundContent;
            Texture = bgManager.Get<Texture2D>("Shared", name);
            FrameSize = new Point(Texture.Width, Texture.Height);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);
            zIndex = 6;

            CollisionOffsetLeft = CollisionOffsetRight = 10;
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (StateManager.Current.GetState<GameState>("GameState") != GameState.Gameover)
            {
                // These are read on every frame, so a change to the shared speed takes effect on
                // the next update.
                Speed = StateManager.Current.GetState<Vector2>("Speed").X;
                Direction = StateManager.Current.GetState<Vector2>("Direction");
                base.Update(elapsedTime, totalTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }
    }
}
