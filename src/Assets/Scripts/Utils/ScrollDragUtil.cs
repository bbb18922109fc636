/*
 * Changes ScrollRect dragging by planet index. From index 5 up, drags rotate Panel/Item about z
 * within ±highAngle of zero, using Panel/tmpItem as a probe so a step is applied only if it stays
 * inside. A drag that ends between lowAngle and highAngle tweens back to ±lowAngle. Below 5,
 * normal horizontal scrolling keeps the content's x within ±extraWidth.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Utils {
	public class ScrollDragUtil : ScrollRect {

		private Transform rotateItem;
		private Transform tmpItem;
		private float extraWidth;

		private float lowAngle;
		private float highAngle;

		protected override void Awake() {
			lowAngle = 24.5f;
			highAngle = 26.4f;
			rotateItem = transform.Find("Panel/Item");
			tmpItem = transform.Find("Panel/tmpItem");
			float boundWidth = 2315;
			float curWidth = Screen.width * 1080f / Screen.height;
			// A 1920×1080 screen gives (2315 - 1920) / 2 - 10 = 187.5.
			extraWidth = (boundWidth - curWidth) / 2 - 10;
			base.Awake();
		}

		public override void OnBeginDrag(PointerEventData eventData) {
			if (define.Constants.planet_index == 5) {
				// Aspect ratios below 1.5 use a wider band; base dragging is not started for these
				// planets.
				if (Screen.width * 1f / Screen.height < 1.5) {
					lowAngle = 26.4f;
					highAngle = 27.3f;
				} else {
					lowAngle = 24.5f;
					highAngle = 26.4f;
				}
			} else if (define.Constants.planet_index == 6) {
				if (Screen.width * 1f / Screen.height < 1.5) {
					lowAngle = 30f;
					highAngle = 31f;
				} else {
					lowAngle = 28f;
					highAngle = 30f;
				}
			} else {
				base.OnBeginDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (define.Constants.planet_index >= 5)
			{
				float angle = rotateItem.localRotation.eulerAngles.z;
				if (angle < highAngle && angle > lowAngle)
				{
					rotateItem.DOLocalRotate(new Vector3(0,0,lowAngle), .3f);
				}
				else if (angle > 360 - highAngle && angle < 360 - lowAngle)
				{
					rotateItem.DOLocalRotate(new Vector3(0, 0, 360-lowAngle), .3f);
				}
			}
			else
			{
				base.OnEndDrag(eventData);
			}
		}

		public override void OnDrag(PointerEventData eventData) {
			if (Screen.width > 2400 && Screen.width * 1f / Screen.height > 1.5 && define.Constants.planet_index < 5) {
				return;
			}
			if (define.Constants.planet_index >= 5) {
				// Euler z runs 0–360, so the band is z below highAngle or above 360 - highAngle. A
				// drag turns one degree per 180 pixels, opposite to its horizontal direction.
				if (rotateItem.localRotation.eulerAngles.z < highAngle ||
					rotateItem.localRotation.eulerAngles.z > 360 - highAngle) {
					int direction = eventData.delta.x >= 0 ? -1 : 1;
					tmpItem.localRotation = rotateItem.localRotation;
					tmpItem.Rotate(0, 0, eventData.delta.magnitude / 180 * direction);
					if (tmpItem.localRotation.eulerAngles.z < highAngle ||
					    tmpItem.localRotation.eulerAngles.z > 360 - highAngle) {
						rotateItem.Rotate(0, 0, eventData.delta.magnitude / 180 * direction);
					}
				}
			} else {
				float oldLeft = content.localPosition.x;
				if (eventData.delta.x >= 50) {
					// A rightward step of 50 pixels or more first shifts content left by the
					// excess, e.g. delta 80 gives -30.
					content.localPosition = new Vector3(oldLeft - eventData.delta.x + 50, content.localPosition.y, content.localPosition.z);
				}
				if (Mathf.Abs(oldLeft) < extraWidth) {
					base.OnDrag(eventData);
				} else {
					if (Mathf.Abs(oldLeft) < 0.0001)
						return;
					// Outside the range, x snaps to extraWidth with its own sign.
					content.localPosition = new Vector3(extraWidth * oldLeft / Mathf.Abs(oldLeft), content.localPosition.y, content.localPosition.z);
				}
			}
		}
	}
}
