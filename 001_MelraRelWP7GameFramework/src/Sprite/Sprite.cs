/*
 * Sprites advance their animation in Update by stepping through a sheet of equal frames, left to
 * right and then top to bottom. Draw cuts the current frame out of the texture and draws it at
 * Position, rotated and scaled about origin. CheckInput hit-tests a touch against Bounds and
 * raises the touch events, remembering which touch location pressed the sprite so that a finger
 * dragged off it still releases it. Collision is a separate rectangle, shrunk by the four offsets,
 * for other code to test against.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.Interface;

namespace MelraRel.WP7.GameFramework.Sprite
{
    /// <summary>
    /// Base of every sprite: a texture sheet animated frame by frame, moved by Speed and Direction,
    /// with a collision rectangle and, for precise collision, the texture's pixels.
    /// </summary>
    public class Sprite : Element, IInputable, Interface.IDrawable, Interface.IUpdateable
    {
        /// <summary>
        /// The table is keyed by the texture itself, so every precise sprite that uses the same
        /// sheet shares one pixel array, and the entry can go once the texture is no longer
        /// referenced.
        /// </summary>
        private static readonly ConditionalWeakTable<Texture2D, Color[]> pixels = new ConditionalWeakTable<Texture2D, Color[]>();
        private readonly bool preciseCollision;
        private Texture2D texture;
        private Point frameSize;
        private TimeSpan timeSinceLastFrame;
        /// <summary>
        /// -1 means no touch location is currently holding this sprite pressed.
        /// </summary>
        private int touchLocationId = -1;

        public event EventHandler<TouchEventArgs> Moved;
        public event EventHandler<TouchEventArgs> Pressed;
        public event EventHandler<TouchEventArgs> Released;

        public Sprite() : this(false) { }

        public Sprite(bool preciseCollision)
        {
            this.preciseCollision = preciseCollision;
            IsFrameLoop = true;
            Enabled = true;
            Visible = true;
            Opacity = 1f;
        }

        /// <summary>
        /// The sprite sheet. A sprite built for precise collision keeps its pixels in TextureData.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                // When the sprite is not precise, or the value is null, TextureData keeps whatever
                // it held before.
                if (preciseCollision && texture != null)
                {
                    // Sprites swap textures every frame, so each texture's pixels are read once.
                    TextureData = pixels.GetValue(texture, t =>
                    {
                        Color[] data = new Color[t.Width * t.Height];
                        t.GetData(data);
                        return data;
                    });
                }
            }
        }

        public Color[] TextureData { get; private set; }

        /// <summary>The size of one frame, which is also the sprite's size.</summary>
        public Point FrameSize
        {
            get { return frameSize; }
            set
            {
                // Setting FrameSize also sets Width and Height, so assign it after any separate
                // Width or Height, or it overwrites them.
                frameSize = value;
                Width = value.X;
                Height = value.Y;
            }
        }

        public Point CurrentFrame { get; set; }
        public Point SheetSize { get; set; }
        public TimeSpan TimeSpanPerFrame { get; set; }
        /// <summary>False holds the last frame once the animation has played.</summary>
        public bool IsFrameLoop { get; set; }

        public float Speed { get; set; }
        public Vector2 Direction { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public float Opacity { get; set; }

        public int CollisionOffsetLeft { get; set; }
        public int CollisionOffsetRight { get; set; }
        public int CollisionOffsetTop { get; set; }
        public int CollisionOffsetBottom { get; set; }

        public Rectangle Collision
        {
            get
            {
                // The rectangle starts at the drawn top-left (Position - origin), is moved in by
                // the left and top offsets, and is narrowed by both offsets on each axis. Example:
                // Position (100,50), origin (10,10), offsets left 2, right 3, top 4, bottom 1, and
                // a 32x32 size give (92,44,27,27).
                return (Position - origin + new Vector2(CollisionOffsetLeft, CollisionOffsetTop)).ToRectangle(
                    width - CollisionOffsetLeft - CollisionOffsetRight, height - CollisionOffsetTop - CollisionOffsetBottom);
            }
        }

        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Without this guard, a zero TimeSpanPerFrame would make the loop below never end, and
            // an empty SheetSize would divide by zero in the modulo.
            if (TimeSpanPerFrame <= TimeSpan.Zero || SheetSize.X <= 0 || SheetSize.Y <= 0)
            {
                return;
            }
            timeSinceLastFrame += elapsedTime;
            // A long frame can step several animation frames at once. With 100 ms per frame and
            // 250 ms elapsed, the sprite steps two frames and carries 50 ms over.
            while (timeSinceLastFrame >= TimeSpanPerFrame)
            {
                timeSinceLastFrame -= TimeSpanPerFrame;
                bool lastFrame = CurrentFrame.X == SheetSize.X - 1 && CurrentFrame.Y == SheetSize.Y - 1;
                // A non-looping animation stays on the bottom-right frame, and every later call
                // returns here.
                if (lastFrame && !IsFrameLoop)
                {
                    return;
                }
                Point next = new Point(CurrentFrame.X + 1, CurrentFrame.Y);
                if (next.X >= SheetSize.X)
                {
                    // At the end of a row the frame moves to column 0 of the next row, and after
                    // the last row it wraps back to row 0. With SheetSize (4,2), (3,0) goes to
                    // (0,1) and (3,1) goes to (0,0).
                    next = new Point(0, (next.Y + 1) % SheetSize.Y);
                }
                CurrentFrame = next;
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Visible && Texture != null)
            {
                // With FrameSize 64x64 and CurrentFrame (2,1), the source rectangle is
                // (128,64,64,64). The layer depth maps zIndex 0 to 10000 onto 0 to 1, so any
                // zIndex above 10000 shares depth 1. Depth only orders sprites when the caller's
                // Begin sorts by depth.
                spriteBatch.Draw(
                    Texture,
                    Position,
                    new Rectangle(FrameSize.X * CurrentFrame.X, FrameSize.Y * CurrentFrame.Y, FrameSize.X, FrameSize.Y),
                    Color.White * MathHelper.Clamp(Opacity, 0, 1),
                    rotation,
                    origin,
                    scale,
                    SpriteEffects.None,
                    MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
            }
        }

        /// <summary>
        /// Raises Moved, Pressed and Released for touches on an enabled, visible sprite, as Button does.
        /// </summary>
        public virtual bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
        {
            bool hasInput = false;
            TouchEventArgs args = new TouchEventArgs(position);
            // Hit-testing uses Bounds, not Collision. A touch outside the sprite returns false,
            // but if it is the location that pressed the sprite, Released is still raised so that
            // the press ends.
            if (!Bounds.Contains(position.ToPoint()))
            {
                if (Enabled && Visible && this.touchLocationId == touchLocationId)
                {
                    this.touchLocationId = -1;
                    if (Released != null) Released(this, args);
                }
            }
            else if (Enabled && Visible)
            {
                // Any touch inside an enabled, visible sprite claims the input, including a Moved
                // event that has no press before it.
                hasInput = true;
                switch (type)
                {
                    case InputType.Moved:
                        if (Moved != null) Moved(this, args);
                        break;
                    case InputType.Pressed:
                        // The press is tied to this touch location, so that another finger moving
                        // off the sprite does not release it.
                        this.touchLocationId = touchLocationId;
                        if (Pressed != null) Pressed(this, args);
                        break;
                    case InputType.Released:
                        this.touchLocationId = -1;
                        if (Released != null) Released(this, args);
                        break;
                }
            }
            // cancel passes on whatever a handler set on args; when no event was raised it is the
            // args' initial value.
            cancel = args.Cancel;
            return hasInput;
        }
    }
}
