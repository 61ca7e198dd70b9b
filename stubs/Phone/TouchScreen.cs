// Stand-in for the phone's touch screen: MonoGame's DesktopGL does not turn the mouse into
// touches, so this component hands the left button on to TouchPanel as touch 1 (pressed, moved
// while held, released), where EnableMouseTouchPoint and EnableMouseGestures apply as usual.
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Phone.Shell
{
    public class TouchScreen : GameComponent
    {
        private static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });
        private MouseState last;

        public TouchScreen(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed, wasDown = last.LeftButton == ButtonState.Pressed;
            if (down && !wasDown) Touch(TouchLocationState.Pressed, mouse.Position.ToVector2());
            else if (down && mouse.Position != last.Position) Touch(TouchLocationState.Moved, mouse.Position.ToVector2());
            else if (!down && wasDown) Touch(TouchLocationState.Released, mouse.Position.ToVector2());
            last = mouse;
        }

        /// <summary>Hands one event of touch 1 on to the touch panel.</summary>
        internal static void Touch(TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, new object[] { 1, state, position, true });
        }
    }
}
