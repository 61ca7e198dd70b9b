#region Using Statements
#region System
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
#endregion
#region XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
#endregion
#region Microsoft.Phone
using Microsoft.Phone.Tasks;
#endregion
#region MelraRel.WP7.GameFramework.Ext
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.Interface;
using MelraRel.WP7.GameFramework.XNA;
#endregion
#endregion

namespace MelraRel.WP7.GameFramework.UI
{
  /// <summary>
  /// Represents the base class for game screens.
  /// </summary>
  public abstract class GameScreen : Element, IInputable, Interface.IDrawable, Interface.IUpdateable
  {
    #region Constants
    #endregion

    #region Variables
    #region Dictionaries
    private Dictionary<string, Layer> layers = new Dictionary<string, Layer>();
    #endregion
    private ContentManager content;
    private bool isPopup = false;
    private bool enabled = true;
    private bool visible = true;
    private GestureType enabledGestures;
    private bool multiTouchEnabled = false;
    /// <summary>
    /// Id of the touch that pressed this screen; -1 means no touch is held.
    /// </summary>
    private int touchLocationId = -1;
    private ScreenManager _parent;
    /// <summary>
    /// Counts every AddLayer call and feeds the default layer names.
    /// </summary>
    private long layerCounter = 0;
    private ScreenState screenState = ScreenState.Hidden;
    private float opacity = 1.0f;
    private GameScreen navigateTo;
    private bool navigating = false;
    #endregion


    #region Events
    #region Input
    /// <summary>
    /// The event that occurs when the element has been moved.
    /// </summary>
    public event EventHandler<TouchEventArgs> Moved;
    /// <summary>
    /// The event that occurs when the element has been pressed.
    /// </summary>
    public event EventHandler<TouchEventArgs> Pressed;
    /// <summary>
    /// The event that occurs when the element has been released.
    /// </summary>
    public event EventHandler<TouchEventArgs> Released;
    #endregion

    /// <summary>
    /// The event that occurs when the visible property has changed.
    /// </summary>
    public event EventHandler<EventArgs> VisibleChanged;
    /// <summary>
    /// The event that occurs when the enabled property has changed.
    /// </summary>
    public event EventHandler<EventArgs> EnabledChanged;
    /// <summary>
    /// The event that occurs when the user has pressed the back key.
    /// </summary>
    public event EventHandler<CancelEventArgs> BackKeyPressed;
    #endregion

    #region Properties
    #region Public
    /// <summary>
    /// Gets or sets if the screen is a popup.
    /// </summary>
    public bool IsPopup
    {
      get { return isPopup; }
      internal set { isPopup = value; }
    }

    /// <summary>
    /// Gets or sets the state of the screen.
    /// </summary>
    public ScreenState ScreenState
    {
      get { return screenState; }
      internal set { screenState = value; }
    }

    /// <summary>
    /// Gets the content manager.
    /// </summary>
    public ContentManager Content
    {
      get { return content; }
      protected set { content = value; }
    }

    /// <summary>
    /// Gets or sets whether multi-touching is enabled on this element.
    /// </summary>
    public bool MultiTouchEnabled
    {
      get { return multiTouchEnabled; }
      set { multiTouchEnabled = value; }
    }
    /// <summary>
    /// Gets or sets whether the element is enabled.
    /// </summary>
    public bool Enabled
    {
      get { return enabled; }
      set
      {
        if (enabled != value)
        {
          enabled = value;
          if (EnabledChanged != null) { EnabledChanged(this, EventArgs.Empty); }
        }
      }
    }
    /// <summary>
    /// Gets or sets whether the element is visible.
    /// </summary>
    public bool Visible
    {
      get { return visible; }
      set
      {
        if (visible != value)
        {
          visible = value;
          if (VisibleChanged != null) { VisibleChanged(this, EventArgs.Empty); }
        }
      }
    }

    /// <summary>
    /// Gets or sets the opacity of the element.
    /// </summary>
    public float Opacity
    {
      get { return opacity; }
      set { opacity = value; }
    }

    /// <summary>
    /// Gets if the screen is the active screen.
    /// </summary>
    public bool IsActive
    {
      get { return screenState == UI.ScreenState.Active; }
    }

    /// <summary>
    /// Gets the input gestures this element should report.
    /// </summary>
    public GestureType EnabledGestures
    {
      get { return enabledGestures; }
      protected set { enabledGestures = value; }
    }

