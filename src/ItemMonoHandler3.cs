/*
 * Moves carousel items across a chain of AnchorMonoHander3 anchors. OnDragMonoHandler3 sets each
 * anchor's speed, and each item then steps by its current anchor's speed. While stepping, an item
 * can move to a neighbouring anchor, change its status, and rewrite that anchor's distance_left
 * and distance_right. The drag handler reads those distances to set the speeds for the next step.
 * When an item crosses to a new anchor, its y and scale ease toward the new centre as it slides
 * in. ResetX and ResetY ease an item back to the centre of its current anchor over 0.1 s.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemMonoHandler3 : MonoBehaviour {
	AnchorMonoHander3 anchor_root;
	RectTransform rect;

	/// <summary>
	/// The slide_ fields record where an item entered a new anchor (x, y and scale) so the slide
	/// can be interpolated toward the centre.
	/// </summary>
	bool slide;
	float slide_high;
	float slide_width;
	float slide_size;
	float slide_size_begin;
	public int debug_id;
	bool inversion;

	/// <summary>
	/// NORMAL means the item moves around its anchor's centre. INVERSION and RUN mean it is
	/// travelling along an anchor that has inversion_left or inversion_right set.
	/// </summary>
	ITEM_STATUS status;
	bool reset_x;
	float reset_width;
	float timer_x;

	bool reset_y;
	float reset_height;
	float timer_y;
	void Start () {
		anchor_root = transform.parent.GetComponent<AnchorMonoHander3> ();
		rect = transform as RectTransform;
		rect.localScale = new Vector3 (rect.localScale.x * anchor_root.size_power, rect.localScale.y * anchor_root.size_power, rect.localScale.z);
		status = ITEM_STATUS.NORMAL;
	}

	void Update () {
		if (this.reset_x == true) {
			this.timer_x += Time.deltaTime;
			this.anchor_root.speed = this.reset_width * Time.deltaTime;
			this.OnMoveXNormal ();
			if (this.timer_x >= 0.1f) {
				reset_x = false;
				this.reset_width = 0;
				this.timer_x = 0;
				// At the end of an X reset, the anchor's distances go back to its full
				// half-widths, and the status and scale are restored to match the centred item.
				this.anchor_root.distance_left = -this.anchor_root.L.localPosition.x;
				this.anchor_root.distance_right = this.anchor_root.R.localPosition.x;
				this.status = ITEM_STATUS.NORMAL;
				this.rect.localScale = new Vector3 (this.anchor_root.size_power, this.anchor_root.size_power, 1);
				this.rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
			}
		}
		if (this.reset_y == true) {
			this.timer_y += Time.deltaTime;
			float y = rect.localPosition.y + this.reset_height * Time.deltaTime;
			OnMoveY (y);
			if (this.timer_y >= 0.1f) {
				reset_y = false;
				this.reset_height = 0;
				this.timer_y = 0;
				this.rect.localScale = new Vector3 (this.anchor_root.size_power, this.anchor_root.size_power, 1);
				this.rect.localPosition = new Vector3 (0, 0, rect.localPosition.z);
			}
		}
	}

	public void OnMoveX() {
		// Drag steps are ignored while an ease is running, so the two cannot fight over position.
		if (reset_x == true || reset_y == true) {
			return;
		}
		float speed = anchor_root.speed;
		float pos_x = rect.localPosition.x + speed;
		switch (this.status) {
		case ITEM_STATUS.NORMAL:
			if (this.anchor_root.inversion_right == true) {
				// On an inversion_right anchor, reaching the centre from the right switches the
				// item to INVERSION, pinned at 0.
				if (pos_x <= 0) {
					rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
					this.status = ITEM_STATUS.INVERSION;
					// Distances are measured from the item to the next stop in each direction.
					// Here, distance_left is the gap past R, and distance_right is the gap back to
					// the centre.
					this.anchor_root.distance_left = rect.localPosition.x - this.anchor_root.R.localPosition.x;
					this.anchor_root.distance_right = 0f - rect.localPosition.x;
				} else {
					this.OnMoveXNormal ();
				}
			} else if (this.anchor_root.inversion_left == true) {
				if (pos_x >= 0) {
					rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
					this.status = ITEM_STATUS.INVERSION;
					this.anchor_root.distance_left = rect.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.L.localPosition.x - rect.localPosition.x;
				} else {
					this.OnMoveXNormal ();
				}
			} else {
				this.OnMoveXNormal ();
			}
			break;
		case ITEM_STATUS.INVERSION:
			rect.localPosition = new Vector3 (pos_x, rect.localPosition.y, rect.localPosition.z);
			if (this.anchor_root.inversion_right == true) {
				this.anchor_root.distance_left = rect.localPosition.x - this.anchor_root.R.localPosition.x;
				this.anchor_root.distance_right = 0f - rect.localPosition.x;
				// Passing R moves the item to anchor_L. SetParent keeps the world position by
				// default, so localPosition is now in the new anchor's frame. The distances are
				// then measured toward that anchor's anchor_run.
				if (rect.localPosition.x >= this.anchor_root.R.localPosition.x) {
					this.status = ITEM_STATUS.RUN;
					this.anchor_root = this.anchor_root.anchor_L;
					rect.SetParent(this.anchor_root.transform);
					this.anchor_root.distance_left = rect.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.anchor_run.localPosition.x - rect.localPosition.x;
				} else if (rect.localPosition.x <= 0) {
					this.status = ITEM_STATUS.NORMAL;
					this.anchor_root.distance_left = -this.anchor_root.L.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.R.localPosition.x;
				}
			} else if (this.anchor_root.inversion_left == true) {
				this.anchor_root.distance_left = rect.localPosition.x;
				this.anchor_root.distance_right = this.anchor_root.L.localPosition.x - rect.localPosition.x;
				// This mirrors the inversion_right branch: passing L moves the item to anchor_R in
				// RUN status.
				if (rect.localPosition.x <= this.anchor_root.L.localPosition.x) {
					this.status = ITEM_STATUS.RUN;
					this.anchor_root = this.anchor_root.anchor_R;
					rect.SetParent(this.anchor_root.transform);
					this.anchor_root.distance_left = rect.localPosition.x - this.anchor_root.anchor_run.localPosition.x;
					this.anchor_root.distance_right = 0f - rect.localPosition.x;
				} else if (rect.localPosition.x >= 0) {
					this.status = ITEM_STATUS.NORMAL;
					this.anchor_root.distance_left = -this.anchor_root.L.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.R.localPosition.x;
				}
			}
			break;
		case ITEM_STATUS.RUN:
			rect.localPosition = new Vector3 (pos_x, rect.localPosition.y, rect.localPosition.z);
			if (this.anchor_root.inversion_right == true) {
				this.anchor_root.distance_left = rect.localPosition.x - this.anchor_root.anchor_run.localPosition.x;
				this.anchor_root.distance_right = 0f - rect.localPosition.x;
				// In RUN, the item snaps back to NORMAL at the centre. Reaching anchor_run moves
				// it on to the next anchor in INVERSION status.
				if (rect.localPosition.x <= 0) {
					rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
					this.status = ITEM_STATUS.NORMAL;
					this.anchor_root.distance_left = -this.anchor_root.L.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.R.localPosition.x;
				}
				if (rect.localPosition.x >= this.anchor_root.anchor_run.localPosition.x) {
					this.anchor_root = this.anchor_root.anchor_L;
					rect.SetParent(this.anchor_root.transform);
					this.status = ITEM_STATUS.INVERSION;
					this.anchor_root.distance_left = rect.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.L.localPosition.x - rect.localPosition.x;
				}
			} else if (this.anchor_root.inversion_left == true) {
				this.anchor_root.distance_left = rect.localPosition.x;
				this.anchor_root.distance_right = this.anchor_root.anchor_run.localPosition.x - rect.localPosition.x;
				// Both checks run in sequence after the snap, so the second one sees the position
				// already set to 0.
				if (rect.localPosition.x >= 0) {
					rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
					this.status = ITEM_STATUS.NORMAL;
					this.anchor_root.distance_left = -this.anchor_root.L.localPosition.x;
					this.anchor_root.distance_right = this.anchor_root.R.localPosition.x;
				}
				if (rect.localPosition.x <= this.anchor_root.anchor_run.localPosition.x) {
					this.anchor_root = this.anchor_root.anchor_R;
					rect.SetParent(this.anchor_root.transform);
					this.status = ITEM_STATUS.INVERSION;
					this.anchor_root.distance_left = rect.localPosition.x - this.anchor_root.R.localPosition.x;
					this.anchor_root.distance_right = 0f - rect.localPosition.x;
				}
			}
			break;
		}
	}
	void OnMoveXNormal() {
		float speed = anchor_root.speed;
		// Without a slide in progress, the item only moves along x.
		if (slide == false) {
			float pos_x = rect.localPosition.x + speed;
			rect.localPosition = new Vector3 (pos_x, rect.localPosition.y, rect.localPosition.z);
		} else {
			// pos is the fraction of the entry offset still left. Example: entering at x 200 with
			// y 40, scale 1 and a new size_power of 1.5; after moving to x 100, pos is 0.5, y is
			// 20 and scale is 1.25.
			float pos = (rect.localPosition.x + speed)/ slide_width;
			if (pos >= 1f) {
				pos = 1f;
			}
			// Once pos reaches 0 the slide ends, the slide state is cleared, and the item sits at
			// the centre with full scale.
			if (pos <= 0f) {
				slide = false;
			}
			if (slide == false) {
				slide_high = 0;
				slide_width = 0;
				slide_size = 0;
				slide_size_begin = 0;
				rect.localPosition = new Vector3 (0f, 0f, rect.localPosition.z);
				rect.localScale = new Vector3 (anchor_root.size_power, anchor_root.size_power, 1);
			} else {
				float y = pos * slide_high;
				rect.localPosition = new Vector3 (rect.localPosition.x + speed, y, rect.localPosition.z);
				float size = 0f;
				size = slide_size_begin + slide_size * (1f - System.Math.Abs(pos));
				rect.localScale = new Vector3 (size, size, 1);
			}
		}
		bool reparented = false;
		// Leaving past L or R hands the item to the neighbouring anchor. The slide starts from its
		// local position in that anchor's frame.
		if (rect.localPosition.x < anchor_root.L.localPosition.x) {
			anchor_root = anchor_root.anchor_L;
			rect.SetParent(this.anchor_root.transform);
			slide = true;
			reparented = true;
		} 
		if (rect.localPosition.x > anchor_root.R.localPosition.x) {
			anchor_root = anchor_root.anchor_R;
			rect.SetParent(this.anchor_root.transform);
			slide = true;
			reparented = true;
		}
		if (reparented == true) {
			slide_high = rect.localPosition.y;
			slide_width = rect.localPosition.x;
			slide_size = anchor_root.size_power - rect.localScale.x;
			slide_size_begin = rect.localScale.x;
		}
		// Right of the centre, the distances run back to the centre and on to R. Left of it, they
		// run to L and back to the centre. At the centre they are the full half-widths.
		if (rect.localPosition.x > 0f) {
			anchor_root.distance_left = rect.localPosition.x;
			anchor_root.distance_right = this.anchor_root.R.localPosition.x - rect.localPosition.x;
		} else if (rect.localPosition.x < 0f) {
			anchor_root.distance_left = rect.localPosition.x - this.anchor_root.L.localPosition.x;
			anchor_root.distance_right = 0f - rect.localPosition.x;
		} else {
			anchor_root.distance_left = -this.anchor_root.L.localPosition.x;
			anchor_root.distance_right = this.anchor_root.R.localPosition.x;
		}
	}

	public void ResetX() {
		if (EqualZero (rect.localPosition.x) == false) {
			reset_width = (0f - rect.localPosition.x) / 0.1f;
			timer_x = 0f;
			reset_x = true;
		}
	}

	public void OnMoveY(float y) {
		rect.localPosition = new Vector3 (rect.localPosition.x, y, rect.localPosition.z);
	}
	public void OnMoveYByRadio(float radio) {
		float y = this.anchor_root.height * radio;
		rect.localPosition = new Vector3 (rect.localPosition.x, y, rect.localPosition.z);
	}

	public void ResetY() {
		if (EqualZero (rect.localPosition.y) == false) {
			reset_height = (0f - rect.localPosition.y) / 0.1f;
			timer_y = 0f;
			reset_y = true;
		}
	}
	bool EqualZero(float f) {
		if (f >= -0.000000000000000000000000000000000000000000001f && f <= float.Epsilon) {
			return true;
		}
		return false;
	}
	public void ResetAtOnce() {
		rect.localScale = new Vector3 (this.anchor_root.size_power, this.anchor_root.size_power, 1);
		rect.localPosition = new Vector3 (0, 0, rect.localPosition.z);
	}
}
