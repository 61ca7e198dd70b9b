namespace MelraRel.WP7.GameFramework.UI.Control
{
    /// <summary>
    /// Where a control places its text or content.
    /// </summary>
    public enum AlignmentType { Left, Center, Right, TopLeft, TopMiddle, TopRight, BottomLeft, BottomMiddle, BottomRight }
}
