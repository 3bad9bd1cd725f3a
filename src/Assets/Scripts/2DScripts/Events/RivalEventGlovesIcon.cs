using UnityEngine;

public class RivalEventGlovesIcon : MonoBehaviour
{
  [SerializeField] private Transform glovesContainer = null;
  [SerializeField] private Vector3 rotationForWinningBlueGloveOnPlayerSide = Vector3.zero;
  [SerializeField] private Vector3 rotationForLosingBlueGloveOnPlayerSide = Vector3.zero;
  [SerializeField] private Vector3 rotationForTieBlueGloveOnPlayerSide = Vector3.zero;
  /// <summary>
  /// Left at Vector3.zero, the container would be scaled to nothing.
  /// </summary>
  [SerializeField] private Vector3 scaleForRedGloveOnPlayerSide = Vector3.zero;
  [SerializeField] private Vector3 scaleForBlueGloveOnPlayerSide = Vector3.zero;

  public void Initialize(RivalEventHelper.TeamColor playerTeam, long? playerScore = null, long? opponentScore = null)
  {
    // NOTE: Let's keep it anti-intuitive here: the rotation we use does not decide the "winner" in terms
    // of cash they earned, or who has more points, but who wins in terms of a boxing competition. For
    // example, correct answers are considered as a "punch", so even they might add zero cash points to
    // your attack, they add four points to the total score of attack, and therefore still considers it
    // as a successful "punch", which should show the gloves as pointing towards your result.
    var glovesRotation = rotationForWinningBlueGloveOnPlayerSide;
    // Without both scores, the gloves keep the winning rotation.
    if (playerScore != null && opponentScore != null)
    {
      // Both scores are non-null here; equal scores pick the tie rotation.
      glovesRotation = playerScore == opponentScore
          ? rotationForTieBlueGloveOnPlayerSide
          : playerScore > opponentScore
              ? rotationForWinningBlueGloveOnPlayerSide
              : rotationForLosingBlueGloveOnPlayerSide;
    }
    // Any team other than Blue uses the red glove scale.
    var glovesScale = playerTeam == RivalEventHelper.TeamColor.Blue
        ? scaleForBlueGloveOnPlayerSide
        : scaleForRedGloveOnPlayerSide;
    glovesContainer.rotation = Quaternion.Euler(glovesRotation);
    glovesContainer.localScale = glovesScale;
  }
}
