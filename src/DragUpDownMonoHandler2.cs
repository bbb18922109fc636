/*
 * Lets a panel be dragged vertically between the heights of the UP and DOWN markers, and reports
 * progress to an OnDragMonoHandler2 as a ratio, 0 at UP and 1 at DOWN. Releasing at DOWN, or
 * clicking, dismisses it at once: this object and the drag target are hidden and the board is
 * shown through TopScrollController. Any other release springs it back to UP over 0.1 seconds in
 * Update.
 */
using Assets.Scripts.UIController.ScrollView;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragUpDownMonoHandler2 : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerClickHandler, IEventSystemHandler
{
  public OnDragMonoHandler2 drag;
  public TopScrollController topScrollController;
  public GameObject UP;
  public GameObject DOWN;
  public GameObject Board;
  public GameObject Bg;
  private float start_y;
  private float y;
  private RectTransform rect;
  private bool reset;
  private float reset_height;
  private float timer;
  private float radio;

  private void Start()
  {
    rect = transform as RectTransform;
  }

  public void OnDrag(PointerEventData eventData)
  {
    // A start_y of 0 marks the first event of a drag, which only records the pointer. Later events
    // move the panel by the pointer's change since the previous event, so it follows the pointer.
    // OnEndDrag sets start_y back to 0.
    if (this.start_y == 0f)
    {
      this.start_y = eventData.position.y;
      this.y = 0.0f;
    }
    else
    {
      this.y = this.start_y - eventData.position.y;
      this.start_y = eventData.position.y;
    }
    if (this.y == 0f)
      return;
    float y_target = this.rect.localPosition.y - this.y;
    if (y_target > this.UP.transform.localPosition.y)
      y_target = this.UP.transform.localPosition.y;
    else if (y_target < this.DOWN.transform.localPosition.y)
      y_target = this.DOWN.transform.localPosition.y;
    this.rect.localPosition = new Vector3(this.rect.localPosition.x, y_target, this.rect.localPosition.z);
    this.GetYRadio();
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    if (this.rect.localPosition.y <= this.DOWN.transform.localPosition.y)
      this.ResetAtOnce();
    else
      this.Reset();
    this.start_y = 0.0f;
    this.y = 0.0f;
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    this.ResetAtOnce();
  }

  private void Update()
  {
    if (!this.reset)
      return;
    this.timer += Time.deltaTime;
    float y_next = this.rect.localPosition.y + this.reset_height * Time.deltaTime;
    if (this.timer >= 0.1f)
    {
      this.reset = false;
      this.reset_height = 0.0f;
      this.timer = 0.0f;
      this.rect.localPosition = new Vector3(0.0f, this.UP.transform.localPosition.y, this.rect.localPosition.z);
    }
    else
      this.rect.localPosition = new Vector3(0.0f, y_next, this.rect.localPosition.z);
  }

  private void Reset()
  {
    this.reset = true;
    this.timer = 0.0f;
    // The speed needed to cover the gap in 0.1 seconds; e.g. 200 units below UP gives 2000 units
    // per second, and Update snaps to UP once the timer reaches 0.1.
    this.reset_height = (this.UP.transform.localPosition.y - this.rect.localPosition.y) / 0.1f;
    this.drag.ResetY();
  }

  private void GetYRadio()
  {
    // E.g. UP at 0, DOWN at -400 and the panel at -100 give a ratio of 0.25.
    this.radio = (this.rect.localPosition.y - this.UP.transform.localPosition.y) / (this.DOWN.transform.localPosition.y - this.UP.transform.localPosition.y);
    this.drag.OnItenUpDown(this.radio);
  }

  private void ResetAtOnce()
  {
    Debug.Log("At Once");
    this.drag.ResetAtOnce();
    this.rect.localPosition = new Vector3(0.0f, this.UP.transform.localPosition.y, this.rect.localPosition.z);
    this.gameObject.SetActive(false);
    this.drag.gameObject.SetActive(false);
    this.topScrollController.ShowBoard();
  }
}
