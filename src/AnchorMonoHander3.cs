/*
 * Holds one carousel anchor's layout: its edge markers L and R, its neighbour anchors, the
 * per-frame speed its items read, and the remaining distances that ItemMonoHandler3 and
 * OnDragMonoHandler3 read and write.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnchorMonoHander3 : MonoBehaviour {

	public AnchorMonoHander3 anchor_L;
	public AnchorMonoHander3 anchor_R;
	public RectTransform L;
	public RectTransform R;
	public RectTransform anchor_run;
	public float speed;
	public float size_power;
	public float distance_left;
	public float distance_right;
	public float height;
	public bool inversion;
	public bool inversion_left;
	public bool inversion_right;
	// Use this for initialization
	void Start () {
		// Edges are widened by size_power before the distances are taken: with L at -100, R at 100
		// and size_power 1.5, they become -150 and 150.
		L.localPosition = new Vector3 (L.localPosition.x * size_power, L.localPosition.y, L.localPosition.z);
		R.localPosition = new Vector3 (R.localPosition.x * size_power, R.localPosition.y, R.localPosition.z);
		// Uses Constant.total_width, which OnDragMonoHandler3.Awake sets. With the edges above and
		// a total_width of 600, inversion_left puts anchor_run at -300 and inversion_right puts it
		// at 600.
		if (inversion_left) {
			anchor_run.localPosition = new Vector3 (R.localPosition.x - L.localPosition.x - Constant.total_width, anchor_run.localPosition.y, anchor_run.localPosition.z);
		}
		if (inversion_right) {
			anchor_run.localPosition = new Vector3 (Constant.total_width - R.localPosition.x - L.localPosition.x, anchor_run.localPosition.y, anchor_run.localPosition.z);
		}
		distance_left = -L.localPosition.x;
		distance_right = R.localPosition.x;
	}
}
