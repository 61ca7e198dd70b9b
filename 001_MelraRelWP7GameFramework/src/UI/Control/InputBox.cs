/*
 * A tappable text field that draws an optional background, a border and its text with optional
 * shadow and stroke, and opens the phone's on-screen keyboard on a press. The input dispatcher
 * calls CheckInput with each touch. A press inside enabled, visible bounds starts
 * Guide.BeginShowKeyboardInput, whose callback SetText checks the result against TextFilter and
 * assigns it through Text. The Text and Font setters measure the string into textSize, grow the
 * box when AutoResize is on, and raise TextChanged. Draw then places the text from that cached
 * size, the padding and Alignment.
 */
using System;
using System.Text.RegularExpressions;
using MelraRel.WP7.GameFramework.Interface;
using MelraRel.WP7.GameFramework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MelraRel.WP7.GameFramework.UI.Control
{
	public class InputBox : Control, IInputable
	{
		/// <summary>
		/// Cached measurement used by Draw for alignment; only the Text and Font setters refresh
		/// it.
		/// </summary>
		private Vector2 textSize;
		private bool enabled = true;
		private bool multiTouchEnabled;
        private SpriteFont font;
        private Texture2D background;
        private Color color = Color.Black;
        private string text;
        private Color textStrokeColor;
        private float textStrokeWidth;
        private Color textShadowColor;
        private float textShadowWidth;
        private int borderWidth;
        private Color borderColor = Color.Black;
        private AlignmentType alignment;

        public bool AutoResize
        {
            get;
            set;
        }
        public int MaxLength
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        public string Text
        {
            get { return this.text; }
            set
            {
                if (this.text != value)
                {
                    string lastText = this.text;
                    this.text = value;
					string newText = this.text;
                    // Only the measured string is cut to MaxLength; the stored text and the
                    // TextChanged values keep full length, e.g. 120 characters with MaxLength 100
                    // stores 120 and measures the first 100.
                    if (newText.Length > this.MaxLength)
						newText = newText.Substring(0, this.MaxLength);

                    if (this.Font != null)
					{
                        textSize = this.Font.MeasureString(newText);
						// With AutoResize the box only grows to fit the text (see InitSize).
						if (this.AutoResize)
							InitSize((int)textSize.X, (int)textSize.Y);
					}

                    if (this.TextChanged != null)
					{
                        this.TextChanged(this, new TextChangeEventArgs(lastText, this.text));
					}
                }
            }
        }
        public Color TextStrokeColor
        {
            get { return this.textStrokeColor; }
            set { this.textStrokeColor = value; }
        }
        public float TextStrokeWidth
        {
            get { return this.textStrokeWidth; }
            set { this.textStrokeWidth = value; }
        }
        public Color TextShadowColor
        {
            get { return this.textShadowColor; }
            set { this.textShadowColor = value; }
        }
        public float TextShadowWidth
        {
            get { return this.textShadowWidth; }
            set { this.textShadowWidth = value; }
        }
        public SpriteFont Font
        {
            get { return this.font; }
            set
            {
                this.font = value;
                // Remeasures existing text with the new font so textSize matches what Draw will
                // render.
                if (! string.IsNullOrEmpty(this.Text))
                {
                    this.textSize = value.MeasureString(this.Text);
                    if (this.AutoResize)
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
				// With AutoResize the box grows to at least the texture's pixel size.
				if (this.AutoResize)
					InitSize(value.Width, value.Height);
            }
        }

        /// <summary>
        /// Is Multi-Touch enabled?
        /// If this is set to false, only one control can be manupulated at a time.
        /// </summary>
        public bool MultiTouchEnabled
        {
            get { return multiTouchEnabled; }
            set
            {
            }
        }
        /// <summary>
        /// Is this control enabled?
        /// If set to false, the control does not response to input events,
        /// and all control views are set to draw in the disabled state
        /// if the views have defined a disabled style.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (this.EnabledChanged != null)
                        this.EnabledChanged(this, EventArgs.Empty);
                }
            }
        }
		public bool Selected
		{
			get;
			private set;
		}
		public AlignmentType Alignment
		{
			get { return this.alignment; }
			set { this.alignment = value; }
		}
		public int Padding
		{
			// Write-only shorthand that sets all four sides to the same value.
			set { this.PaddingLeft = this.PaddingRight = this.PaddingTop = this.PaddingBottom = value; }
		}
		public int PaddingLeft
		{
			get;
			set;
		}
		public int PaddingRight
		{
			get;
			set;
		}
		public int PaddingTop
		{
			get;
			set;
		}
		public int PaddingBottom
		{
			get;
			set;
		}
        public int BorderWidth
        {
            get { return this.borderWidth; }
            // Clamped to 0..10, e.g. 15 becomes 10 and -3 becomes 0; Draw only checks whether it
            // is above zero and draws one-pixel edges.
            set { this.borderWidth = (int)MathHelper.Clamp(value, 0, 10); }
        }
        public Color BorderColor
        {
            get { return this.borderColor; }
            set { this.borderColor = value; }
        }
		public string TextFilter
		{
			get;
			set;
		}

        public event EventHandler<TouchEventArgs> Moved;
        public event EventHandler<TouchEventArgs> Pressed;
        public event EventHandler<TouchEventArgs> Released;
        public event EventHandler<TextChangeEventArgs> TextChanged;
		public event EventHandler<EventArgs> EnabledChanged;

        public InputBox()
        {
            // Default size is 120x24 with a 100-character display limit.
            this.width = 120;
            this.height = 24;
            this.MaxLength = 100;
        }
		protected override void LoadContent()
		{
			// Without a Context there is no game to take a default font from, so Font stays as
			// set.
			if (this.Context != null)
			{
				// Assigning through the property also measures any text set before loading.
				if (this.Font == null)
					this.Font = (this.Context as AEGame).DefaultFont;
			}
			// Chains to base so isSyncLoaded is set.
			base.LoadContent();
		}
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (this.Visible)
            {
				// Layer depth is zIndex times 0.0001 clamped to 0..1, so zIndex 250 draws at 0.025
				// and anything from 10000 up lands at 1; every part of the control uses this same
				// depth.
				if (this.Background != null)
					spriteBatch.Draw(this.Background, this.Position, this.Background.Bounds, Color.White * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin, this.scale, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
                if (this.borderWidth > 0)
                {
                    // A 1x1 white texture tinted by borderColor is stretched into each edge
                    // rectangle taken from Bounds.
                    Texture2D texture = Color.White.ToTexture2D(spriteBatch.GraphicsDevice, 1, 1);
                    // left
                    spriteBatch.Draw(texture, new Rectangle(this.Bounds.Left, this.Bounds.Top, 1, this.Bounds.Height), null, borderColor * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
                    // top
                    spriteBatch.Draw(texture, new Rectangle(this.Bounds.Left, this.Bounds.Top, this.Bounds.Width, 1), null, borderColor * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
                    // bottom
                    spriteBatch.Draw(texture, new Rectangle(this.Bounds.Left, this.Bounds.Bottom - 1, this.Bounds.Width, 1), null, borderColor * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
                    // right
                    spriteBatch.Draw(texture, new Rectangle(this.Bounds.Right - 1, this.Bounds.Top, 1, this.Bounds.Height), null, borderColor * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
                }
                if (!string.IsNullOrEmpty(this.text) && this.font != null)
                {
					string newText = this.text;
                    if (newText.Length > this.MaxLength)
						newText = newText.Substring(0, this.MaxLength);

                    // Offsets are relative to Position. The content area is the size minus
                    // padding, starting at the left and top padding: 120x24 with padding 4 gives
                    // 112x16, and a 10-pixel-high text centred vertically sits at y = 4 + 3 = 7.
                    Vector2 textPosition = Vector2.Zero;
					Vector2 contentSize = new Vector2(this.width - PaddingLeft - PaddingRight, this.height - PaddingTop - PaddingBottom);

					// An alignment value not listed leaves the text at the top-left of the content
					// area.
					switch (this.alignment)
					{
						case AlignmentType.Left:
							textPosition = new Vector2(0, (contentSize.Y - this.textSize.Y) / 2);
							break;
						case AlignmentType.Center:
							textPosition = (contentSize - this.textSize) / 2;
							break;
						case AlignmentType.Right:
							textPosition = new Vector2(contentSize.X - this.textSize.X, (contentSize.Y - this.textSize.Y) / 2);
							break;
						case AlignmentType.TopLeft:
							textPosition = Vector2.Zero;
							break;
						case AlignmentType.TopMiddle:
							textPosition = new Vector2((contentSize.X - this.textSize.X) / 2, 0);
							break;
						case AlignmentType.TopRight:
							textPosition = new Vector2(contentSize.X - this.textSize.X, 0);
							break;
						case AlignmentType.BottomLeft:
							textPosition = new Vector2(0, contentSize.Y - this.textSize.Y);
							break;
						case AlignmentType.BottomMiddle:
							textPosition = new Vector2((contentSize.X - this.textSize.X) / 2, contentSize.Y - this.textSize.Y);
							break;
						case AlignmentType.BottomRight:
							textPosition = new Vector2(contentSize.X - this.textSize.X, contentSize.Y - this.textSize.Y);
							break;
					}
					// Padding is added after alignment, so every case is computed inside the
					// content area and then shifted into place.
					textPosition += new Vector2(this.PaddingLeft, this.PaddingTop);
					

					if (this.textShadowWidth > 0)
					{
						// Offsetting both axes by width times sin(45°) puts the shadow diagonally
						// at distance textShadowWidth: a width of 4 moves it about 2.83 pixels
						// right and down.
						float betaShadow = (float)(this.textShadowWidth * Math.Sin(MathHelper.PiOver4));
						spriteBatch.DrawString(this.font, newText, this.Position + textPosition + new Vector2(betaShadow, betaShadow), this.textShadowColor * MathHelper.Clamp(this.Opacity, 0f, 1f), 0f, this.origin, 1f, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
					}
					// The stroke is four copies shifted left, right, up and down by
					// textStrokeWidth, drawn before the main text at the same depth.
					if (this.textStrokeWidth > 0)
					{
						spriteBatch.DrawString(this.font, newText, this.Position + textPosition - new Vector2(this.textStrokeWidth, 0), this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0f, 1f), 0f, this.origin, 1f, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
						spriteBatch.DrawString(this.font, newText, this.Position + textPosition + new Vector2(this.textStrokeWidth, 0), this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0f, 1f), 0f, this.origin, 1f, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
						spriteBatch.DrawString(this.font, newText, this.Position + textPosition - new Vector2(0, this.textStrokeWidth), this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0f, 1f), 0f, this.origin, 1f, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
						spriteBatch.DrawString(this.font, newText, this.Position + textPosition + new Vector2(0, this.textStrokeWidth), this.textStrokeColor * MathHelper.Clamp(this.Opacity, 0f, 1f), 0f, this.origin, 1f, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
					}

					
					spriteBatch.DrawString(this.font, newText, this.Position + textPosition, this.color * MathHelper.Clamp(this.Opacity, 0f, 1f), 0f, this.origin, 1f, SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
                }
                else if (!string.IsNullOrEmpty(this.text))
                    throw new Exception("Text and Font must be set first.");
            }
        }

        /// <summary>
        /// Input hooks are checked during Update to find controls to pass the
        /// current touch panel state to.
        /// </summary>
		public bool CheckInput(Vector2 position, Input.InputType type, int touchLocationId, out bool cancel)
        {
			bool touched = false;
			// A touch outside the bounds clears Selected, so the box stays selected only until a
			// touch lands elsewhere.
			if (!this.Bounds.Contains(position.ToPoint()))
			{
				this.Selected = false;
				
			}
			else
			{
				// Disabled or hidden boxes report the touch as not taken.
				if (this.enabled && this.Visible)
				{
					touched = true;
					// Only a press opens the keyboard; moves and releases inside the bounds are
					// just reported as touched.
					switch (type)
					{
						case Input.InputType.Pressed:
							this.Selected = true;
							// Opens the keyboard prefilled with the full current text and passes
							// Name as the state object. The call returns at once, and the entered
							// text arrives later in SetText.
							Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One, this.Title, this.Description, this.text, new AsyncCallback(SetText), this.Name);
							break;
					}
				}
			}
			// Never asks the caller to stop dispatching; the return value alone says whether this
			// box took the touch.
			cancel = false;
			return touched;
        }

		/// <summary>
		/// Only ever enlarges: a 120x24 box fitting text measured 90x30 becomes 120x30. It writes
		/// the fields directly, so SizeChanged is not raised.
		/// </summary>
		private void InitSize(int width, int height)
		{
			if (this.width < width)
				this.width = width;
			if (this.height < height)
				this.height = height;
		}

		/// <summary>
		/// Keyboard callback, run when the user closes the on-screen keyboard.
		/// </summary>
		private void SetText(IAsyncResult result)
		{
			string fromKeyboard = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(result);
			// A null or empty result leaves the text as it was, so the box cannot be cleared from
			// the keyboard.
			if (!string.IsNullOrEmpty(fromKeyboard))
			{
				if (!string.IsNullOrEmpty(this.TextFilter))
				{
					// IsMatch succeeds if the pattern matches anywhere in the input, so a filter
					// such as \d accepts "a1". A filter needs ^ and $ to test the whole string,
					// and non-matching input is dropped without any event.
					Regex pattern = new Regex(TextFilter);
					if (pattern.IsMatch(fromKeyboard))
					{
						this.Text = fromKeyboard;
					}
				}
				else
				{
					this.Text = fromKeyboard;
				}
			}
		}
    }
}
