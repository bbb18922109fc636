/*
 * Closes a board with its Spine "back" animation. A click resets the skeleton to its setup pose,
 * plays "back" once on track 0 and hides the three images. After 0.5 seconds, HideBoard
 * deactivates the board and its background and reactivates the three panels and arrows for the
 * next opening.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class BoardMonoHandler : MonoBehaviour
{
  public GameObject panel;
  public GameObject arrow;
  public GameObject panel2;
  public GameObject arrow2;
  public GameObject panel3;
  public GameObject arrow3;
  public Image image1;
  public Image image2;
  public Image image3;
  public GameObject Bg;

  public void OnPointerClick()
  {
    SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
    if (skeletonAnimation.skeleton != null)
      skeletonAnimation.skeleton.SetToSetupPose();
    skeletonAnimation.state.SetAnimation(0, "back", false);
    this.image1.enabled = false;
    this.image2.enabled = false;
    this.image3.enabled = false;
    Invoke("HideBoard", 0.5f);
  }

  private void HideBoard()
  {
    gameObject.SetActive(false);
    Bg.SetActive(false);
    panel.SetActive(true);
    this.arrow.SetActive(true);
    this.panel2.SetActive(true);
    this.arrow2.SetActive(true);
    this.panel3.SetActive(true);
    this.arrow3.SetActive(true);
  }
}
