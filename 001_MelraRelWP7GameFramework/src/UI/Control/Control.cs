/*
 * Base for drawable UI controls, adding visibility with a change event, an opacity value and
 * access to the parent Layer's content manager. Draw does nothing here and is meant for subclasses
 * to override.
 */
using System;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using MelraRel.WP7.GameFramework.Interface;
using IDrawable = MelraRel.WP7.GameFramework.Interface.IDrawable;
using MelraRel.WP7.GameFramework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MelraRel.WP7.GameFramework.UI.Control
{
	/// <summary>
	/// Base class for control.
	/// </summary>
    public abstract class Control : Element, IDrawable
	{
		private bool visible = true;
		private float opacity = 1f;
        public ContentManager Content
        {
            // Parent must be a Layer; otherwise the as-cast yields null and reading Content
            // throws.
            get { return (Parent as Layer).Content; }
        }
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                // VisibleChanged fires only when the value actually changes.
                if (this.visible != value)
                {
                    this.visible = value;
                    if (this.VisibleChanged != null)
                        this.VisibleChanged(this, EventArgs.Empty);
                }
            }
        }
        public float Opacity
        {
            get { return this.opacity; }
            set
            {
                // Not clamped here; InputBox clamps it to 0..1 each time it draws.
                this.opacity = value;
            }
        }
        public event EventHandler<EventArgs> VisibleChanged;
        public virtual void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
        }
    }
}