    /// <summary>
    /// Gets whether the element is receiving accelerometer updates.
    /// </summary>
    public bool AccelerometerEnabled { get; protected set; }

    /// <summary>
    /// Gets whether the element has been selected.
    /// </summary>
    public bool Selected { get; private set; }

    /// <summary>
    /// Gets the layers existing in this element.
    /// </summary>
    public Layer[] Layers
    {
      get { return layers.Values.ToArray(); }
    }

    public bool Navigating
    {
      get { return navigating; }
      internal set { navigating = value; }
    }
    #endregion
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the GameScreen class.
    /// </summary>
    protected GameScreen()
      : base()
    {
    }
    #endregion

    #region Methods
    #region Inherited Methods
    #region Element Methods
    /// <summary>
    /// This is called when the element should be initialized.
    /// </summary>
    public override void Initialize()
    {
      // Check to see if the element was already initialized.
      if (isInitialized)
      {
        // Ignore future initialization calls.
        return;
      }

      // The parent must be a ScreenManager. The screen takes its content manager and the full
      // viewport size from its game.
      _parent = Parent as ScreenManager;
      Content = _parent.Game.Content;
      this.width = _parent.Game.GraphicsDevice.Viewport.Width;
      this.height = _parent.Game.GraphicsDevice.Viewport.Height;

      // Call the base initialize.
      base.Initialize();

      // Initialize the elements we control.
      Layer[] initializeLayers = layers.Values.ToArray();
      // Iterates a snapshot, so a layer's Initialize can add or remove layers without breaking the
      // loop.
      foreach (Layer layer in initializeLayers)
      {
        layer.Initialize();
      }
    }
    #endregion

    #region IUpdateable Methods
    /// <summary>
    /// Allows the element to run logic such as updating the element or checking for input.
    /// </summary>
    /// <param name="elapsedTime">The amount of time that has elapsed since the last call</param>
    /// <param name="totalTime">The total amount of time that has elapsed since the game.</param>
    public virtual void Update(TimeSpan elapsedTime, TimeSpan totalTime)
    {
      // Polls the background loader each frame until content keyed by type name and screen name,
      // such as "MenuScreen_Main", is ready. Context must be an AEGame.
      if (!isAsyncLoaded)
      {
        if ((Context as AEGame).BackgroundContent.CheckLoaded(string.Format("{0}_{1}", GetType().Name, Name)))
        {
          isAsyncLoaded = true;
        }
      }

      // After Navigate(GameScreen), this screen stays until the target has loaded. It then removes
      // itself and skips its layers for this frame.
      if (navigateTo != null && navigateTo.IsLoaded)
      {
        ExitScreen();
        Dispose();
        return;
      }

      if (enabled)
      {
        // Layers update in ascending ZIndex from a snapshot, so a layer may add or remove layers
        // during its update.
        Layer[] allLayers = layers.Values.OrderBy(p => p.ZIndex).ToArray();
        foreach (Layer layer in allLayers)
        {
          layer.Update(elapsedTime, totalTime);
        }
      }
    }

    /// <summary>
    /// Checks for input which may effect this element or the elements it contains.
    /// </summary>
    /// <param name="input">The input state</param>
    public virtual void HandleInput(InputState input)
    {
      // Check to see if the screen is enabled and visible.
      if (enabled && visible)
      {
        // Get all the input state information for the player.
        input.Update(enabledGestures, AccelerometerEnabled);

        // The back key raises BackKeyPressed; the Cancel value that handlers set is not read here.
        if (input.IsNewButtonPress(Buttons.Back))
        {
          TriggerBackKeyPressedEvent(this, new CancelEventArgs(false));
        }

        // Go through each new touch in the touch state.
        foreach (TouchLocation touch in input.TouchState)
        {
          // Only reposition the touch for this frame.
          Vector2 position = Vector2.Transform(touch.Position,
            Matrix.Invert((Context as AEGame).GlobalMatrix));

          // position is in screen space: GlobalMatrix is inverted, so with a 2x scale a touch at
          // (400, 240) arrives as (200, 120). The cancel result of each touch is not used.
          bool cancel;
          // Touches in any other state, such as Invalid, are skipped.
          switch (touch.State)
          {
            case TouchLocationState.Moved:
              // If this input was used, we can move on to the next one.
              CheckInput(position, InputType.Moved, touch.Id, out cancel);
              break;
            case TouchLocationState.Pressed:
              // If this input was used, we can move on to the next one.
              CheckInput(position, InputType.Pressed, touch.Id, out cancel);
              break;
            case TouchLocationState.Released:
              // If this input was used, we can move on to the next one.
              CheckInput(position, InputType.Released, touch.Id, out cancel);
              break;
          }
        }
      }
    }

