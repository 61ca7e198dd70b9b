/*
 * Carries a touch position plus the Cancel flag from CancelEventArgs; Empty builds a new instance
 * at the origin on each call, so changes to it never reach other callers.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace MelraRel.WP7.GameFramework
{
    public class TouchEventArgs : CancelEventArgs
    {
        public static TouchEventArgs Empty
        {
            get
            {
                return new TouchEventArgs(Vector2.Zero);
            }
        }
        public Vector2 Position { get; set; }

        public TouchEventArgs(Vector2 position)
        {
            Position = position;
        }
    }
}
