/*
 * Moves items horizontally within the L..R span of their parent AnchorMonoHander2 and vertically
 * by a fraction of its height. Each reset eases the item back to the anchor centre over 0.1 s from
 * Update. The item reads its anchor's shared speed, and its X reset also writes that speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemMonoHandler2 : MonoBehaviour {
	AnchorMonoHander2 anchor_root;
	RectTransform rect;
	public int debug_id;

	bool reset_y;
	float reset_height;
	float timer_y;

	bool reset_x;

	float reset_width;

	float timer_x;

	void Start () {
		anchor_root = transform.parent.GetComponent<AnchorMonoHander2> ();
		rect = transform as RectTransform;
		// Scales the item once by the parent anchor's size_power.
		rect.localScale = new Vector3 (rect.localScale.x * anchor_root.size_power, rect.localScale.y * anchor_root.size_power, rect.localScale.z);
	}

	void Update () {
		if (reset_x == true) {
			timer_x += Time.deltaTime;
			// Writes this frame's step into the anchor's shared speed, which every item under that
			// anchor reads in OnMoveX.
			anchor_root.speed = reset_width * Time.deltaTime;
			OnMoveX ();
			// After 0.1 s, clamping and frame steps may leave a small offset, so the item snaps
			// exactly to the centre.
			if (timer_x >= 0.1f) {
				reset_x = false;
				reset_width = 0;
				timer_x = 0;
				rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
			}
		}
		if (reset_y == true) {
			timer_y += Time.deltaTime;
			float y = rect.localPosition.y + this.reset_height * Time.deltaTime;
			OnMoveY (y);
			if (timer_y >= 0.1f) {
				reset_y = false;
				reset_height = 0;
				timer_y = 0;
				rect.localPosition = new Vector3 (0, 0, rect.localPosition.z);
			}
		}
	}

	public void OnMoveY(float y) {
		rect.localPosition = new Vector3 (rect.localPosition.x, y, rect.localPosition.z);
	}
	public void OnMoveYByRadio(float radio) {
		// radio 0.25 with a height of 80 puts the item at y 20.
		float y = anchor_root.height * radio;
		rect.localPosition = new Vector3 (rect.localPosition.x, y, rect.localPosition.z);
	}

	public void ResetY() {
		if (EqualZero (rect.localPosition.y) == false) {
			// The speed needed to reach 0 in 0.1 s: an offset of 30 gives -300 per second.
			reset_height = (0f - rect.localPosition.y) / 0.1f;
			timer_y = 0f;
			reset_y = true;
		}
	}
	bool EqualZero(float f) {
		// Counts as zero only inside the smallest float range around zero, so any real offset
		// starts the ease.
		if (f >= -0.000000000000000000000000000000000000000000001f && f <= float.Epsilon) {
			return true;
		}
		return false;
	}
	public void ResetAtOnce() {
		rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
	}
	public void ResetX() {
		if (EqualZero (rect.localPosition.x) == false) {
			reset_width = (0f - rect.localPosition.x) / 0.1f;
			timer_x = 0f;
			reset_x = true;
		}
	}

	public void OnMoveX() {
		float speed = anchor_root.speed;
		float pos_x = rect.localPosition.x + speed;
		// The new x is clamped to the anchor's edge markers.
		if (pos_x <= anchor_root.L.localPosition.x) {
			pos_x = anchor_root.L.localPosition.x;
		}
		if (pos_x >= anchor_root.R.localPosition.x) {
			pos_x = anchor_root.R.localPosition.x;
		}
		rect.localPosition = new Vector3 (pos_x, rect.localPosition.y, rect.localPosition.z);
	}
}