    /// <summary>
    /// This is called when the element should draw itself.
    /// </summary>
    /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
    /// <param name="elapsedTime">The amount of time that has elapsed since the last call</param>
    /// <param name="totalTime">The total amount of time that has elapsed since the game.</param>
    public virtual void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
    {
      // Ascending ZIndex, so higher layers draw after lower ones.
      if (visible)
      {
        // Sort the layers by them z-index and then draw each one in sort order.
        Layer[] allLayers = layers.Values.OrderBy(p => p.ZIndex).ToArray();
        foreach (Layer layer in allLayers)
        {
          layer.Draw(spriteBatch, elapsedTime, totalTime);
        }
      }
    }
    #endregion
    #region IInputable Methods
    /// <summary>
    /// Checks for input including touch, buttons, accelerometer or possibly other inputs.
    /// </summary>
    /// <param name="position">Position of the mouse</param>
    /// <returns>True if the element has been activated on; otherwise false.</returns>
    public bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel)
    {
      bool result = false;
      cancel = false;
      TouchEventArgs e = new TouchEventArgs(position);
      // Check to see if the turn is within the bounds.
      if (!Bounds.Contains(ExtensionMethods.ToPoint(position)))
      {
        // Touches outside the screen bounds report false and leave cancel false.
        return false;
      }

      // Make sure the element is enabled.
      if (enabled && visible)
      {
        // Only visible layers are checked, topmost first, and the first layer that reports true
        // stops the search.
        Layer[] allLayers = layers.Values.Where(p => p.Visible).OrderByDescending(p => p.ZIndex).ToArray();
        // Loop through each element and see if the element should 
        // be added or removed.
        foreach (Layer layer in allLayers)
        {
          // Check the input of the element.  If an element returns true,
          // true will be forwarded to the parent.  This is used so the
          // screens will not receive input from the controls behind the overlay.
          // This can be bypassed by setting the HandlesInput property to
          // false.  In addition, multiple elements which overlap can be
          // checked by ignoring the return type.  IsActive is used because
          // the Transitioning and Active states of the screen need to receive
          // input when possible.
          if (layer.CheckInput(position, type, touchLocationId, out cancel))
          {
            // Because the input was used, we should break out of the
            // loop to avoid any more inputs until the next update.
            result = true;
            break;
          }
        }
        // A layer that sets cancel keeps this screen's own touch events from firing.
        if (!cancel)
        {
          // Without multi-touch, only the touch that pressed the screen raises events, or any
          // touch while none is held. result is true whenever this check passes, even with no
          // handlers attached.
          if (multiTouchEnabled ||
              (this.touchLocationId == -1) ||
              this.touchLocationId == touchLocationId)
          {
            result = true;
            switch (type)
            {
              case InputType.Moved:
                if (Moved != null) { Moved(this, e); }
                break;
              case InputType.Pressed:
                // Pressed captures the touch id, and Released below frees it again.
                this.touchLocationId = touchLocationId;
                if (Pressed != null) { Pressed(this, e); }
                break;
              case InputType.Released:
                this.touchLocationId = -1;
                if (Released != null) { Released(this, e); }
                break;
            }
          }
        }
      }
      // The cancel passed back comes from e, replacing the value the layers reported.
      cancel = e.Cancel;
      return result;
    }
    #endregion
    #endregion

    /// <summary>
    /// Gets the layer with the matching name.
    /// </summary>
    /// <param name="name">The name of the layer</param>
    /// <returns>The layer if one with the matching name could be found; otherwise null.</returns>
    public Layer GetLayer(string name)
    {
      // An unknown name gives null rather than an exception.
      if (layers.ContainsKey(name))
        return layers[name];
      return null;
    }

    /// <summary>
    /// Checks to see if a layer with the matching name exists.
    /// </summary>
    /// <param name="name">The name to match</param>
    /// <returns>True if a layer with the matching name exists; otherwise false.</returns>
    public bool HasLayer(string name)
    {
      return layers.ContainsKey(name);
    }

