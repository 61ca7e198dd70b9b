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
            if (down && !wasDown) Touch(TouchLocationState.Pressed, mouse);
            else if (down && mouse.Position != last.Position) Touch(TouchLocationState.Moved, mouse);
            else if (!down && wasDown) Touch(TouchLocationState.Released, mouse);
            last = mouse;
        }

        private static void Touch(TouchLocationState state, MouseState mouse)
        {
            addEvent.Invoke(null, new object[] { 1, state, mouse.Position.ToVector2(), true });
        }
    }
}
