/*
 * Holds named child Elements that fill the parent GameScreen, and passes update, draw and touch
 * input on to them. The children are kept in a dictionary by name, plus three lists sorted by
 * interface that AddChild rebuilds and RemoveChild trims. Update and Draw go through the children
 * in ascending ZIndex order. CheckInput goes in descending order, so the topmost child is asked
 * first and the first one that handles the touch ends the search. Initialize needs Parent to be a
 * GameScreen, and from then on the layer's size follows the screen's size through SizeChanged.
 * Draw wraps all children in one SpriteBatch Begin/End pair, using the game's GlobalMatrix unless
 * GlobalMatrixDisabled is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.WP7.GameFramework.Interface;
using IDrawable = MelraRel.WP7.GameFramework.Interface.IDrawable;
using IUpdateable = MelraRel.WP7.GameFramework.Interface.IUpdateable;
using MelraRel.WP7.GameFramework.Input;

namespace MelraRel.WP7.GameFramework.UI
{
    public class Layer : Element, IInputable, IDrawable, IUpdateable
    {
        /// <summary>
        /// Keyed by Name; adding a child whose name is already used replaces the earlier entry.
        /// </summary>
        private Dictionary<string, Element> children = new Dictionary<string, Element>();
        /// <summary>
        /// This list and the two below are caches built from children, so each child appears in
        /// every list whose interface it implements.
        /// </summary>
        private List<IUpdateable> updateableChildren = new List<IUpdateable>();
        private List<IDrawable> drawableChildren = new List<IDrawable>();
        private List<IInputable> inputableChildren = new List<IInputable>();

        public event EventHandler<TouchEventArgs> Moved;
        public event EventHandler<TouchEventArgs> Pressed;
        public event EventHandler<TouchEventArgs> Released;

        public event EventHandler<EventArgs> VisibleChanged;
        public event EventHandler<EventArgs> EnabledChanged;

        private bool enabled = true;
        private bool visible = true;

        private float opacity = 1.0f;

        /// <summary>
        /// Can only be set by subclasses.
        /// </summary>
        private GestureType enabledGestures;

        private bool multiTouchEnabled = false;

        private GameScreen _parent;

        /// <summary>
        /// Goes up on every AddChild, including named children, and is never reset, so generated
        /// names keep counting upward even after Clear.
        /// </summary>
        private long childCounter = 0;

        /// <summary>
        /// リソースマネージャを取得する
        /// </summary>
        public ContentManager Content
        {
            get
            {
                // _parent is assigned in Initialize, so this can only be used after the layer has
                // been initialized.
                return _parent.Content;
            }
        }

        /// <summary>
        /// マルチタッチを有効にするかどうか。
        /// </summary>
        public bool MultiTouchEnabled
        {
            get { return multiTouchEnabled; }
            set { multiTouchEnabled = value; }
        }

        /// <summary>
        /// ユーザー操作を受け付けるかどうかの値。
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                // The event fires only on an actual change, so setting the same value again raises
                // nothing.
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// 表示フラグ
        /// </summary>
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (VisibleChanged != null) VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 描画の透明度を取得、設定する
        /// </summary>
        public float Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }

        /// <summary>
        /// 座標変換を無効化するかどうか
        /// </summary>
        public bool GlobalMatrixDisabled { get; set; }

        /// <summary>
        /// 指定のタッチパネル上のジェスチャーのみを返すようにセットするためのプロパティ。
        /// </summary>
        public GestureType EnabledGestures
        {
            get { return this.enabledGestures; }
            protected set
            {
                enabledGestures = value;
            }
        }

        /// <summary>
        /// 選択されているかどうかを取得します
        /// </summary>
        public bool Selected { get; private set; }

        /// <summary>
        /// からすべての子供を取得します。
        /// </summary>
        public Element[] Children
        {
            // Returns a snapshot; changing the array does not add or remove children.
            get { return children.Values.ToArray(); }
        }
        private int touchLocationId = -1;

        /// <summary>
        /// オブジェクトを初期化します。
        /// </summary>
        public override void Initialize()
        {
            // Returns early when already initialized, so the SizeChanged handler is not subscribed
            // twice.
            if (isInitialized) return;

            // Parent must be a GameScreen; otherwise _parent is null and the next line throws.
            _parent = (Parent as GameScreen);
            _parent.SizeChanged += new EventHandler<EventArgs>(Parent_SizeChanged);
            // Called directly once so the layer takes the current screen size before any resize
            // happens.
            Parent_SizeChanged(this, EventArgs.Empty);

            base.Initialize();

            //子クラスも初期化
            var elements = children.Values.ToArray();
            // Iterating a snapshot lets a child's Initialize add or remove children without
            // breaking the loop.
            foreach (var child in elements) child.Initialize();
        }

        /// <summary>
        /// ゲームスクリーンサイズ変更イベントです。
        /// </summary>
        private void Parent_SizeChanged(object sender, EventArgs e)
        {
            width = _parent.Width;
            height = _parent.Height;
        }

        /// <summary>
        /// レイヤーの更新処理。
        /// </summary>
        public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // The load key is the type name and Name joined by an underscore, for example
            // "TitleLayer_main" for a TitleLayer named "main".
            if (!isAsyncLoaded)
            {
                //非同期ロードが完了したかどうか
                if ((Context as AEGame).BackgroundContent.CheckLoaded(string.Format("{0}_{1}", GetType().Name, Name))) isAsyncLoaded = true;
            }
            // A disabled layer still checks async loading but does not update its children.
            if (enabled)
            {
                // OrderBy is stable, so children with equal ZIndex keep their list order; the
                // array copy lets a child's Update remove children safely.
                var elements = updateableChildren.OrderBy(p => p.ZIndex).ToArray();
                foreach (var child in elements)
                {
                    child.Update(elapsedTime, totalTime);
                }
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (visible)
            {
                var elements = drawableChildren.OrderBy(p => p.ZIndex).ToArray();
                // Without the global matrix, children are drawn in raw screen coordinates using
                // the default SpriteBatch settings.
                if (GlobalMatrixDisabled)
                {
                    spriteBatch.Begin();
                }
                else
                {
                    // Deferred mode draws the sprites in the order they are submitted, so the
                    // ZIndex sort decides what ends up on top.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Context as AEGame).GlobalMatrix);
                }

                foreach (var child in elements)
                {
                    child.Draw(spriteBatch, elapsedTime, totalTime);
                }

                spriteBatch.End();
            }
        }

        /// <summary>
        /// レイヤーを構成しているUiElemntの入力チェック
        /// </summary>
        public bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
        {
            bool result = false;
            cancel = false;

            // When the flag is set, the touch position is transformed by GlobalMatrix before the
            // bounds test and before it is passed to the children.
            if (GlobalMatrixDisabled)
            {
                position = Vector2.Transform(position, (Context as AEGame).GlobalMatrix);
            }

            // A touch outside Bounds returns false with cancel left false, and no child is asked.
            if (!Bounds.Contains(position.ToPoint())) return false;

            if (enabled && visible)
            {

                //UIElementの入力チェック
                var elements = inputableChildren.OrderByDescending(p => p.ZIndex).ToArray();
                foreach (var child in elements)
                {
                    if (child.CheckInput(position, type, touchLocationId, out cancel))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 子を取得する
        /// </summary>
        /// <param name="name">対象の子の名前</param>
        /// <returns></returns>
        public T GetChild<T>(string name)
        {
            if (HasChild(name))
            {
                // Casting through object lets T be any type; if the stored child is not a T, the
                // cast throws InvalidCastException.
                object child = children[name];
                return (T)child;
            }
            else
            {
                // An unknown name gives null for reference types instead of throwing.
                return default(T);
            }
        }
        public bool HasChild(string name)
        {
            return children.ContainsKey(name);
        }

        /// <summary>
        /// 子を追加する。
        /// </summary>
        public void AddChild(Element child)
        {
            childCounter++;

            child.Parent = this;
            child.Context = Context;
            // Example: a third added child of type Button with no name becomes "Button3".
            if (string.IsNullOrEmpty(child.Name)) child.Name = string.Format("{0}{1}", child.GetType().Name, childCounter);
            // The child is initialized before it goes into the lists, so it never updates, draws
            // or takes input uninitialized.
            child.Initialize();

            children[child.Name] = child;

            // The lists are rebuilt from the dictionary, which drops any entry that a same-named
            // child replaced.
            drawableChildren.Clear();
            updateableChildren.Clear();
            inputableChildren.Clear();

            var elements = children.Values.ToArray();
            foreach (var e in elements)
            {
                var drawable = e as IDrawable;
                if (drawable != null)
                {
                    drawableChildren.Add(drawable);
                }

                var updateable = e as IUpdateable;
                if (updateable != null)
                {
                    updateableChildren.Add(updateable);
                }

                var inputable = e as IInputable;
                if (inputable != null)
                {
                    inputableChildren.Add(inputable);
                }
            }
        }

        /// <summary>
        /// 子を削除する。
        /// </summary>
        public void RemoveChild(string name)
        {
            // Removing an unknown name does nothing.
            if (!children.ContainsKey(name)) return;

            var child = children[name];

            var updateable = child as IUpdateable;
            if (updateable != null) updateableChildren.Remove(updateable);

            var drawable = child as IDrawable;
            if (drawable != null) drawableChildren.Remove(drawable);

            var inputable = child as IInputable;
            if (inputable != null) inputableChildren.Remove(inputable);

            children.Remove(name);
        }
        /// <summary>
        /// 子を削除する。
        /// </summary>
        public void RemoveChild(Element child)
        {
            // Searches the values one by one; the removal below then deletes the first key whose
            // value equals child.
            if (!children.ContainsValue(child)) return;

            var updateable = child as IUpdateable;
            if (updateable != null) updateableChildren.Remove(updateable);

            var drawable = child as IDrawable;
            if (drawable != null) drawableChildren.Remove(drawable);

            var inputable = child as IInputable;
            if (inputable != null) inputableChildren.Remove(inputable);

            children.Remove(children.Where(p => p.Value.Equals(child)).First().Key);
        }

        /// <summary>
        /// すべての子を削除する。
        /// </summary>
        public void Clear()
        {
            // Empties the dictionary and the three caches together so they stay consistent.
            updateableChildren.Clear();
            drawableChildren.Clear();
            inputableChildren.Clear();
            children.Clear();
        }
    }
}