    /// <summary>
    /// Adds a layer to this Game Screen.
    /// </summary>
    /// <param name="layer">The layer to add</param>
    public void AddLayer(Layer layer)
    {
      // The counter rises on every add, named or not: a third, unnamed layer becomes "Layer3".
      layerCounter++;
      // Parent and Context are set before Initialize, so the layer can reach them while
      // initializing.
      layer.Parent = this;
      layer.Context = this.Context;
      if (string.IsNullOrEmpty(layer.Name))
      {
        layer.Name = string.Format("Layer{0}", layerCounter);
      }
      layer.Initialize();
      // A layer with an existing name replaces the old entry. The key is fixed here, so renaming a
      // layer later does not move it.
      layers[layer.Name] = layer;
    }

    /// <summary>
    /// Removes the layer with the matching name.
    /// </summary>
    /// <param name="name">The name that should be matched</param>
    public void RemoveLayer(string name)
    {
      // Unknown names are ignored.
      if (!layers.ContainsKey(name))
        return;
      layers.Remove(name);      
    }

    /// <summary>
    /// Removes a layer from this Game Screen.
    /// </summary>
    /// <param name="layer">The layer to remove</param>
    public void RemoveLayer(Layer layer)
    {
      if (!layers.ContainsValue(layer))
        return;
      // Matches by Equals and removes only the first key that holds the layer.
      layers.Remove(layers.Where(p => p.Value.Equals(layer)).First().Key);
    }

    /// <summary>
    /// Clears the layers from the game screen.
    /// </summary>
    public void Clear()
    {
      // Layers are only dropped from the dictionary; nothing else is done to them.
      layers.Clear();
    }

    ///<summary>
    /// Removes the current Game Screen.
    ///</summary>
    public void ExitScreen()
    {
      // Remove the current game screen.
      _parent.RemoveScreen(Name);
      // Nuke myself refresh my resources.
      Dispose();
    }

    ///<summary>
    ///Goes to the web browser and navigates to the specified URI.
    ///</summary>
    ///<param name="target">The location you  want to navigate to</param>
    public void Navigate(Uri target)
    {
      if (navigating)
        return;
      // The flag is set before Show and never reset here, so later Navigate calls on this screen
      // return at once. Exceptions from Show are swallowed.
      navigating = true;
      WebBrowserTask wbTask = new WebBrowserTask();
      wbTask.URL = target.AbsoluteUri;
      try
      {
        wbTask.Show();
      }
      catch
      {
      }
    }

    ///<summary>
    ///Adds a new GameScreen to the current ScreenManager.
    ///<param name="target">The GameScreen to navigate to</param>
    ///</summary>
    public void Navigate(GameScreen target)
    {
      // Ignored while a navigation is pending on this screen.
      if (navigating)
        return;
      (Parent as ScreenManager).AddScreen(target);
      // Update exits and disposes this screen once the target reports IsLoaded.
      navigateTo = target;
      navigating = true;
      AEGame game = Context as AEGame;
      // Ads refresh on each screen navigation when enabled; Context must be an AEGame.
      if (game.AdEnabled)
        game.AdRefresh();
    }

    /// <summary>
    /// Adds a popup game, using its current z-index to the current ScreenManager.
    /// </summary>
    /// <param name="target">The GameScreen</param>
    public void Popup(GameScreen target)
    {
      target.IsPopup = true;
      // int.MaxValue is the highest z-index a screen can take.
      target.ZIndex = int.MaxValue;
      (Parent as ScreenManager).AddScreen(target);
    }

    /// <summary>
    /// Adds a popup game at a specified z-index to the current ScreenManager.
    /// </summary>
    /// <param name="target">The GameScreen</param>
    /// <param name="zIndex">The z-index to set the GameScreen to</param>
    public void Popup(GameScreen target, int zIndex)
    {
      target.IsPopup = true;
      target.ZIndex = zIndex;
      (Parent as ScreenManager).AddScreen(target);
    }

    /// <summary>
    /// Triggers the BackKeyPressed event when the user presses the back key on their device.
    /// </summary>
    /// <param name="e">The event arguments</param>
    internal void TriggerBackKeyPressedEvent(object sender, CancelEventArgs e)
    {
      if (BackKeyPressed != null)
      {
        // The sender argument is not used; this screen is always passed as sender.
        BackKeyPressed(this, e);
      }
    }
    #endregion
  }
}
