/*
 * Pairs a completion callback with an optional bool-taking DoBefore callback that defaults to
 * null.
 */
using UnityEngine.Events;

public struct ShowPostRewardAnimationsData
{
  public readonly UnityAction OnComplete;
  public readonly UnityAction<bool> DoBefore;

  public ShowPostRewardAnimationsData(UnityAction onComplete, UnityAction<bool> doBefore = null)
  {
    DoBefore = doBefore;
    OnComplete = onComplete;
  }
}
