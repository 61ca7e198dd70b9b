using System;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// The one random number generator the game shares.
    /// </summary>
    public static class RandomManager
    {
        public static Random Current { get; } = new Random();
    }
}
