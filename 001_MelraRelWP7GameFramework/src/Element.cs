/*
 * Base for scene objects that carry position, size, origin, scale, rotation and draw order, and
 * that load and release content through the owning game's BackgroundContent. The Load, LoadSync,
 * UnLoad and Get helpers reach that store by casting Context to AEGame. Overloads without a group
 * name build one from the runtime type name and Name, so each named element has its own group.
 * Initialize marks the element initialized and then calls LoadContent. Subclasses override
 * LoadContent and chain to base so the synchronous-load flag gets set.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;

namespace MelraRel.WP7.GameFramework
{
	public abstract class Element : IDisposable
	{
		// Does this element is initialized?
		protected bool isInitialized;
		// Does this element content is loaded?
		protected bool isSyncLoaded;
		protected bool isAsyncLoaded;
		// Default with and height
		protected int width, height;
		protected float scale = 1f;
		protected Vector2 origin = Vector2.Zero;
		protected float rotation;
		protected int zIndex;

		/// <summary>
		/// Context must hold an AEGame for the content helpers below; with any other type the
		/// as-cast yields null and the call throws NullReferenceException.
		/// </summary>
		public object Context { get; internal set; }
		public object Parent { get; internal set; }
		public string Name { get; set; }

		/// <summary>The position origin.</summary>
		public Vector2 Origin
		{
			get { return this.origin; }
			set { this.origin = value; }
		}
		public int ZIndex
		{
			get { return this.zIndex; }
			set { this.zIndex = value; }
		}

		/// <summary>
		/// The position
		/// </summary>
		public Vector2 Position { get; set; }

		/// <summary>
		/// Width
		/// </summary>
		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				// SizeChanged fires only on a real change, so setting the same width twice raises
				// it once; code that writes the width field directly raises nothing.
				if (this.width != value)
				{
					this.width = value;
					if (SizeChanged != null)
						this.SizeChanged(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Height
		/// </summary>
		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				if (this.height != value)
				{
					this.height = value;
					if (SizeChanged != null)
						this.SizeChanged(this, EventArgs.Empty);
				}
			}
		}
        public Rectangle Bounds
        {
            // The vector handed to ToRectangle is Position minus origin, e.g. (100,50) - (10,5) =
            // (90,45); neither scale nor rotation enters this calculation.
            get { return (this.Position - origin).ToRectangle(Width, Height); }
        }

		/// <summary>
		/// The scale factor.
		/// </summary>
		public float Scale
		{
			get { return this.scale; }
			set
			{
				this.scale = value;
			}
		}
		public float Rotation
		{
			get { return this.rotation; }
			set { this.rotation = value; }
		}

		public bool IsLoaded
		{
			// True only when both the synchronous and asynchronous load flags are set; LoadContent
			// here sets only the synchronous one.
			get { return isAsyncLoaded && isSyncLoaded; }
		}

		public event System.EventHandler<System.EventArgs> SizeChanged;
		public event System.EventHandler<System.EventArgs> Disposed;

		/// <summary>
		/// Initialize this element.
		/// </summary>
		public virtual void Initialize()
		{
			// The flag is set before LoadContent runs, so overrides already see the element as
			// initialized.
			isInitialized = true;
			LoadContent();
		}

		/// <summary>
		/// Load the content of this element.
		/// For XNA use only.
		/// </summary>
		protected virtual void LoadContent()
		{
			isSyncLoaded = true;
		}
		public void Load<T>(string group, string key, string path)
		{
            (this.Context as AEGame).BackgroundContent.Load<T>(group, key, path);
		}
		/// <summary>
		/// The group is "{type name}_{Name}", e.g. an InputBox named "login" uses "InputBox_login";
		/// two elements of one type with the same Name share a group.
		/// </summary>
		public void Load<T>(string key, string path)
		{
			(this.Context as AEGame).BackgroundContent.Load<T>(string.Format("{0}_{1}", this.GetType().Name, this.Name), key, path);
		}
        public T LoadSync<T>(string group, string key, string path)
        {
            return (this.Context as AEGame).BackgroundContent.LoadSync<T>(group, key, path);
        }
        public T LoadSync<T>(string key, string path)
        {
            return (this.Context as AEGame).BackgroundContent.LoadSync<T>(string.Format("{0}_{1}", this.GetType().Name, this.Name), key, path);
        }
        public void UnLoad(string group, string key)
        {
            (this.Context as AEGame).BackgroundContent.UnLoad(group, key);
        }
        /// <summary>
        /// With isGroup true the argument names a whole group to release; otherwise it is a key
        /// inside this element's type-and-name group.
        /// </summary>
        public void UnLoad(string keyOrGroup, bool isGroup)
        {
            if (isGroup)
                (this.Context as AEGame).BackgroundContent.UnLoad(keyOrGroup);
            else
                (this.Context as AEGame).BackgroundContent.UnLoad(string.Format("{0}_{1}", this.GetType().Name, this.Name), keyOrGroup);
        }
        /// <summary>
        /// Releases this element's entire type-and-name group at once.
        /// </summary>
        public void UnLoad()
        {
            (this.Context as AEGame).BackgroundContent.UnLoad(string.Format("{0}_{1}", this.GetType().Name, this.Name));
        }
       
        public T Get<T>(string group, string key)
        {
            return (this.Context as AEGame).BackgroundContent.Get<T>(group, key);
        }
        public T Get<T>(string key)
        {
            return (this.Context as AEGame).BackgroundContent.Get<T>(string.Format("{0}_{1}", this.GetType().Name, this.Name), key);
        }

		/// <summary>
		/// Only raises Disposed; it does not call UnLoad or UnloadContent itself.
		/// </summary>
		public void Dispose()
		{
			if (this.Disposed != null)
				this.Disposed(this, EventArgs.Empty);
		}

		public virtual void UnloadContent()
		{
		}
	}
}
