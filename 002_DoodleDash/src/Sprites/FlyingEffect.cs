/*
 * Moves copies of one texture in straight lines from given start points toward endPosition, each
 * over about 20 updates. Play adds start points along with a step for each update. Update
 * subtracts that step and drops a copy once it passes above endPosition.Y, setting the "Arrived"
 * state when it does. It then rebuilds VisiblePositions from the copies that remain, and stops
 * moving anything once the game state is Gameover.
 */
using System;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoodleDash.Sprites
{
    public class FlyingEffect : MultipleAutomaticSprite
    {
        public Vector2 endPosition;
        /// <summary>
        /// Kept parallel to Positions: index i holds the step for Positions[i], so both lists are
        /// added to and removed from together.
        /// </summary>
        System.Collections.Generic.List<Vector2> flySpeedList;

        public FlyingEffect(BackgroundContentManager backgroundContent, string name, Vector2 endPosition, string textureKey)
            : base()
        {
            flySpeedList = new System.Collections.Generic.List<Vector2>();

            Name = name;
            this.endPosition = endPosition;

            Texture = backgroundContent.Get<Texture2D>("Shared", textureKey);

            FrameSize = new Point(Texture.Width, Texture.Height);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(1, 1);

            Origin = Bounds.Center.ToVector2();

            zIndex = 7;
        }

        /// <summary>
        /// Uses the sprite name as the texture key as well.
        /// </summary>
        public FlyingEffect(BackgroundContentManager backgroundContent, string name, Vector2 endPosition)
            : this(backgroundContent, name, endPosition, name)
        {

        }


        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (StateManager.Current.GetState<GameState>("GameState") != GameState.Gameover)
            {
                VisiblePositions.Clear();

                // Walks backward so that RemoveAt leaves the indices still to be visited intact.
                for (int i = Positions.Count - 1; i >= 0; i--)
                {
                    Positions[i] -= flySpeedList[i];
                    // For example, a start Y of 400 and an end Y of 100 give a Y step of 15. After
                    // 20 updates Y is 100, which is not below the end, so removal comes on the
                    // 21st update at 85.
                    if (Positions[i].Y < endPosition.Y)
                    {
                        Positions.RemoveAt(i);
                        flySpeedList.RemoveAt(i);
                        StateManager.Current.SetState<bool>("Arrived", true);

                    }
                    else
                    {
                        VisiblePositions.Add(Positions[i]);
                    }
                }
            }
        }

        public void Play(Vector2[] positions)
        {
            foreach (var item in positions)
            {
                Positions.Add(item);
                // The step is one twentieth of the offset from the end point, applied on each
                // update.
                flySpeedList.Add((item - endPosition) / 20f);
            }
        }
    }
}
