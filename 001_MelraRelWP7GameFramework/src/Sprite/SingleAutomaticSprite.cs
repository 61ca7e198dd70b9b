using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using MelraRel.WP7.GameFramework.UI;

namespace MelraRel.WP7.GameFramework.Sprite
{
    /***********
     * Automatically moving sprite
     ***********/
    public class SingleAutomaticSprite : Sprite
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the Sprite class, precise collision detection off.
        /// </summary>
        public SingleAutomaticSprite()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Sprite class.
        /// </summary>
        public SingleAutomaticSprite(bool preciseCollision)
            : base(preciseCollision)
        {            
        }
        #endregion

        #region Updating
        /// <summary>
        /// Updates the Sprite.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The "as" cast yields null when Parent is not a Layer, and reading Bounds then
            // throws, so Update needs a Layer parent even while the sprite is disabled.
            var AppCanvasSize = (Parent as Layer).Bounds;

            if (Enabled)
            {
                // Movement scales with elapsed time, so the speed is per second and does not
                // depend on frame rate: Speed 120, Direction (1,0) and 1/30 s gives 4 pixels.
                Position += Speed * Direction * (float)elapsedTime.TotalSeconds;
                base.Update(elapsedTime, totalTime);
            }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draws the Sprite.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Visible)
            {
                // The source rectangle picks one cell of a grid sprite sheet: FrameSize (32,32)
                // with CurrentFrame (2,1) reads (64,32,32,32). Layer depth is zIndex * 0.0001,
                // clamped to 0..1, so any zIndex of 10000 or more draws at depth 1 and negatives
                // at 0.
                spriteBatch.Draw(
                    Texture,
                    Position,
                    new Rectangle(FrameSize.X * CurrentFrame.X,
                        FrameSize.Y * CurrentFrame.Y,
                        FrameSize.X,
                        FrameSize.Y),
                    Color.White * MathHelper.Clamp(Opacity, 0, 1),
                    rotation,
                    origin,
                    scale,
                    SpriteEffects.None,
                    MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
            }
        }
        #endregion

        #region Collision Detection
        /// <summary>
        /// Checks to see if a collision occured in the specified manner between this Sprite and the parameter target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="collisionPositions">An array containing the visible positions of the multsprite instance that collided with this instance.</param>
        /// <param name="precise">Precise bound-pixel collision detection will be used.</param>
        /// <returns></returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Microsoft.Xna.Framework.Vector2[] collisionPositions, bool precise)
        {
            bool bRetValue = false; //default to no collision.
            // The out array is set before any work so that an empty VisiblePositions returns false
            // with an empty array.
            collisionPositions = new Microsoft.Xna.Framework.Vector2[0]; //default to no collision for the visible positions.
            List<Vector2> collPositions = new List<Vector2>(); //will hold the positions of the target that caused the collision.
            
            //check each of the target's visible positions for a collision.
            for (int i = 0; i < target.VisiblePositions.Count; i++)
            {
                if (precise) //if precise is true.
                {
                    //get the bounds of the target object
                    Rectangle targetBounds = target.GetBounds(i, true);

                    
                        //Find the bounds at which the two sprites overlap.
                        int top = Math.Max(Bounds.Top, targetBounds.Top);
                        // When the rectangles do not overlap, bottom <= top or right <= left, so
                        // the pixel loops below never run and no collision is reported.
                        int bottom = Math.Min(Bounds.Bottom, targetBounds.Bottom);
                        int left = Math.Max(Bounds.Left, targetBounds.Left);
                        int right = Math.Min(Bounds.Right, targetBounds.Right);

                        //Check every point within the intersection bounds.
                        bool bColFound = false; //the inner loop can only break out of the inner loop, which causes a lot of cpu use if there is no collision.  This var makes the outer loop break if there is a collision.
                        for (int y = top; y < bottom; y++)
                        {
                            if (bColFound) //if the collision has been found.
                                break; //skip the rest of this scan.

                            for (int x = left; x < right; x++)
                            {
                                // The indexing assumes the texture is a grid of frames each
                                // exactly Bounds.Width by Bounds.Height. For a texture 128 wide,
                                // 32x32 frames, CurrentFrame (1,2) and local pixel (5,3): 128*2*32
                                // + 128*3 + 32*1 + 5 = 8613.
                                try
                                {
                                    //Get the color of both pixels at this point
                                    Microsoft.Xna.Framework.Color colorA =
                                        TextureData[Texture.Width * CurrentFrame.Y * Bounds.Height + //frame row
                                            Texture.Width * (y - Bounds.Top) + //texture's height position in bounds
                                            Bounds.Width * CurrentFrame.X + //frame position
                                            x - Bounds.Left]; //texture's width position in bounds

                                    // Alpha values of 25 or less on either pixel count as
                                    // transparent, so faint edges do not register a hit.
                                    Microsoft.Xna.Framework.Color colorB =
                                         target.TextureData[target.Texture.Width * target.CurrentFrame.Y * targetBounds.Height + //frame row
                                            target.Texture.Width * (y - targetBounds.Top) + //texture's height position in bounds
                                            targetBounds.Width * target.CurrentFrame.X + //frame position
                                            x - targetBounds.Left]; //texture's width position in bounds                                

                                    //If both pixels are not completely transparent,
                                    if (colorA.A > 25 && colorB.A > 25)
                                    {
                                        //then an intersection has been found
                                        bColFound = true;
                                        break; //exit the inner loop.
                                    }
                                }
                                catch
                                {
                                    // Any failure inside the lookup surfaces as this one message,
                                    // whether TextureData is null or an index falls outside the
                                    // array.
                                    throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                                }
                            }
                        }

                        if (bColFound)
                        {
                            bRetValue = true; //a collision has occured.
                            // Two visible positions with the same coordinates are reported only
                            // once.
                            if (!collPositions.Contains(target.VisiblePositions[i])) //avoids adding a position twice.
                                collPositions.Add(target.VisiblePositions[i]); //a position of the target object involved in a collision with this object.
                        }
                    
                }
                else //if precise is not true.
                {
                    // Rectangle mode tests the Collision rectangles, while precise mode scans the
                    // Bounds rectangles, so the two modes can disagree near the edges.
                    if (Collision.Intersects(target.GetCollision(i, true))) //if the rectangles of both overlap.
                    {
                        bRetValue = true; //a collision has occured.
                        if (!collPositions.Contains(target.VisiblePositions[i])) //avoids adding a position twice.
                            collPositions.Add(target.VisiblePositions[i]); //a position of the target object involved in a collision with this object.                        
                    }
                }
            }

            //send out the collection positions that were found.
            collisionPositions = collPositions.ToArray();

            // True exactly when at least one position was collected, so callers may rely on either
            // the return value or the array length.
            return bRetValue;
        }

        /// <summary>
        /// Checks to see if a collision occured in the specified manner between this Sprite and the parameter target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="collisionPositions">An array containing the visible positions of the multsprite instance that collided with this instance.</param>
        /// <returns></returns>
        public virtual bool DetectCollision(MultipleAutomaticSprite target, out Microsoft.Xna.Framework.Vector2[] collisionPositions) { return DetectCollision(target, out collisionPositions, false); }

        /// <summary>
        /// Checks to see if a collision has occurred between this Sprite and the Target sprite.
        /// </summary>
        /// <param name="target">The object to check for collisions with.</param>
        /// <param name="precise">Whether or not to perform a precise collision detection.</param>
        public virtual bool DetectCollision(SingleAutomaticSprite target, bool precise)
        {
            bool retValue = false;

            // This follows the same scan as the MultipleAutomaticSprite overload, but against the
            // target's single current frame, and it stops at the first hit.
            if (precise) //if precise is true.
            {
                //get the bounds of the target object
                Rectangle r = target.Bounds;
                                
                //Find the bounds at which the two sprites overlap.
                int top = Math.Max(Bounds.Top, r.Top);
                // An empty overlap leaves the loops below with nothing to scan, so the result
                // stays false.
                int bottom = Math.Min(Bounds.Bottom, r.Bottom);
                int left = Math.Max(Bounds.Left, r.Left);
                int right = Math.Min(Bounds.Right, r.Right);

                //Check every point within the intersection bounds.
                bool bColFound = false; //the inner loop can only break out of the inner loop, which causes a lot of cpu use if there is no collision.  This var makes the outer loop break if there is a collision.
                for (int y = top; y < bottom; y++)
                {
                    if (bColFound) //if the collision has been found.
                        break; //skip the rest of this scan.

                    for (int x = left; x < right; x++)
                    {
                        try
                        {
                            //Get the color of both pixels at this point
                            Microsoft.Xna.Framework.Color colorA =
                                TextureData[Texture.Width * CurrentFrame.Y * Bounds.Height + //frame row
                                    Texture.Width * (y - Bounds.Top) + //texture's height position in bounds
                                    Bounds.Width * CurrentFrame.X + //frame position
                                    x - Bounds.Left]; //texture's width position in bounds

                            // The target's pixel is located with its own texture width, frame and
                            // Bounds, so the two sprites may use sheets of different sizes.
                            Microsoft.Xna.Framework.Color colorB =
                                 target.TextureData[target.Texture.Width * target.CurrentFrame.Y * r.Height + //frame row
                                    target.Texture.Width * (y - r.Top) + //texture's height position in bounds
                                    r.Width * target.CurrentFrame.X + //frame position
                                    x - r.Left]; //texture's width position in bounds                                

                            //If both pixels are not completely transparent,
                            if (colorA.A > 25 && colorB.A > 25)
                            {
                                //then an intersection has been found
                                bColFound = true;
                                break; //exit the inner loop.
                            }
                        }
                        catch
                        {
                            // Any exception raised while reading pixels is replaced by this
                            // message.
                            throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
                        }
                    }
                }

                if (bColFound) //if a collision has been found.
                    retValue = true;
            }
            else //if precise is not true.
            {
                // Rectangle mode compares Collision rectangles rather than Bounds.
                if (Collision.Intersects(target.Collision)) //if the rectangles of both overlap.
                {
                    retValue = true;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Checks to see if a collision has occurred, disregarding the precise collision detection value.
        /// </summary>
        /// <param name="target">The object to check for collisions with.</param>
        /// <returns></returns>
        public virtual bool DetectCollision(SingleAutomaticSprite target) { return DetectCollision(target, false); }

        /// <summary>
        /// Checks to see if a collision has occurred between this Sprite and the target UserSprite.
        /// </summary>
        /// <param name="target">The object to check for collisions with.</param>
        /// <param name="precise">Whether or not to perform a precise collision detection.</param>
        public virtual bool DetectCollision(UserSprite target, bool precise) { return target.DetectCollision(this, precise); }

        /// <summary>
        /// Checks to see if a collision has occurred between this Sprite and the target UserSprite, precise collision detection value is disregarded.
        /// </summary>
        /// <param name="target">The object to check for collisions with.</param>
        /// <returns></returns>
        public virtual bool DetectCollision(UserSprite target) { return DetectCollision(target, false); }
        #endregion
    }
}
