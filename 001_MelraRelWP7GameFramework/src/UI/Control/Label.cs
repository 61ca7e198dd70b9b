/*
 * Draws one line of text inside a box whose size only grows to fit its text, its font and an
 * optional background texture. The Text, Font and Background setters measure what they receive and
 * pass that size to InitSize, so a label keeps the largest size it has been given. LoadContent
 * supplies a default font when none was set, and that assignment measures any text already stored.
 * Draw places the text in the padded box by Alignment, drawing shadow and stroke copies before the
 * main text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.WP7.GameFramework.Core;
using MelraRel.WP7.GameFramework.Interface;

namespace MelraRel.WP7.GameFramework.UI.Control
{
    public class Label : Control
    {
        /// <summary>
        /// Cached result of the last measurement by the Text or Font setter. Draw reads this value
        /// and does not measure again, so it always reflects the font that was current when it was
        /// measured.
        /// </summary>
        private Vector2 textSize;
        private SpriteFont font;
        private Texture2D background;
        private string text;
        private Color textStrokeColor;
        private float textStrokeWidth;
        private Color textShadowColor;
        private float textShadowWidth;
        private AlignmentType alignment;

        #region Properties
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                // Measuring needs both a font and text. If Text is set before any font, the Font
                // setter or LoadContent measures it later. Setting null keeps the old textSize and
                // the old control size.
                if (Font != null && value != null)
                {
                    textSize = Font.MeasureString(value);
                    InitSize((int)textSize.X, (int)textSize.Y);
                }
            }
        }
        public SpriteFont Font
        {
            get { return this.font; }
            set
            {
                this.font = value;
                // Mirrors the Text setter, so the text ends up measured whichever of the two is
                // assigned first. Empty text is skipped and leaves the size unchanged.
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
        public Texture2D Background
        {
            get { return this.background; }
            set
            {
                this.background = value;
                // Grows the control to at least the texture's size. A texture smaller than the
                // text never shrinks it, and null only removes the background.
                if (value != null)
                    InitSize(value.Width, value.Height);
            }
        }
        /// <summary>
        /// When true, Draw fits the texture into a destination rectangle of width*scale by
        /// height*scale. When false, the texture is drawn at its own pixel size multiplied by
        /// scale.
        /// </summary>
        public bool TileBackground { get; set; }
        public AlignmentType Alignment
        {
            get { return alignment; }
            set { this.alignment = value; }
        }
        /// <summary>
        /// Write-only shortcut that sets all four sides to one value. Read the individual side
        /// properties to get the values back.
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
        #endregion

        #region Constructor

        public Label()
            : base()
        { }

        #endregion

        #region LoadContent
        protected override void LoadContent()
        {
            // The "as" cast gives null when Context is not an AEGame, and reading DefaultFont from
            // that null throws. So Context must be that type whenever no font was set beforehand.
            // Assigning through the Font property also measures any text already stored.
            if (Context != null && Font == null)
                Font = (Context as AEGame).DefaultFont;
            base.LoadContent();
        }
        #endregion

        #region Draw
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (Visible)
            {
                // Every draw call here uses layer depth zIndex / 10000, clamped to 0..1. For
                // example, zIndex 2500 gives 0.25, and every zIndex of 10000 or more shares depth
                // 1. Opacity is clamped the same way before it scales the tint.
                if (this.Background != null)
                {
                    // For example, width 200, height 40 and scale 1.5 give a 300 by 60 destination
                    // rectangle, whatever size the texture itself is.
                    if (TileBackground)
                        spriteBatch.Draw(this.Background
                            , this.Position.ToRectangle((int)(width * scale), (int)(height * scale))
                            , new Rectangle?(this.Background.Bounds)
                            , Microsoft.Xna.Framework.Color.White * MathHelper.Clamp(Opacity, 0, 1)
                            , rotation
                            , origin
                            , SpriteEffects.None
                            , MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                    else
                        spriteBatch.Draw(this.Background
                            , Position
                            , new Rectangle?(this.Background.Bounds)
                            , Microsoft.Xna.Framework.Color.White * MathHelper.Clamp(Opacity, 0, 1)
                            , rotation
                            , origin
                            , scale
                            , SpriteEffects.None
                            , MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                }
                // Text is always drawn at scale 1 and rotation 0. Only the background follows the
                // control's scale and rotation.
                if (!string.IsNullOrEmpty(text) && font != null)
                {
                    Vector2 textPosition = Vector2.Zero;
                    // Alignment works inside the size minus padding, a canvas that starts at the
                    // left and top padding. For example, height 60 with 5 top and 5 bottom padding
                    // gives a canvas height of 50, so 20-high text is centred at Y = 5 + 15 = 20.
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
                            // When the text is wider than the canvas, X becomes negative. For
                            // example, canvas width 80 and text width 100 give −20, so the text
                            // starts 20 px left of the left padding.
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
                        // Any other alignment value centres the text on both axes, the same as
                        // Center.
                        default:
                            textPosition = (canvasSize - textSize) / 2;
                            break;
                    }
                    // The padding offset is added after the switch, so every alignment case is
                    // computed from the canvas origin at 0,0.
                    textPosition += new Vector2(PaddingLeft, PaddingTop);
                    if (textShadowWidth > 0)
                    {
                        // sin(45°) ≈ 0.707, so a shadow width of 4 moves the shadow about 2.83 px
                        // right and 2.83 px down, which is 4 px along the diagonal.
                        float offset = (float)(textShadowWidth * Math.Sin(MathHelper.PiOver4));
                        spriteBatch.DrawString(font, text, Position + textPosition + new Vector2(offset, offset)
                            , textShadowColor * MathHelper.Clamp(Opacity, 0, 1)
                            , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                    }
                    // Four copies are offset by the stroke width to the left, right, up and down.
                    // They use the same layer depth as the main text and are issued before it.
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
                    // Draws the main text last, in the Color property, which defaults to black.
                    spriteBatch.DrawString(font, text, Position + textPosition
                        , color * MathHelper.Clamp(Opacity, 0, 1)
                        , 0, origin, 1f, SpriteEffects.None, MathHelper.Clamp(zIndex * 0.0001f, 0, 1));
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only grows the size. A label 120 wide that is given text measuring 80 stays 120 wide, so
        /// shorter text or a smaller texture never shrinks the control.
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
        private Color color = Color.Black;
        #endregion
    }
}
