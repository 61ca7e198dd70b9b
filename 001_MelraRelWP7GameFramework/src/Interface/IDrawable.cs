using System;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.WP7.GameFramework.Interface
{
    /// <summary>
    /// An element that draws itself.
    /// </summary>
    public interface IDrawable
    {
        int ZIndex { get; }
        void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime);
    }
}
