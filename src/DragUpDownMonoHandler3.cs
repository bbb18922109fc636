/*
 * Moves a panel vertically with the pointer between the UP and DOWN markers and passes the
 * fraction moved to OnDragMonoHandler3, which lifts its items. Horizontal and vertical drags block
 * each other through the handler's move_x and move_y flags. When the drag ends, the panel either
 * eases back to UP over 0.1 s or, if released at or below DOWN, snaps back and hides itself and
 * the horizontal handler before asking topScrollController to show the board.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Assets.Scripts.UIController.ScrollView;

public class DragUpDownMonoHandler3 : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerClickHandler {
	public OnDragMonoHandler3 drag;
	public TopScrollController topScrollController;
	public GameObject UP;
	public GameObject DOWN;
	public GameObject Board;
	public GameObject Bg;

	/// <summary>
	/// start_y is the previous pointer y; zero means no drag is in progress.
	/// </summary>
	float start_y;
	float y;

	RectTransform rect;

	bool reset;
	float reset_height;
	float timer;

	/// <summary>
	/// radio is 0 with the panel at UP and 1 with it at DOWN.
	/// </summary>
	float radio;

	// Use this for initialization
	void Start () {
		rect = transform as RectTransform;
	}

	public void OnDrag(PointerEventData eventData) {
		// A horizontal drag is already in progress, so this vertical drag is ignored.
		if (drag.move_x) {
			return;
		}
		// Stops auto-move and snaps items back to the centre before vertical movement begins.
		this.drag.ClearAutoMoveStatus ();
		this.drag.EndMoveXAtOnce ();
		this.drag.move_y = true;
		// The first event only records the start point, so nothing moves on it.
		if (start_y == 0) {			
			start_y = eventData.position.y;
			y = 0;
		} else {
			// y is positive when the pointer moves down, and subtracting it makes the panel follow
			// the pointer.
			y = start_y - eventData.position.y;
			start_y = eventData.position.y;
		}
		if (y == 0) {
			return;
		}
		float y_target = rect.localPosition.y - y;
		// Keeps the panel between UP (top) and DOWN (bottom).
		if (y_target > UP.transform.localPosition.y) {
			y_target = UP.transform.localPosition.y;
		} else if (y_target < DOWN.transform.localPosition.y) {
			y_target = DOWN.transform.localPosition.y;
		}
		rect.localPosition = new Vector3 (rect.localPosition.x, y_target, rect.localPosition.z);
		GetYRadio ();
	}
	public void OnEndDrag(PointerEventData eventData) {
		this.drag.move_y = false; 
		if (rect.localPosition.y <= DOWN.transform.localPosition.y) {
			this.ResetAtOnce ();
		} else {
			this.Reset ();
		}
		start_y = 0;
		y = 0;
	}
	public void OnPointerClick(PointerEventData eventData) {
		this.ResetAtOnce ();
	}
	/// <summary>
	/// Eases toward UP for 0.1 s, then snaps exactly to UP and restarts the auto-move countdown.
	/// </summary>
	void Update() {
		if (reset == true) {
			timer += Time.deltaTime;
			float y = rect.localPosition.y + this.reset_height * Time.deltaTime;
			if (timer >= 0.1f) {
				reset = false;
				reset_height = 0;
				timer = 0;
				rect.localPosition = new Vector3 (0f, UP.transform.localPosition.y, rect.localPosition.z);
				drag.ResetAutoMoveStatus ();
			} else {
				rect.localPosition = new Vector3 (0f, y, rect.localPosition.z);
			}
		}
	}
	void Reset() {
		reset = true;
		timer = 0f;
		// Speed that covers the gap in 0.1 s: 50 units below UP gives 500 units per second.
		this.reset_height = (UP.transform.localPosition.y - rect.localPosition.y) / 0.1f;
		this.drag.ResetY ();
	}
	void GetYRadio() {
		// With UP at 0, DOWN at -200 and the panel at -50, radio is 0.25.
		radio = (rect.localPosition.y - UP.transform.localPosition.y) / (DOWN.transform.localPosition.y - UP.transform.localPosition.y);
		this.drag.OnItenUpDown (radio);
	}
	void ResetAtOnce() {
		Debug.Log ("At Once");
		this.drag.ResetAtOnce ();
		rect.localPosition = new Vector3 (0f, UP.transform.localPosition.y, rect.localPosition.z);
		this.gameObject.SetActive (false);
		this.drag.gameObject.SetActive (false);
		topScrollController.ShowBoard ();
	}
}
