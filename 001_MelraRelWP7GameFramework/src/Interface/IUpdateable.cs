using System;

namespace MelraRel.WP7.GameFramework.Interface
{
    /// <summary>
    /// An element that updates itself every frame.
    /// </summary>
    public interface IUpdateable
    {
        int ZIndex { get; }
        void Update(TimeSpan elapsedTime, TimeSpan totalTime);
    }
}
