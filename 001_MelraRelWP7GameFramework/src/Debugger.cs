using Microsoft.Xna.Framework;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// The game's debugging component.
    /// </summary>
    public class Debugger : GameComponent
    {
        public Debugger(AEGame game) : base(game) { }
    }
}
