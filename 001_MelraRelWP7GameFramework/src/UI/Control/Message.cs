/*
 * Shows a timed line of text over an optional background. It animates in, stays, animates out and
 * then removes itself from its parent Layer. Each enabled Update call advances exactly one of
 * three phase counters, in that order, by the elapsed milliseconds. The first call shows the
 * control, records its resting position and raises Begin. The call after the last phase raises
 * End, removes the control from its parent by Name and disposes it. Animation flags select fade,
 * slide, breathing-scale and floating effects around that resting position, and Draw lays out the
 * text as the label does.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.WP7.GameFramework.Core;
using MelraRel.WP7.GameFramework.Interface;
using IUpdateable = MelraRel.WP7.GameFramework.Interface.IUpdateable;

namespace MelraRel.WP7.GameFramework.UI.Control
{
    public class Message : Control, IUpdateable
    {
        private Vector2 textSize;
        private SpriteFont font;
        private Texture2D background;
        private string text;
        private Color textStrokeColor;
        private float textStrokeWidth;
        private Color textShadowColor;
        private float textShadowWidth;
        /// <summary>
        /// Phase counters in milliseconds. Each phase branch runs while its counter is at most that
        /// phase's duration, and only the running phase's counter advances. Nothing resets them, so
        /// a Message plays through once.
        /// </summary>
        private double transitionOnTimeElapsed;
        private double stayTimeElapsed;
        private double transitionOffTimeElapsed;
        /// <summary>
        /// Position captured on the first Update. Every slide and breath offset is computed from
        /// it, so the Position set before the first Update is where the message comes to rest.
        /// </summary>
        private Vector2 stayPosition;
        /// <summary>
        /// Vertical position of the float effect, used only in the stay phase. It starts at
        /// Position.Y on the first Update.
        /// </summary>
        private float lastPositionY;
        private AlignmentType alignment;
        /// <summary>
        /// Directions of the breath and float effects, +1 or −1. Each flips when its clamped value
        /// lands exactly on a bound. Both start at +1, so the scale first grows and the float first
        /// moves down.
        /// </summary>
        private float breathType = 1;
        private float floatType = 1;

        #region Events
        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> Begin;
        public event EventHandler<EventArgs> End;
        /// <summary>
        /// Raised at the end of every enabled Update, after the phase step has run.
        /// </summary>
        public event EventHandler<EventArgs> CustomUpdate;
        #endregion

        #region Properties
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (Font != null && value != null)
                {
                    textSize = Font.MeasureString(value);
                    InitSize((int)textSize.X, (int)textSize.Y);
                }
            }
        }
        public AlignmentType Alignment
        {
            get { return alignment; }
            set { this.alignment = value; }
        }
        public int Padding
        {
            set
            {
                this.PaddingLeft = value;
                this.PaddingRight = value;
                this.PaddingTop = value;
                this.PaddingBottom = value;
            }
        }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingBottom { get; set; }
        public Color TextStrokeColor
        {
            get { return textStrokeColor; }
            set { textStrokeColor = value; }
        }
        public float TextStrokeWidth
        {
            get { return textStrokeWidth; }
            set { textStrokeWidth = value; }
        }
        public Color TextShadowColor
        {
            get { return textShadowColor; }
            set { textShadowColor = value; }
        }
        public float TextShadowWidth
        {
            get { return textShadowWidth; }
            set { textShadowWidth = value; }
        }
        public SpriteFont Font
        {
            get { return this.font; }
            set
            {
                this.font = value;
                if (value != null && !string.IsNullOrEmpty(Text))
                {
                    textSize = value.MeasureString(Text);
                    InitSize((int)textSize.X, (int)textSize.Y);
                }
            }
        }
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }
        public Texture2D Background
        {
            get { return this.background; }
            set
            {
                this.background = value;
                // Grows the control to at least the texture's size. A smaller texture never
                // shrinks it, and null only removes the background.
                if (value != null)
                    InitSize(value.Width, value.Height);
            }
        }
        /// <summary>
        /// EnabledChanged fires only on an actual change. While the control is disabled, Update
        /// does nothing, so the phase counters pause and later resume where they stopped.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            set { transitionOnTime = value; }
        }
        public TimeSpan StayTime
        {
            get { return stayTime; }
            set { stayTime = value; }
        }
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            set { transitionOffTime = value; }
        }
        /// <summary>
        /// Update tests this value bit by bit, so flags can be combined. Static on its own skips
        /// every effect.
        /// </summary>
        public MessageAnimation Animation
        {
            get { return animation; }
            set { animation = value; }
        }
        #endregion

        #region Constructor
        public Message()
            : base()
        {
            // Hidden until the first Update, so the control is not drawn at its resting place
            // before the in-transition starts.
            this.Visible = false;
        }
        #endregion

        #region LoadContent
        protected override void LoadContent()
        {
            // The "as" cast gives null when Context is not an AEGame, and reading DefaultFont from
            // that null throws. Assigning through Font also measures any text already stored.
            if(Context != null && Font == null)
                Font = (Context as AEGame).DefaultFont;
            base.LoadContent();
        }
        #endregion

        #region Update
        public void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (enabled)
            {
                // This is null when Parent is not a Layer. The right-to-left and bottom-to-top
                // slides, and the final removal, all dereference it, so the message must be a
                // child of a Layer.
                Layer parent = Parent as Layer;
                float percentage = 0;
                // Using <= gives each phase at least one call, even with a zero duration. For
                // example, with a 500 ms in-transition and 33 ms frames, the counter runs 0, 33, …
                // 495, so the last percentage is 0.99. The next call sees 528 and moves on to the
                // stay phase.
                if (transitionOnTimeElapsed <= transitionOnTime.TotalMilliseconds)
                {
                    // A zero transition time counts as already complete.
                    percentage = transitionOnTime > TimeSpan.Zero ? Convert.ToSingle(transitionOnTimeElapsed / transitionOnTime.TotalMilliseconds) : 1;
                    // The counter is 0 only before its first increment, so this block normally
                    // runs once. If the first call's elapsed time is zero, it runs again and
                    // raises Begin a second time.
                    if (transitionOnTimeElapsed == 0)
                    {
                        Visible = true;
                        stayPosition = Position;
                        lastPositionY = Position.Y;
                        if(Begin != null)
                            Begin(this, EventArgs.Empty);
                    }
                    if (animation != MessageAnimation.Static)
                    {
                        if ((animation & MessageAnimation.Fade) == MessageAnimation.Fade)
                            Opacity = percentage;
                        // Slides in from X = 0. For example, a resting X of 200 at percentage 0.25
                        // gives X = 50.
                        if ((animation & MessageAnimation.LeftToRight) == MessageAnimation.LeftToRight)
                            Position = new Vector2(stayPosition.X * percentage, Position.Y);
                        // Slides in from the parent's right edge. For example, parent width 480,
                        // resting X 200 and percentage 0.5 give 200 + 280 × 0.5 = 340.
                        if ((animation & MessageAnimation.RightToLeft) == MessageAnimation.RightToLeft)
                            Position = new Vector2(stayPosition.X + ((parent.Width - stayPosition.X) * (1 - percentage)), Position.Y);
                        // The two vertical slides work the same way on Y: one comes down from Y =
                        // 0, the other rises from the parent's bottom edge.
                        if ((animation & MessageAnimation.TopToBottom) == MessageAnimation.TopToBottom)
                            Position = new Vector2(Position.X, stayPosition.Y * percentage);
                        if ((animation & MessageAnimation.BottomToTop) == MessageAnimation.BottomToTop)
                            Position = new Vector2(Position.X, stayPosition.Y + ((parent.Height - stayPosition.Y) * (1 - percentage)));
                        // When every Static bit is present in a combined value, Position is set
                        // back to stayPosition after the slide flags, which cancels their
                        // movement.
                        if ((animation & MessageAnimation.Static) == MessageAnimation.Static)
                            Position = stayPosition;
                        if ((animation & MessageAnimation.Breath) == MessageAnimation.Breath)
                        {
                            // Scale moves 0.2 per half second, i.e. 0.4 per second, so a full
                            // sweep from 0.8 to 1.2 takes one second. A 16 ms frame changes it by
                            // 0.0064. The clamp returns the exact bound, so the equality checks
                            // below can flip the direction.
                            scale = MathHelper.Clamp(scale + (float)(breathType * 0.2 * elapsedTime.TotalSeconds / 0.5), 0.8f, 1.2f);
                            // Shifts Position by half the size change, in the opposite direction.
                            // For example, at width 100 and scale 1.2 the X offset is −10, the
                            // amount a 120-wide box overhangs each side of the original 100.
                            Position = new Vector2(stayPosition.X + ((1 - scale) * width / 2), stayPosition.Y + ((1 - scale) * height / 2));
                            if (scale == 0.8f)
                                breathType = 1;
                            else if (scale == 1.2f)
                                breathType = -1;
                        }
                    }
                    transitionOnTimeElapsed += elapsedTime.TotalMilliseconds;
                }
                else if (stayTimeElapsed <= stayTime.TotalMilliseconds)
                {
                    if (animation != MessageAnimation.Static)
                    {
                        if ((animation & MessageAnimation.Static) == MessageAnimation.Static)
                            Position = stayPosition;
                        if ((animation & MessageAnimation.Breath) == MessageAnimation.Breath)
                        {
                            scale = MathHelper.Clamp(scale + (float)(breathType * 0.2 * elapsedTime.TotalSeconds / 0.5), 0.8f, 1.2f);
                            Position = new Vector2(stayPosition.X + ((1 - scale) * width / 2), stayPosition.Y + ((1 - scale) * height / 2));
                            if (scale == 0.8f)
                                breathType = 1;
                            else if (scale == 1.2f)
                                breathType = -1;
                            // The float range is 40% of the height. For example, height 50 gives
                            // 20, so Y moves between stayY − 20 and stayY + 20 at 40 px per
                            // second. The (int) cast truncates, so a height of 2 or less gives a
                            // range of 0.
                            int distance = (int)(height * 0.4f);
                            lastPositionY = MathHelper.Clamp(lastPositionY + (float)(floatType * distance * elapsedTime.TotalSeconds / 0.5), stayPosition.Y - distance, stayPosition.Y + distance);
                            // This replaces the Position set just above. In the stay phase,
                            // breathing therefore keeps only its change of scale, while X stays at
                            // the resting X and Y floats.
                            Position = new Vector2(stayPosition.X, lastPositionY);
                            if (lastPositionY == stayPosition.Y - distance)
                                floatType = 1;
                            else if (lastPositionY == stayPosition.Y + distance)
                                floatType = -1;
                        }
                    }
                    stayTimeElapsed += elapsedTime.TotalMilliseconds;
                }
                else if (transitionOffTimeElapsed <= transitionOffTime.TotalMilliseconds)
                {
                    // A zero off-time gives percentage 1 on its single call, so the control ends
                    // fully faded or moved out at once.
                    percentage = transitionOffTime > TimeSpan.Zero ? Convert.ToSingle(transitionOffTimeElapsed / transitionOffTime.TotalMilliseconds) : 1;
                    if (animation != MessageAnimation.Static)
                    {
                        // Fade out mirrors fade in: opacity falls from 1 to 0 as the percentage
                        // rises.
                        if ((animation & MessageAnimation.Fade) == MessageAnimation.Fade)
                            Opacity = 1 - percentage;
                        // Leaves in the same direction it entered, towards the parent's right
                        // edge. For example, resting X 200, parent width 480 and percentage 0.5
                        // give 340. The right-to-left exit below runs on to X = 0.
                        if ((animation & MessageAnimation.LeftToRight) == MessageAnimation.LeftToRight)
                            Position = new Vector2(stayPosition.X + ((parent.Width - stayPosition.X) * percentage), Position.Y);
                        if ((animation & MessageAnimation.RightToLeft) == MessageAnimation.RightToLeft)
                            Position = new Vector2(stayPosition.X * (1 - percentage), Position.Y);
                        // The vertical exits continue their entry direction as well: one towards
                        // the parent's bottom edge, the other to Y = 0.
                        if ((animation & MessageAnimation.TopToBottom) == MessageAnimation.TopToBottom)
                            Position = new Vector2(Position.X, stayPosition.Y + ((parent.Height - stayPosition.Y) * percentage));
                        if ((animation & MessageAnimation.BottomToTop) == MessageAnimation.BottomToTop)
                            Position = new Vector2(Position.X, stayPosition.Y * (1 - percentage));
                        if ((animation & MessageAnimation.Static) == MessageAnimation.Static)
                            Position = stayPosition;
                        if ((animation & MessageAnimation.Breath) == MessageAnimation.Breath)
                        {
                            scale = MathHelper.Clamp(scale + (float)(breathType * 0.2 * elapsedTime.TotalSeconds / 0.5), 0.8f, 1.2f);
                            Position = new Vector2(stayPosition.X + ((1 - scale) * width / 2), stayPosition.Y + ((1 - scale) * height / 2));
                            if (scale == 0.8f)
                                breathType = 1;
                            else if (scale == 1.2f)
                                breathType = -1;
                        }
                    }
                    transitionOffTimeElapsed += elapsedTime.TotalMilliseconds;
                }
                else
                {
                    // End is raised before removal and Dispose, so its handlers run while the
                    // control is still attached to its parent.
                    if (End != null)
                        End(this, EventArgs.Empty);
                    parent.RemoveChild(Name);
                    // CustomUpdate is still raised after this, on the disposed control, because it
                    // follows the whole phase chain.
                    Dispose();
                }
                // CustomUpdate
                if (CustomUpdate != null)
                    CustomUpdate(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// The background is always drawn at its own size times scale, with no tiling option, so
        /// the breathing scale resizes it while the text stays at scale 1.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Visible)
            {
                if (this.Background != null)
                    spriteBatch.Draw(this.Background
                        , Position
                        , new Rectangle?(this.Background.Bounds)
                        , Microsoft.Xna.Framework.Color.White * MathHelper.Clamp(Opacity, 0, 1)
                        , rotation
                        , origin
                        , scale
                        , SpriteEffects.None
                        , MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                // Layout matches a label's: padding shrinks the canvas, the default case centres
                // the text, and text wider than the canvas gets a negative offset.
                if (!string.IsNullOrEmpty(text) && font != null)
                {
                    Vector2 textPosition = Vector2.Zero;
                    // The canvas is the control size minus padding, starting at the left and top
                    // padding. For example, width 200 with 10 padding on each side gives 180.
                    // Centring text 100 wide then gives X = 10 + (180 − 100) / 2 = 50.
                    Vector2 canvasSize = new Vector2(width - PaddingLeft - PaddingRight, height - PaddingTop - PaddingBottom);
                    switch (alignment)
                    {
                        case AlignmentType.Left:
                            textPosition = new Vector2(0, (canvasSize.Y - textSize.Y) / 2);
                            break;
                        case AlignmentType.Center:
                            textPosition = (canvasSize - textSize) / 2;
                            break;
                        case AlignmentType.Right:
                            textPosition = new Vector2(canvasSize.X - textSize.X, (canvasSize.Y - textSize.Y) / 2);
                            break;
                        case AlignmentType.TopLeft:
                            textPosition = Vector2.Zero;
                            break;
                        case AlignmentType.TopMiddle:
                            textPosition = new Vector2((canvasSize.X - textSize.X) / 2, 0);
                            break;
                        case AlignmentType.TopRight:
                            textPosition = new Vector2(canvasSize.X - textSize.X, 0);
                            break;
                        case AlignmentType.BottomLeft:
                            textPosition = new Vector2(0, canvasSize.Y - textSize.Y);
                            break;
                        case AlignmentType.BottomMiddle:
                            textPosition = new Vector2((canvasSize.X - textSize.X) / 2, canvasSize.Y - textSize.Y);
                            break;
                        case AlignmentType.BottomRight:
                            textPosition = canvasSize - textSize;
                            break;
                        default:
                            textPosition = (canvasSize - textSize) / 2;
                            break;
                    }
                    textPosition += new Vector2(PaddingLeft, PaddingTop);
                    if (textShadowWidth > 0)
                    {
                        // sin(45°) ≈ 0.707, so a shadow width of 10 moves the shadow about 7.07 px
                        // right and 7.07 px down.
                        float offset = (float)(textShadowWidth * Math.Sin(MathHelper.PiOver4));
                        spriteBatch.DrawString(font, text, Position + textPosition + new Vector2(offset, offset)
                            , textShadowColor * MathHelper.Clamp(Opacity, 0, 1)
                            , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                    }
                    // Four stroke copies, offset left, right, up and down, are issued at the same
                    // depth before the main text.
                    if (textStrokeWidth > 0)
                    {
                        spriteBatch.DrawString(font, text, Position + textPosition - new Vector2(textStrokeWidth, 0)
                            , textStrokeColor * MathHelper.Clamp(Opacity, 0, 1)
                            , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                        spriteBatch.DrawString(font, text, Position + textPosition + new Vector2(textStrokeWidth, 0)
                            , textStrokeColor * MathHelper.Clamp(Opacity, 0, 1)
                            , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                        spriteBatch.DrawString(font, text, Position + textPosition - new Vector2(0, textStrokeWidth)
                            , textStrokeColor * MathHelper.Clamp(Opacity, 0, 1)
                            , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                        spriteBatch.DrawString(font, text, Position + textPosition + new Vector2(0, textStrokeWidth)
                            , textStrokeColor * MathHelper.Clamp(Opacity, 0, 1)
                            , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                    }
                    spriteBatch.DrawString(font, text, Position + textPosition
                        , color * MathHelper.Clamp(Opacity, 0, 1)
                        , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only grows the size, so measuring shorter text or a smaller background never shrinks the
        /// control.
        /// </summary>
        private void InitSize(int width, int height)
        {
            if (this.width < width)
                this.width = width;
            if (this.height < height)
                this.height = height;
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// With these defaults, a message appears on its first Update, stays for just over one
        /// second and then disappears with no animation.
        /// </summary>
        private bool enabled = true;
        private Color color = Color.Black;
        private TimeSpan transitionOnTime = TimeSpan.Zero;
        private TimeSpan stayTime = TimeSpan.FromMilliseconds(1000);
        private TimeSpan transitionOffTime = TimeSpan.Zero;
        private MessageAnimation animation = MessageAnimation.Static;
        #endregion
    }
}
