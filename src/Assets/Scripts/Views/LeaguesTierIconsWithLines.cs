/*
 * Draws one league tier icon with its connecting lines and uses LeanTween to animate them for
 * promotion, demotion and icon activation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaguesTierIconsWithLines: MonoBehaviour {

  private const float POP_SCALE = 1.25f;

  private struct LineAnimInfo {
    public readonly bool Horizontal;
    public readonly float AnimTime;
    public readonly GameObject GameObject;

    public LineAnimInfo(bool horizontal, float animTime, GameObject gameObject) {
      Horizontal = horizontal;
      AnimTime = animTime;
      GameObject = gameObject;
    }
  }

  [SerializeField] Color tierColorDisabled;
  [SerializeField] Image tierIcon;
  [SerializeField] GameObject disabledLines;
  [SerializeField] GameObject enabledLines;
  [SerializeField] GameObject godRay;

  /// <summary>
  /// Sets the static state with no animation, and the god ray is always hidden here.
  /// </summary>
  public void UpdateTier(bool active) {
    tierIcon.color = active ? Color.white : tierColorDisabled;
    enabledLines.SetActive(active);
    disabledLines.SetActive(!active);
    godRay.SetActive(false);
  }

  /// <summary>
  /// Each child line of enabledLines is scaled along its long axis, from 0 to 1 on promotion or
  /// from 1 to 0 on demotion, one line after another with the disabled lines shown beneath.
  /// </summary>
  public void AnimateLines(bool promotion, float animTime, float delay) {
    tierIcon.color = tierColorDisabled;
    godRay.SetActive(false);
    enabledLines.SetActive(true);
    disabledLines.SetActive(true);

    List<LineAnimInfo> animInfoList = new List<LineAnimInfo>();
    float startScale = promotion ? 0 : 1;
    float endScale = 1 - startScale;
    //collect everything to animate
    foreach (RectTransform t in enabledLines.transform) {
      bool horizontal = t.rect.width > t.rect.height;
      if (horizontal) {
        t.SetLocalScaleX(startScale);
        animInfoList.Add(new LineAnimInfo(true, t.rect.width, t.gameObject));
      } else {
        t.SetLocalScaleY(startScale);
        animInfoList.Add(new LineAnimInfo(false, t.rect.height, t.gameObject));
      }
    }

    //Adjust for dimensions of each line
    float totalLength = 0;
    animInfoList.ForEach(delegate(LineAnimInfo info) { totalLength += info.AnimTime; });
    animInfoList = animInfoList.Map(info => new LineAnimInfo(info.Horizontal,
      info.AnimTime / totalLength * animTime, info.GameObject));

    //Start the animation from the center always
    if (!promotion) animInfoList.Reverse();

    //Do the animation
    foreach (LineAnimInfo info in animInfoList) {
      if(info.Horizontal) LeanTween.scaleX(info.GameObject, endScale, info.AnimTime).setDelay(delay);
      else LeanTween.scaleY(info.GameObject, endScale, info.AnimTime).setDelay(delay);
      // Chaining the delay makes each line start as the previous one ends.
      delay += info.AnimTime;
    }
  }

  public void AnimateIconActivation(float popAnimTime, float delay) {
    LeanTween.color(tierIcon.rectTransform, Color.white, popAnimTime).setDelay(delay);
    // The icon grows to POP_SCALE and back once while turning white, and the god ray appears when
    // the pop finishes.
    LeanTween.scale(tierIcon.rectTransform, Vector3.one * POP_SCALE, popAnimTime)
      .setEase(LeanTweenType.easeInOutQuad)
      .setLoopPingPong(1).setDelay(delay).setOnComplete(
      delegate { godRay.SetActive(true); }
    );
  }
}
