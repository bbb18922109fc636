using UnityEngine;

/// <summary>
/// Position helpers for UI transforms.
/// </summary>
public static class TransformExtension
{
    /// <summary>
    /// The position of InTrans in the local space of InCanvas, so effects placed directly under
    /// the canvas start where InTrans is.
    /// </summary>
    public static Vector3 TransformToCanvasLocalPosition(this Transform InTrans, Canvas InCanvas)
    {
        if (null == InCanvas)
        {
            return InTrans.position;
        }
        return InCanvas.transform.InverseTransformPoint(InTrans.position);
    }
}
