/*
 * Turns horizontal drags into a shared speed on anchors A1 and optionally A2, then steps every
 * child ItemMonoHandler2. It also passes vertical fractions and resets on to each item. Item
 * heights come from the Level1 marker's offset above A1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnDragMonoHandler2 : MonoBehaviour, IDragHandler, IEndDragHandler {
	ItemMonoHandler2[] items;

	public AnchorMonoHander2 A1;
	public AnchorMonoHander2 A2;

	public GameObject Level1;

	public float level1_height;

	float start_x;
	float x;


	void Start () {
		items = this.GetComponentsInChildren<ItemMonoHandler2> ();
		// Both anchors use A1's height, so items under A2 lift by the same amount.
		this.level1_height = Level1.transform.localPosition.y - A1.transform.localPosition.y;
		A1.height = this.level1_height;
		if (this.A2 != null) {
			this.A2.height = this.level1_height;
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
	public void OnDrag(PointerEventData eventData) {
		// start_x of 0 marks no drag in progress, so the first event only records the position.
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
		this.OnMoveX (x);
	}

	void OnMoveX(float x) {
		// -x equals the current position minus the previous one, so items follow the pointer.
		this.A1.speed = -x;
		if (this.A2 != null) {
			this.A2.speed = -x;
		}
		for (int i = 0; i < items.Length; i++) {
			items [i].OnMoveX();
		}
	}

	/// <summary>
	/// After the drag, every item eases back to its anchor's centre.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData) {
		Reset ();
		start_x = 0;
		x = 0;
	}
	public void Reset() {
		for (int i = 0; i < items.Length; i++) {
			items [i].ResetX();
		}
	}
}
