using Microsoft.Xna.Framework;
using MelraRel.WP7.GameFramework.Input;

namespace MelraRel.WP7.GameFramework.Interface
{
    /// <summary>
    /// An element that takes touch input.
    /// </summary>
    public interface IInputable
    {
        int ZIndex { get; }
        bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel);
    }
}
