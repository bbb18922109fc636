/*
 * Passes pointer clicks on this object to the assigned TopScrollController's OnPointerClick.
 */
using Assets.Scripts.UIController.ScrollView;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardClickMonoHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
  public TopScrollController topScrollController;

  public void OnPointerClick(PointerEventData eventData)
  {
    topScrollController.OnPointerClick();
  }
}
