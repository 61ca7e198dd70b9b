namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// Called when a counted sound has played its count.
    /// </summary>
    public delegate void PlayEndCallback(string key);
}
