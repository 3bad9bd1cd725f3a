/*
 * Draws one streak-bar segment: it shows the final or normal fill image, tints it with
 * emptyFillColor when empty and white otherwise, and runs the fill animator only when asked.
 */
using UnityEngine;

public class FreeBoxProgressSegment : MonoBehaviour
{
  #region SerializeField
  [SerializeField]
  Color emptyFillColor;
  [SerializeField]
  FlexibleImageLite normalFillImage;
  [SerializeField]
  FlexibleImageLite finalFillImage;
  [SerializeField]
  Animator fillAnimationController;
  #endregion

  #region Methods
  public void UpdateFill(bool isFinal, bool isEmpty, bool animate)
  {
    normalFillImage.gameObject.SetActive(!isFinal);
    finalFillImage.gameObject.SetActive(isFinal);
    normalFillImage.color = isEmpty ? emptyFillColor : Color.white;
    finalFillImage.color = isEmpty ? emptyFillColor : Color.white;
    fillAnimationController.enabled = animate;
  }
  #endregion
}
