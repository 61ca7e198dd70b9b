namespace MelraRel.WP7.GameFramework.UI
{
    /// <summary>
    /// Whether a screen is the one that takes input.
    /// </summary>
    public enum ScreenState { Hidden, Active }
}
