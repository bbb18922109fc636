/// <summary>
/// Values shared by the drag handlers of one scene.
/// </summary>
public class Constant
{
    /// <summary>
    /// Distance from the left to the right border of the dragged strip, measured by
    /// OnDragMonoHandler3 and used by AnchorMonoHander3.
    /// </summary>
    public static float total_width = 0f;
}
