using System;

namespace MelraRel.WP7.GameFramework.UI.Control
{
    /// <summary>
    /// How a message appears; the flags combine.
    /// </summary>
    [Flags]
    public enum MessageAnimation
    {
        Static = 1,
        Fade = 2,
        LeftToRight = 4,
        RightToLeft = 8,
        TopToBottom = 16,
        BottomToTop = 32,
        Breath = 64
    }
}
