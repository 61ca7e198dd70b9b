#region Using Statements
#region System
using System;
using System.Collections.Generic;
#endregion
#region MelraRel.WP7.GameFramework
using MelraRel.WP7.GameFramework.Interface;
#endregion
#region Microsoft.Xna.Framework
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
#endregion

namespace MelraRel.WP7.GameFramework.UI.Control
{
  /// <summary>
  /// Represents the Background element.
  /// </summary>
  public class Background : Control, Interface.IUpdateable
  {
    #region Variables
    #region Lists
    /// <summary>
    /// Scrolling tile positions carried between frames; Update rebuilds this list every frame it
    /// scrolls.
    /// </summary>
    private List<Vector2> positions = new List<Vector2>();
    /// <summary>
    /// Tiles that intersect the parent layer's bounds this frame. While scrolling, Draw reads only
    /// these, so nothing appears before the first Update.
    /// </summary>
    private List<Vector2> visiblePositions = new List<Vector2>();
    #endregion
    private Texture2D image;
    private bool enabled = true;
    #endregion

    #region Events
    /// <summary>
    /// The event that occurs when the enabled property has changed.
    /// </summary>
    public event EventHandler<EventArgs> EnabledChanged;
    #endregion

    #region Properties
    #region Public
    /// <summary>
    /// Gets or sets the background color of the element.
    /// </summary>
    public Color Color { get; set; }

    /// <summary>
    /// Gets or sets the image of the element.
    /// </summary>
    public Texture2D Image
    {
      get { return image; }
      // Width and height follow the texture size, so assigning null throws.
      set { image = value; width = value.Width; height = value.Height; }
    }
    /// <summary>
    /// Gets or sets whether the element is enabled.
    /// </summary>
    public bool Enabled
    {
      get { return enabled; }
      set
      {
        // EnabledChanged fires only on a real change, not on repeated assignment.
        if (enabled != value)
        {
          enabled = value;
          if (EnabledChanged != null) { EnabledChanged(this, EventArgs.Empty); }
        }
      }
    }
    /// <summary>
    /// Gets or sets the direction the background should scroll towards.
    /// </summary>
    public Vector2 Direction { get; set; }

    /// <summary>
    /// Gets or sets the speed the background should scroll.
    /// </summary>
    public float Speed { get; set; }
    #endregion
    #endregion

    #region Constructors
    /// <summary>
    /// Initialized an instance of the Background class.
    /// </summary>
    public Background()
      : base()
    {
    }
    #endregion

    #region Methods
    #region Inherited Methods
    #region IUpdateable Methods
    /// <summary>
    /// Allows the element to run logic such as updating the element or checking for input.
    /// </summary>
    /// <param name="elapsedTime">The amount of time that has elapsed since the last call</param>
    /// <param name="totalTime">The total amount of time that has elapsed since the game.</param>
    public void Update(TimeSpan elapsedTime, TimeSpan totalTime)
    {
      // Scrolling needs a nonzero Direction and Speed. Otherwise positions stay as they are and
      // Draw shows the image once at Position.
      if (enabled && Direction != Vector2.Zero && Speed != 0)
      {
        this.visiblePositions.Clear();

        // The parent must be a Layer; any other parent gives a null reference here.
        Rectangle bounds = (this.Parent as Layer).Bounds;
        // Collects the positions kept for the next frame; it replaces positions below.
        List<Vector2> remove = new List<Vector2>();
        for (int i = 0; i < positions.Count; i++)
        {
          // Movement is scaled by frame time: Speed 120 along (-1, 0) over 0.5 s moves a tile 60
          // pixels left.
          positions[i] += Speed * Direction * (float)elapsedTime.TotalSeconds;
          if (bounds.Intersects(ExtensionMethods.ToRectangle(positions[i], Width, Height)))
          {
            this.visiblePositions.Add(positions[i]);
          }
          else if ((((Direction.X > 0) && (positions[i].X > bounds.X + bounds.Width + this.origin.X)) ||
            ((Direction.X < 0) && (positions[i].X < bounds.X - this.origin.X))) ||
            (((Direction.Y > 0) && (positions[i].Y > bounds.Y + bounds.Height + this.origin.Y)) ||
            ((Direction.Y < 0) && (positions[i].Y < bounds.Y - this.origin.Y))))
          {
            // A tile past the bounds on the side it travels towards, beyond the origin margin, is
            // dropped. Visible tiles and tiles still approaching are kept.
            continue;
          }
          remove.Add(positions[i]);
        }

        positions = remove;
        int count = positions.Count;
        // With no tiles left, three are laid end to end from Position, behind it as it travels. A
        // 480x800 image moving along (0, 1) starts at Position, -(0, 800) and -(0, 1600).
        if (count == 0)
        {
          positions.Add(Position);
          positions.Add(Position - (new Vector2(width, height) * Direction));
          positions.Add(Position - (new Vector2(width, height) * Direction * 2));
        }
        else if (count < 3)
        {
          // Adds one tile per frame, a full tile behind the last kept one, until there are three
          // again.
          positions.Add(positions[count - 1] - (new Vector2(width, height) * Direction));
        }
      }
    }

    /// <summary>
    /// This is called when the element should draw itself.
    /// </summary>
    /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
    /// <param name="elapsedTime">The amount of time that has elapsed since the last call</param>
    /// <param name="totalTime">The total amount of time that has elapsed since the game.</param>
    public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
    {
      if (Visible)
      {
        // Each tile kept by the last Update is drawn at its own position.
        if (Direction != Vector2.Zero && Speed != 0)
        {
          foreach (Vector2 position in this.visiblePositions)
          {

            if (Image != null)
            {
              // Layer depth is zIndex / 10000 clamped to 0..1: zIndex 2500 gives 0.25, 10000 or
              // more gives 1, and negatives give 0. Opacity is clamped to 0..1 before it tints
              // white.
              spriteBatch.Draw(image, position, Image.Bounds,
              Color.White * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation,
              this.origin, scale, SpriteEffects.None,
              MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
            }
            else
            {
              // Without an image, a 1x1 texture made from Color is stretched over the tile.
              spriteBatch.Draw(this.Color.ToTexture2D(spriteBatch.GraphicsDevice, 1, 1), ExtensionMethods.ToRectangle(position, Width, Height), default(Rectangle?),
                Color.White * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin,
                SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
            }
          }
        }
        else
        {
          // Static case: drawn once at Position whether or not Enabled is set.
          if (Image != null)
          {
            spriteBatch.Draw(image, this.Position, Image.Bounds,
            Color.White * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation,
            this.origin, this.scale, SpriteEffects.None,
            MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
          }
          else
          {
            spriteBatch.Draw(this.Color.ToTexture2D(spriteBatch.GraphicsDevice, 1, 1), this.Bounds, default(Rectangle?),
              Color.White * MathHelper.Clamp(this.Opacity, 0f, 1f), this.rotation, this.origin,
              SpriteEffects.None, MathHelper.Clamp(this.zIndex * 0.0001f, 0f, 1f));
          }
        }
      }
    }
    #endregion
    #endregion
    #endregion
  }
}
