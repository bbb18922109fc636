/*
 * At start, multiplies the local x position of the L and R rect transforms by size_power, if each
 * is assigned, and keeps their y and z unchanged.
 */
using UnityEngine;

public class AnchorMonoHander2 : MonoBehaviour
{
  public float speed;
  public RectTransform L;
  public RectTransform R;
  public float size_power;
  public float height;

  private void Start()
  {
    if (this.L != null)
      this.L.localPosition = new Vector3(this.L.localPosition.x * this.size_power, this.L.localPosition.y, this.L.localPosition.z);
    if (this.R == null)
      return;
    this.R.localPosition = new Vector3(this.R.localPosition.x * this.size_power, this.R.localPosition.y, this.R.localPosition.z);
  }
}
