/*
 * Hides its game object five seconds after Start, using a scheduled callback.
 */
using UnityEngine;

public class InterstitialAdView : MonoBehaviour {
  private const float TIME_BEFORE_HIDE = 5f;

  public void Start() {
    this.Schedule(TIME_BEFORE_HIDE, delegate() {
      this.gameObject.SetActive(false);
    });
  }
}
