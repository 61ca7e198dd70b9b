using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.WP7.GameFramework.Sprite
{
    /// <summary>
    /// Represent sprites that need to be respawn infinitly based on multiple positions
    /// </summary>
    public class MultipleAutomaticSprite : Sprite
    {

        // Data hodler for automatic spawning positions
        List<Vector2> positions = new List<Vector2>();
        List<Vector2> visiblePositions = new List<Vector2>();
        bool automaticallyRemoveInvisiblePosition = true;

        /// <summary>
        /// Set or get position list for this multiple automatic sprite.
        /// </summary>
        public List<Vector2> Positions
        {
            // While automatic removal is on, Update replaces this list with a new one. A reference
            // kept from an earlier frame stops seeing movement.
            get { return positions; }
            // The assigned list is used and later replaced by Update, not copied into the current
            // one.
            set { positions = value; }
        }

        /// <summary>
        /// Get visible position list for this mupltiple automatic sprite.
        /// </summary>
        public List<Vector2> VisiblePositions
        {
            // This is the live list, cleared and refilled by every Update. It is empty until the
            // first Update runs.
            get { return visiblePositions; }
        }


        /// <summary>
        /// Get current visibility state that indicate if the invisible position will be removed manually.
        /// </summary>
        public bool AutomaticallyRemoveInvisiblePosition
        {
            get { return automaticallyRemoveInvisiblePosition; }
            // Removal defaults to on, and only subclasses can turn it off.
            protected set { automaticallyRemoveInvisiblePosition = value; }
        }

        /// <summary>
        /// Construct a multiple automatic sprite in current instance.
        /// </summary>
        public MultipleAutomaticSprite()
            : this(false)
        {
        }

        /// <summary>
        /// Represent a multiple automatic sprite with precise collision detection based on single positions.
        /// </summary>
        public MultipleAutomaticSprite(bool preciseCollision)
            : base(preciseCollision)
        {
        }


        /// <summary>
        /// Update the multiple position automatic sprite.
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <param name="totalTime"></param>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Update visible list
            visiblePositions.Clear();

            // Get current visible area
            Rectangle displayBounds = (this.Parent as GameFramework.UI.Layer).Bounds;

            // The bounds are read before this check, so even a disabled sprite needs a Parent that
            // is a Layer. Any other parent makes the as cast yield null and Bounds throw.
            if (Enabled)
            {
                // Update basic attribute like position

                // Remove invisible position
                if (automaticallyRemoveInvisiblePosition)
                {

                    // Create holder for position survived from boundery test
                    List<Vector2> removeList = new List<Vector2>();

                    // Detect partial bounds for each position
                    for (int i = 0; i < positions.Count; i++)
                    {

                        // Update position first
                        positions[i] += this.Speed * this.Direction * (float)elapsedTime.TotalSeconds;

                        // Visibile sprite
                        if (displayBounds.Intersects((positions[i] - origin).ToRectangle(Width, Height)))
                        {
                            // Vector2 is a struct, so this list holds copies. Its indexes do not
                            // line up with those of positions, which matters for the visible flag
                            // of GetBounds and GetCollision.
                            visiblePositions.Add(this.positions[i]);
                        }

                        // Directional Invisable sprite
                        else if ((this.Direction.X > 0 && this.positions[i].X > displayBounds.X + displayBounds.Width + origin.X) ||
                                (this.Direction.X < 0 && this.positions[i].X < displayBounds.X - origin.X) ||
                                (this.Direction.Y > 0 && this.positions[i].Y > displayBounds.Y + displayBounds.Height + origin.Y) ||
                                (this.Direction.Y < 0 && this.positions[i].Y < displayBounds.Y - origin.Y))
                        {
                            // A copy that has passed the far edge on a side it is moving toward is
                            // dropped here by skipping the survivor list. Example: with bounds X
                            // 0, width 480, origin.X 16 and Direction.X > 0, a copy is dropped
                            // once X exceeds 496. An axis whose Direction component is zero never
                            // drops anything, and copies off screen on the trailing side are kept.
                            continue;
                        }

                        // Remain one (with possible behind sprite such as explosion)
                        removeList.Add(this.positions[i]);
                    }

                    // Replace the current list and dispose the old one
                    this.positions = removeList;
                }

                else
                {
                    // Keep all position information and detect partial bounds for each position
                    for (int i = 0; i < positions.Count; i++)
                    {
                        // Update position first
                        positions[i] += this.Speed * this.Direction * (float)elapsedTime.TotalSeconds;

                        // Visibile sprite
                        if (displayBounds.Intersects((positions[i] - origin).ToRectangle(Width, Height)))
                        {
                            // With removal off, positions are never dropped, so the list only
                            // grows unless callers trim it.
                            visiblePositions.Add(this.positions[i]);
                        }

                    }
                }


                // Update data like animation
                base.Update(elapsedTime, totalTime);
            }

            else
            {
                // Partial intersection sprite
                for (int i = 0; i < positions.Count; i++)
                {
                    // A disabled sprite does not move or drop copies, but its visible list is
                    // still refreshed, so it keeps drawing and colliding.
                    if (displayBounds.Intersects((positions[i] - origin).ToRectangle(Width, Height)))
                    {
                        visiblePositions.Add(this.positions[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Draw the multiple position sprite.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="elapsedTime"></param>
        /// <param name="totalTime"></param>
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Only draw visible sprite
            if (Visible)
            {
                // Drawing uses the visible list from the last Update. The source rectangle is
                // FrameSize times CurrentFrame: 32x32 frames at frame (2,1) give (64,32,32,32).
                // Layer depth is zIndex * 0.0001 clamped to 0..1, so zIndex 500 gives 0.05 and
                // anything from 10000 up gives 1.
                foreach (Vector2 vector in visiblePositions)
                {
                    // Draw each sprite using single sprite method
                    spriteBatch.Draw(Texture, vector, new Rectangle(this.FrameSize.X * this.CurrentFrame.X, this.FrameSize.Y * this.CurrentFrame.Y, this.FrameSize.X, this.FrameSize.Y), Color.White * MathHelper.Clamp(Opacity, 0, 1), rotation, origin, scale, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                }
            }
        }

        /// <summary>
        /// Get the collision bound of the specific position for this sprite.
        /// </summary>
        /// <param name="positionIndex">The index of the position you want to know</param>
        /// <param name="visible">Visible position or invisible position</param>
        /// <returns>The collision bound</returns>
        public Rectangle GetCollision(int positionIndex, bool visible)
        {
            // Visible
            if (visible)
            {

                // Invalid index
                if (positionIndex < 0 || positionIndex >= visiblePositions.Count)
                    return Rectangle.Empty;

                // Return Collision bound
                return (this.visiblePositions[positionIndex] - origin + new Vector2(CollisionOffsetLeft, CollisionOffsetTop)).ToRectangle(this.Width - CollisionOffsetLeft - CollisionOffsetRight, this.Height - CollisionOffsetTop - CollisionOffsetBottom);
            }

            // Invisible

            // Invalid index
            if (positionIndex < 0 || positionIndex >= positions.Count)
                return Rectangle.Empty;

            // Return Collision bound
            return (this.positions[positionIndex] - origin + new Vector2(CollisionOffsetLeft, CollisionOffsetTop)).ToRectangle(this.width - CollisionOffsetLeft - CollisionOffsetRight, this.height - CollisionOffsetTop - CollisionOffsetBottom);
        }

        /// <summary>
        /// Get the bound of the specific position for this sprite.
        /// </summary>
        /// <param name="positionIndex">The index of the position you want to know</param>
        /// <param name="visible">Visible position or invisible position</param>
        /// <returns>The bound</returns>
        public Rectangle GetBounds(int positionIndex, bool visible)
        {
            // Visible
            if (visible)
            {

                // Invalid index
                if (positionIndex < 0 || positionIndex >= this.visiblePositions.Count)
                    return Rectangle.Empty;

                // Return Collision bound
                return (this.visiblePositions[positionIndex] - this.origin).ToRectangle(this.Width, this.Height);
            }

            // Invisible

            // Invalid index
            if (positionIndex < 0 || positionIndex >= this.positions.Count)
                return Rectangle.Empty;

            // Return Collision bound
            return (this.positions[positionIndex] - this.origin).ToRectangle(this.Width, this.Height);
        }

        /// <summary>
        /// Get the bound of the specific position for this sprite.
        /// </summary>
        /// <param name="positionIndex">The index of the position you want to know</param>
        /// <returns>The bound</returns>
        public Rectangle GetBounds(int positionIndex)
        {
            // Without the flag, the index refers to all positions, not just the visible ones.
            return GetBounds(positionIndex, false);
        }

        /// <summary>
        /// Detect the collision between multiple automatic sprites.
        /// </summary>
        /// <param name="target">The target sprite</param>
        /// <param name="selfCollisionPositions">The positions of self sprite that collided</param>
        /// <param name="targetCollisionPositions">The positions of target sprites that collided</param>
        /// <returns>Indicate collsion or not</returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Vector2[] selfCollisionPositions, out Vector2[] targetCollisionPositions, bool precise)
        {
            // Ready for collision
            bool collided = false;
            // Out parameters must be assigned before any return.
            selfCollisionPositions = new Vector2[] { };
            targetCollisionPositions = new Vector2[] { };

            List<Vector2> selfCollided = new List<Vector2>();
            List<Vector2> targetCollided = new List<Vector2>();


            // Detect collision
            for (int i = 0; i < this.visiblePositions.Count; i++)
            {
                for (int j = 0; j < target.VisiblePositions.Count; j++)
                {

                    // Per pixel
                    if (precise)
                    {
                        Rectangle bounds2 = target.GetBounds(j, true);
                        Rectangle bounds1 = this.GetBounds(i, true);

                        // The loops scan only the overlap of the two bounds. Example: (0,0,32,32)
                        // and (20,10,32,32) give y 10..32 and x 20..32, which is 264 pixels. With
                        // no overlap, line1 >= line2 and nothing is scanned.
                        int line1 = Math.Max(bounds1.Top, bounds2.Top);
                        int line2 = Math.Min(bounds1.Bottom, bounds2.Bottom);

                        int row1 = Math.Max(bounds1.Left, bounds2.Left);
                        int row2 = Math.Min(bounds1.Right, bounds2.Right);

                        // Checking
                        bool breakflag = false;

                        for (int y = line1; y < line2; y++)
                        {
                            // This carries the inner break out of the row loop.
                            if (breakflag)
                                break;

                            // Both texture lookups treat the texture as a grid of frames sized by
                            // the bounds. Example: texture width 128, bounds 32x32, CurrentFrame
                            // (1,2), local pixel (5,3) gives 128*2*32 + 128*3 + 32*1 + 5 = 8613.
                            for (int x = row1; x < row2; x++)
                            {
                                // Check overlap
                                try
                                {
                                    // Calculate alpha
                                    Color colour1 = this.TextureData[this.Texture.Width * this.CurrentFrame.Y * bounds1.Height + this.Texture.Width * (y - bounds1.Top) + bounds1.Width * this.CurrentFrame.X + x - bounds1.Left];
                                    Color colour2 = target.TextureData[target.Texture.Width * target.CurrentFrame.Y * bounds2.Height + target.Texture.Width * (y - bounds2.Top) + bounds2.Width * target.CurrentFrame.X + x - bounds2.Left];

                                    // Pixel visible so test point is in rectangle
                                    if (colour1.A > 25 && colour2.A > 25)
                                    {
                                        // A hit needs a pixel where both alphas exceed 25 of 255.
                                        // The first such pixel ends the scan of this pair.
                                        breakflag = true;
                                        break;
                                    }
                                }

                                catch
                                {
                                    // Any failure in either lookup surfaces as this one exception,
                                    // including a bad index or missing texture data.
                                    throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                                }
                            }
                        }

                        // Return intersection
                        if (breakflag)
                        {
                            collided = true;

                            // Contains compares by value, so two copies at the same coordinates
                            // are reported once.
                            if (!selfCollided.Contains(this.visiblePositions[i]))
                                selfCollided.Add(this.visiblePositions[i]);

                            if (!targetCollided.Contains(target.VisiblePositions[j]))
                                targetCollided.Add(target.VisiblePositions[j]);
                        }
                    }

                    // Rugh collision
                    else
                    {
                        // The rough test uses rectangles shrunk by the collision offsets, while
                        // the precise test scans the full bounds.
                        if (this.GetCollision(i, true).Intersects(target.GetCollision(j, true)))
                        {
                            collided = true;

                            if (!selfCollided.Contains(this.visiblePositions[i]))
                                selfCollided.Add(this.visiblePositions[i]);

                            if (!targetCollided.Contains(target.VisiblePositions[j]))
                                targetCollided.Add(target.VisiblePositions[j]);
                        }
                    }
                }

                // Return position list
                selfCollisionPositions = selfCollided.ToArray();
                // The arrays are rebuilt after every row, and the last pass holds all matches. If
                // this sprite has no visible copies, the empty arrays set above are returned.
                targetCollisionPositions = targetCollided.ToArray();
            }

            // True only when at least one pair of visible copies matched.
            return collided;
        }

        /// <summary>
        /// Detect the collision between multiple automatic sprites.
        /// </summary>
        /// <param name="target">The target sprite</param>
        /// <param name="selfCollisionPositions">The positions of self sprite that collided</param>
        /// <param name="targetCollisionPositions">The positions of target sprites that collided</param>
        /// <returns>Indicate collsion or not</returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Vector2[] selfCollisionPositions, out Vector2[] targetCollisionPositions)
        {
            // Without the flag, the rough box test is used.
            return DetectCollision(target, out selfCollisionPositions, out targetCollisionPositions, false);
        }

        /// <summary>
        /// Detect the collision between single automatic sprite
        /// </summary>
        /// <param name="target">The target sprite</param>
        /// <param name="selfCollisionPositions">The position of the self sprites that cllided</param>
        /// <returns>Indicate collison or not</returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target, out Vector2[] selfCollisionPositions, bool precise)
        {
            // The check is delegated to the target, with this sprite as its argument.
            return target.DetectCollision(this, out selfCollisionPositions, precise);
        }

        /// <summary>
        /// Detect the collision between single automatic sprite
        /// </summary>
        /// <param name="target">The target sprite</param>
        /// <param name="selfCollisionPositions">The position of the self sprites that cllided</param>
        /// <returns>Indicate collison or not</returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target, out Vector2[] selfCollisionPositions)
        {
            return DetectCollision(target, out selfCollisionPositions, false);
        }

        /// <summary>
        /// Detect the collision between single user sprite
        /// </summary>
        /// <param name="target">The target sprite</param>
        /// <param name="selfCollisionPositions">The position of the self sprites that cllided</param>
        /// <returns>Indicate collison or not</returns>
        public virtual bool DetectCollision(UserSprite target, out Vector2[] selfCollisionPositions, bool precise)
        {
            // The check is delegated to the target, with this sprite as its argument.
            return target.DetectCollision(this, out selfCollisionPositions, precise);
        }

        /// <summary>
        /// Detect the collision between single user sprite
        /// </summary>
        /// <param name="target">The target sprite</param>
        /// <param name="selfCollisionPositions">The position of the self sprites that cllided</param>
        /// <returns>Indicate collison or not</returns>
        public virtual bool DetectCollision(UserSprite target, out Vector2[] selfCollisionPositions)
        {
            return DetectCollision(target, out selfCollisionPositions, false);
        }

    }

}
