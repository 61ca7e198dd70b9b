/*
 * A touch-driven button control that draws an optional background texture with a text label over
 * it and raises press, move and release events for touches inside its hit area. Setting the text,
 * font or background only ever grows the control's width and height to fit the new content. Draw
 * places the label inside the padded content area according to the alignment, drawing the shadow
 * first, then four stroke copies, then the text itself. CheckInput is fed one touch at a time; a
 * press records which touch owns the button, and that touch leaving the hit area or releasing
 * clears the selection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.WP7.GameFramework.Input;

using MelraRel.WP7.GameFramework.Interface;

using MelraRel.WP7.GameFramework.Misc;

//███████╗████████╗ █████╗ ██████╗ ████████╗
//██╔════╝╚══██╔══╝██╔══██╗██╔══██╗╚══██╔══╝
//█████╗     ██║   ███████║██████╔╝   ██║   
//██╔══╝     ██║   ██╔══██║██╔══██╗   ██║   
//██║        ██║   ██║  ██║██║  ██║   ██║   
//╚═╝        ╚═╝   ╚═╝  ╚═╝╚═╝  ╚═╝   ╚═╝   
//Scroll down for code section

//██████╗ ███████╗███████╗██╗███╗   ██╗███████╗    
//██╔══██╗██╔════╝██╔════╝██║████╗  ██║██╔════╝    
//██║  ██║█████╗  █████╗  ██║██╔██╗ ██║█████╗      
//██║  ██║██╔══╝  ██╔══╝  ██║██║╚██╗██║██╔══╝      
//██████╔╝███████╗██║     ██║██║ ╚████║███████╗    
//╚═════╝ ╚══════╝╚═╝     ╚═╝╚═╝  ╚═══╝╚══════╝    
namespace MelraRel.WP7.GameFramework.UI.Control
{
    /// <summary>
    ///        Button control
    /// </summary>
    public class Button : MelraRel.WP7.GameFramework.UI.Control.Control, MelraRel.WP7.GameFramework.Interface.IInputable, MelraRel.WP7.GameFramework.Interface.IDrawable
    {
        /// <summary>
        /// this is default color
        /// </summary>    
        Color color = Color.Black;
        /// <summary>
        /// this is text size
        /// </summary>
        Vector2 textSize;
        /// <summary>
        /// Id of the touch that pressed the button; -1 means no touch currently owns it, so only
        /// that same touch can cancel the selection by sliding off the hit area.
        /// </summary>
        int touchLocationId = -1;
        /// <summary>
        /// Starts enabled; CheckInput ignores presses and moves while this is false.
        /// </summary>
        bool enabled = true;

        bool multiTouchEnabled;

        /// <summary>
        /// Null until assigned or filled in from the game's default font in LoadContent; without it
        /// the label is neither measured nor drawn.
        /// </summary>
        SpriteFont font;
        Texture2D background;
        string text;

        Color textStrokeColor;
        float textStrokeWidth;

        Color textShadowColor;
        float textShadowWidth;

        /// <summary>
        /// Picks one of the cases in the position switch in Draw; any value not listed there
        /// centres the text on both axes.
        /// </summary>
        AlignmentType alignment;

        /// <summary>
        /// Raised by CheckInput with the touch position; a handler can set the args' Cancel flag,
        /// which CheckInput passes back through its out parameter.
        /// </summary>
        public event EventHandler<TouchEventArgs> Moved;
        public event EventHandler<TouchEventArgs> Pressed;
        public event EventHandler<TouchEventArgs> Released;

        /// <summary>
        /// Occurs when enabled property changed.
        /// </summary>
        public event EventHandler<EventArgs> EnabledChanged;

        /// <summary>
        /// Setting the text measures it with the current font and grows the control to fit. If no
        /// font is set yet, textSize is measured later by the Font setter, so either assignment
        /// order ends up measured.
        /// </summary>
        public string Text
        {
            set
            {
                text = value;

                if (Font != null)
                {
                    textSize = Font.MeasureString(value);

                    this.InitSize((int)textSize.X, (int)textSize.Y);
                }
            }

            get { return text; }
        }

        /// <summary>
        /// Read in Draw on every frame, so a change takes effect on the next draw without any
        /// re-layout.
        /// </summary>
        public AlignmentType Alignment
        {
            set { alignment = value; }
            get { return alignment; }
        }

        /// <summary>
        /// Write-only shortcut that assigns the same value to all four sides; each side can still
        /// be set on its own afterwards.
        /// </summary>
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
            set { textStrokeColor = value; }
            get { return textStrokeColor; }
        }

        /// <summary>
        /// A positive value turns on the four stroke copies drawn in Draw; zero or less draws no
        /// stroke.
        /// </summary>
        public float TextStrokeWidth
        {
            set
            {
                textStrokeWidth = value;
            }
            get { return textStrokeWidth; }
        }

        public Color TextShadowColor
        {
            set { textShadowColor = value; }
            get { return textShadowColor; }
        }

        /// <summary>
        /// Distance of the shadow along the diagonal; only values above zero draw a shadow.
        /// </summary>
        public float TextShadowWidth
        {
            set { textShadowWidth = value; }
            get { return textShadowWidth; }
        }

        /// <summary>
        /// Remeasures the current text with the new font and grows the control to fit. The
        /// measurement only happens when Text is non-empty.
        /// </summary>
        public SpriteFont Font
        {
            set
            {
                font = value;

                if (!string.IsNullOrEmpty(Text))
                {
                    textSize = value.MeasureString(this.Text);

                    this.InitSize((int)textSize.X, (int)textSize.Y);
                }
            }

            get { return font; }
        }

        public Color Color
        {
            set { color = value; }
            get { return color; }
        }

        /// <summary>
        /// Only a change of texture does any work; a new non-null texture grows the control to at
        /// least the texture's size, while setting null keeps the current size.
        /// </summary>
        public Texture2D Background
        {
            set
            {
                if (background != value)
                {
                    background = value;

                    if (value != null)
                    {
                        InitSize(value.Width, value.Height);
                    }
                }
            }
            get { return background; }
        }

        public bool TileBackground { set; get; }

        public bool MultiTouchEnabled
        {
            set { }
            get { return multiTouchEnabled; }
        }

        /// <summary>
        /// EnabledChanged is raised only when the value actually flips, so setting the same value
        /// twice raises nothing.
        /// </summary>
        public bool Enabled
        {
            set
            {
                if (enabled != value)
                {
                    enabled = value;

                    if (EnabledChanged != null)
                    {
                        EnabledChanged(this, EventArgs.Empty);
                    }
                }
            }
            get { return enabled; }
        }

        /// <summary>
        /// When left as Rectangle.Empty, CheckInput hit-tests against Bounds instead, so a larger
        /// or smaller touch area can be given without changing the drawn size.
        /// </summary>
        public Rectangle ClickBounds { set; get; }

        /// <summary>
        /// Gets selected state of button.
        /// </summary>
        public Boolean Selected { get; private set; }

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public Button()
        {
        }
        #endregion

        /// <summary>
        /// Assigning through the Font property rather than the field makes any text set before
        /// loading get measured and sized here. A font set earlier is kept.
        /// </summary>
        protected override void LoadContent()
        {
            if (this.Context != null && this.Font == null)
            {
                this.Font = (this.Context as AEGame).DefaultFont;
            }
            base.LoadContent();
        }

        #region Draw
        /// <summary>
        /// Draws button.
        /// </summary>
        /// <param name="spriteBatch">Reference of spritebatch</param>
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (this.Visible)
            {
                if (this.Background != null)
                {
                    //Draw the bg image
                    if (this.TileBackground)
                    {
                        // Draws the whole texture into a rectangle of the scaled width and height
                        // at Position. Layer depth is zIndex times 0.0001, clamped to 0..1, so
                        // zIndex 500 gives 0.05 and any zIndex of 10000 or more gives 1.
                        spriteBatch.Draw(
                                    this.Background,
                                    this.Position.ToRectangle((int)(this.width * this.scale), (int)(this.height * scale)),
                                    this.Background.Bounds,
                                    Color.White * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                                    this.rotation,
                                    this.origin,
                                    SpriteEffects.None,
                                    MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));
                    }
                    else
                    {
                        // Draws the texture at its own size multiplied by scale, so the drawn area
                        // can differ from width and height, which are only ever grown by InitSize.
                        spriteBatch.Draw(
                                    this.Background,
                                    this.Position,
                                    this.Background.Bounds,
                                    Color.White * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                                    this.rotation,
                                    this.origin,
                                    this.scale,
                                    SpriteEffects.None,
                                    MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));
                    }
                }

                // The label is drawn only when both text and font exist. It uses rotation 0 and
                // scale 1 and ignores the rotation and scale applied to the background.
                if (!string.IsNullOrEmpty(this.text) && this.font != null)
                {
                    /*
                     * Prepare text position
                     */
                    Vector2 position = Vector2.Zero; //position relative to button coordinates
                    // Content area inside the padding, starting at the left and top padding.
                    // Example: a 200x60 button with padding 10 gives 180x40, and the default case
                    // then puts a 100x20 text at (50,20) relative to Position.
                    Vector2 size = new Vector2(this.width - this.PaddingLeft - this.PaddingRight, this.height - this.PaddingTop - this.PaddingBottom);
                    // Positions are relative to the top-left of the padded content area. Left and
                    // Right centre the text vertically; the Top and Bottom cases pin it to that
                    // edge.
                    switch (this.Alignment)
                    {
                        case AlignmentType.Left:
                            position = new Vector2(0, (size.Y - this.textSize.Y) / 2);
                            break;
                        case AlignmentType.Right:
                            // The text's right edge meets the content area's right edge. If the
                            // text is wider than the area the x value goes negative and the text
                            // spills left of the padding.
                            position = new Vector2(size.X - this.textSize.X, (size.Y - this.textSize.Y) / 2);
                            break;
                        case AlignmentType.TopLeft:
                            position = Vector2.Zero;
                            break;
                        case AlignmentType.TopMiddle:
                            position = new Vector2((size.X - this.textSize.X) / 2, 0);
                            break;
                        case AlignmentType.TopRight:
                            position = new Vector2(size.X - this.textSize.X, 0);
                            break;
                        case AlignmentType.BottomLeft:
                            position = new Vector2(0, size.Y - this.textSize.Y);
                            break;
                        case AlignmentType.BottomMiddle:
                            position = new Vector2((size.X - this.textSize.X) / 2, size.Y - this.textSize.Y);
                            break;
                        case AlignmentType.BottomRight:
                            position = new Vector2(size.X - this.textSize.X, size.Y - this.textSize.Y);
                            break;
                        default:
                            position = (size - this.textSize) / 2;
                            break;
                    }
                    // Moves from content-area coordinates to button coordinates; Position is added
                    // later in each DrawString call.
                    position += new Vector2(this.PaddingLeft, this.PaddingTop);

                    //Draw shadow
                    if (this.textShadowWidth > 0)
                    {
                        // Offsets the shadow equally on both axes by width·sin(45°), so a shadow
                        // width of 4 moves it about 2.83 pixels right and 2.83 down.
                        float distance = (float)(this.textShadowWidth * Math.Sin(Math.PI / 4));
                        // The shadow, strokes and text all share one layer depth. Whether the text
                        // ends up on top therefore depends on the SpriteBatch sort mode; in
                        // draw-order modes the later calls cover the earlier ones.
                        spriteBatch.DrawString(
                            this.Font,
                            this.text,
                            this.Position + position + new Vector2(distance, distance),
                            this.textShadowColor * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                            0,
                            this.origin,
                            1,
                            SpriteEffects.None,
                            MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));
                    }

                    //Draw strokes
                    if (this.textStrokeWidth > 0)
                    {
                        //Draw four stroke across to make it look smoother
                        spriteBatch.DrawString(
                            this.Font,
                            this.text,
                            this.Position + position - new Vector2(this.textStrokeWidth, 0),
                            this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                            0,
                            this.origin,
                            1,
                            SpriteEffects.None,
                            MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));

                        // Second stroke copy, shifted right by the stroke width; the first went
                        // left.
                        spriteBatch.DrawString(
                            this.Font,
                            this.text,
                            this.Position + position + new Vector2(this.textStrokeWidth, 0),
                            this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                            0,
                            this.origin,
                            1,
                            SpriteEffects.None,
                            MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));

                        // Third stroke copy, shifted up by the stroke width.
                        spriteBatch.DrawString(
                            this.Font,
                            this.text,
                            this.Position + position - new Vector2(0, this.textStrokeWidth),
                            this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                            0,
                            this.origin,
                            1,
                            SpriteEffects.None,
                            MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));

                        // Fourth stroke copy, shifted down. Together the four copies outline the
                        // text horizontally and vertically but not on the diagonals.
                        spriteBatch.DrawString(
                            this.Font,
                            this.text,
                            this.Position + position + new Vector2(0, this.textStrokeWidth),
                            this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                            0,
                            this.origin,
                            1,
                            SpriteEffects.None,
                            MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));
                    }

                    //Draw string
                    spriteBatch.DrawString(
                        this.font,
                        this.text,
                        this.Position + position,
                        this.Color * MathHelper.Clamp(this.Opacity, 0.0f, 1.0f),
                        0,
                        this.origin,
                        1,
                        SpriteEffects.None,
                        MathHelper.Clamp(this.zIndex * 0.0001f, 0.0f, 1.0f));
                }
            }
        }
        #endregion

        #region Clicking processing
        /// <summary>
        /// Method where the state is validated and process when button display
        /// </summary>
        /// <param name="position">touch position</param>
        public Boolean CheckInput(Vector2 position, InputType type, int touchLocationId, out Boolean cancel)
        {
            // Becomes true only when the touch lands inside the hit area while the button is
            // enabled and visible, even if no handler is attached.
            Boolean hasInput = false;
            TouchEventArgs args = new TouchEventArgs(position);

            Rectangle clickBounds = this.Bounds;
            if (ClickBounds != Rectangle.Empty)
            {
                clickBounds = ClickBounds;
            }

            // A touch outside the hit area still matters: if it is the touch that pressed the
            // button, it is treated as a release, so sliding off the button deselects it.
            if (!clickBounds.Contains(position.ToPoint()))
            {
                // The touch id check keeps a second finger elsewhere on the screen from cancelling
                // a press made by another finger.
                if (this.enabled && this.Visible && this.Selected && this.touchLocationId == touchLocationId)
                {
                    this.touchLocationId = -1;
                    this.Selected = false;

                    if (this.Released != null)
                    {
                        // Released is raised here with a position outside the hit area, so
                        // handlers can't assume a release means a completed tap.
                        this.Released(this, args);
                    }
                }
            }
            else if (this.enabled && this.Visible)
            {
                hasInput = true;

                switch (type)
                {
                    case InputType.Moved:
                        if (this.Moved != null)
                        {
                            this.Moved(this, args);
                        }
                        break;
                    case InputType.Pressed:
                        // Records the pressing touch so that a later move outside the bounds by
                        // this same id triggers the release path above.
                        this.touchLocationId = touchLocationId;
                        this.Selected = true;

                        if (this.Pressed != null)
                        {
                            this.Pressed(this, args);
                        }
                        break;
                    case InputType.Released:
                        // A release inside the bounds clears the selection whichever touch id it
                        // carries, unlike the out-of-bounds path.
                        this.touchLocationId = -1;
                        this.Selected = false;

                        if (this.Released != null)
                        {
                            this.Released(this, args);
                        }
                        break;
                }
            }

            // Reports whatever the handlers left in args.Cancel; with no handler attached it stays
            // at the args' initial value.
            cancel = args.Cancel;
            return hasInput;
        }

        #endregion

        /// <summary>
        /// Grows the control to the given size and never shrinks it. For example, width 120 and
        /// height 40 with new text measuring 150×30 become 150×40.
        /// </summary>
        private void InitSize(int width, int height)
        {
            if (this.width < width)
            {
                this.width = width;
            }
            if (this.height < height)
            {
                this.height = height;
            }
        }

        /// <summary>
        /// Builds a new texture of the control's current size by filling its flat pixel buffer with
        /// repeated copies of the background's pixels in row-major order. The result is stored
        /// straight in the field, bypassing the Background setter, so InitSize is not called again.
        /// </summary>
        private void TileBackgroundImage(GraphicsDevice device)
        {
            //Init new texture
            Texture2D result = new Texture2D(device, width, height);

            //Create buffer to store data
            Color[] data = new Color[width * height];

            //Create buffer to store the background image data
            Color[] backgroundData = new Color[this.Background.Width * this.Background.Height];

            //Retrieve background image data
            this.Background.GetData<Color>(backgroundData);

            //Calculate the number to repeat
            int repeat = data.Length / backgroundData.Length;
            // size is the pixel count of one background copy, and remainder is what is left after
            // the whole copies. For example, a 200×100 target holds 20000 pixels and a 64×64
            // background holds 4096, giving 4 whole copies and a remainder of 3616.
            int size = backgroundData.Length;
            int remainder = data.Length % backgroundData.Length;

            int i = 0;
            for (; i < repeat; i++)
            {
                // Copy i starts at i·size, so in the example copies land at 0, 4096, 8192 and
                // 12288.
                Array.Copy(backgroundData, 0, data, i * size, size);
            }

            // After the loop i equals repeat, so this partial copy starts right after the last
            // whole copy (16384 in the example) and fills the last 3616 pixels exactly to the
            // buffer's end.
            Array.Copy(backgroundData, 0, data, i * size, remainder);

            //Set tiled data
            result.SetData<Color>(data);

            //Update background
            this.background = result;
        }
    }
}
