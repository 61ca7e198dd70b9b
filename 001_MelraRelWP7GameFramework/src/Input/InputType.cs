namespace MelraRel.WP7.GameFramework.Input
{
    /// <summary>
    /// The kind of touch input.
    /// </summary>
    public enum InputType { Moved, Pressed, Released }
}
