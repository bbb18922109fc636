/*
 * Drives the three-anchor carousel: a centre anchor A and two side anchors B1 and B2. Drag deltas,
 * or an automatic step after idle time, become A's speed. The side anchors get speeds scaled by
 * their remaining distances, then every ItemMonoHandler3 is stepped. Auto-move waits 2 s, steps by
 * auto_speed every frame for 1.5 s, then eases the items back and starts waiting again. The move_x
 * and move_y flags keep this handler and DragUpDownMonoHandler3 from acting at the same time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnDragMonoHandler3 : MonoBehaviour, IDragHandler, IEndDragHandler {
	ItemMonoHandler3[] items;

	public AnchorMonoHander3 A;
	public AnchorMonoHander3 B1;
	public AnchorMonoHander3 B2;

	public float speed_max;

	public GameObject Level1;
	public GameObject Level2;

	public float level1_height;
	public float level2_height;

	public float auto_speed;

	bool prepare_auto_move = true;
	bool auto_move;
	float auto_move_timer;

	float start_x;
	float x;

	public bool move_x;
	public bool move_y;

	void Awake() {
		// Sets the width between the side anchors before AnchorMonoHander3.Start reads it.
		Constant.total_width = B2.gameObject.transform.localPosition.x - B1.gameObject.transform.localPosition.x;
	}
	void Start () {
		items = this.GetComponentsInChildren<ItemMonoHandler3> ();

		this.level1_height = Level1.transform.localPosition.y - A.transform.localPosition.y;
		this.level2_height = Level2.transform.localPosition.y - B1.transform.localPosition.y;
		A.height = this.level1_height;
		B1.height = this.level2_height;
		B2.height = this.level2_height;
	}
	void OnEnable() {
		this.ResetAutoMoveStatus ();
	}
	void Update () {
		// auto_speed is applied once per frame, not scaled by deltaTime.
		if (auto_move == true) {
			this.OnMoveX (this.auto_speed);
			this.auto_move_timer += Time.deltaTime;
			if (this.auto_move_timer >= 1.5f) {
				this.auto_move = false;
				this.prepare_auto_move = true;
				this.auto_move_timer = 0;
				this.EndMoveX ();
			}
		}
		// In the frame an auto-move ends, this branch also runs, so the countdown starts with that
		// frame's deltaTime.
		if (this.prepare_auto_move == true) {
			this.auto_move_timer += Time.deltaTime;
			if (this.auto_move_timer >= 2f) {
				this.auto_move = true;
				this.prepare_auto_move = false;
				this.auto_move_timer = 0f;
			}
		}
	}
	public void ClearAutoMoveStatus() {
		this.auto_move = false;
		this.prepare_auto_move = false;
		this.auto_move_timer = 0f;
	}
	public void ResetAutoMoveStatus() {
		this.auto_move = false;
		this.prepare_auto_move = true;
		this.auto_move_timer = 0f;
	}
	public void OnDrag(PointerEventData eventData) {
		// A vertical drag is active, so horizontal input is ignored.
		if (this.move_y == true) {
			return;
		}
		this.ClearAutoMoveStatus ();
		this.move_x = true;
		if (start_x == 0) {			
			start_x = eventData.position.x;
			x = 0;
		} else {
			x = start_x - eventData.position.x;
			start_x = eventData.position.x;
		}
		if (x == 0) {
			return;
		}
		// Clamps the per-event delta to plus or minus speed_max.
		if (x > this.speed_max) {
			x = this.speed_max;
		}
		if (x < -this.speed_max) {
			x = -this.speed_max;
		}
		this.OnMoveX (x);
	}

	void OnMoveX(float x) {
		// A gets the raw delta, which is the previous position minus the current one, so items
		// move against the pointer's direction.
		this.A.speed = x;
		if (x < 0) {
			if (this.A.distance_left == 0) {
				this.B1.speed = 0;
				this.B2.speed = 0;
			} else {
				// Side speeds are scaled so B1 and B2 cover their remaining distance in the same
				// steps as A. With A.distance_left 100, B1.distance_left 300 and A.speed -10, B1
				// moves by -30. A distance of zero stops the sides instead of dividing by zero.
				this.B1.speed = this.B1.distance_left * this.A.speed / this.A.distance_left;
				this.B2.speed = this.B2.distance_left * this.A.speed / this.A.distance_left;
			}
		} else {
			if (this.A.distance_right == 0) {
				this.B1.speed = 0;
				this.B2.speed = 0;
			} else {
				this.B1.speed = this.B1.distance_right * this.A.speed / this.A.distance_right;
				this.B2.speed = this.B2.distance_right * this.A.speed / this.A.distance_right;
			}
		}
		for (int i = 0; i < items.Length; i++) {
			items [i].OnMoveX();
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		// Auto-move is re-armed after a manual drag.
		prepare_auto_move = true;
		EndMoveX ();
	}
	public void EndMoveX() {
		Reset ();
		this.EndMoveXNoReset ();
	}
	public void EndMoveXAtOnce() {
		// Unlike EndMoveX, this snaps items straight to the centre without the 0.1 s ease.
		this.ResetAtOnce ();
		this.EndMoveXNoReset ();
	}
	void EndMoveXNoReset() {
		move_x = false;
		start_x = 0;
		x = 0;
	}
	public void Reset() {
		for (int i = 0; i < items.Length; i++) {
			items [i].ResetX();
		}
	}

	public void OnItenUpDown(float radio) {
		for (int i = 0; i < items.Length; i++) {
			items [i].OnMoveYByRadio(radio);
		}
	}
	public void ResetY() {
		for (int i = 0; i < items.Length; i++) {
			items [i].ResetY();
		}
	}
	public void ResetAtOnce() {
		for (int i = 0; i < items.Length; i++) {
			items [i].ResetAtOnce();
		}
	}
}
