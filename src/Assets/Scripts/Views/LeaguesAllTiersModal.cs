/*
 * Shows the ladder of league tiers and animates the move from the previous tier to the current
 * one. Tiers up to the previous tier start active. A promotion fills the current tier's lines, a
 * demotion empties the previous tier's lines, and the current tier's icon then pops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LeaguesAllTiersModal: GenericModal {

  private const float ANIM_DELAY = 0.5f;
  private const float FILL_ANIM_TIME = 1f;
  private const float POP_ANIM_TIME = 0.15f;
  private const float POP_ANIM_DELAY = POP_ANIM_TIME*2;

  public struct Data {
    public readonly int PreviousTier;
    public readonly int CurrentTier;

    public Data(int currentTier, int previousTier = -1) {
      CurrentTier = currentTier;
      // A negative previous tier means no change; otherwise it is clamped to within one step of
      // the current tier, so current 3 with previous 6 becomes 4.
      PreviousTier = previousTier < 0 ? currentTier : Mathf.Clamp(previousTier, currentTier - 1, currentTier + 1);
    }
  }

  [SerializeField] List<LeaguesTierIconsWithLines> tierList;

  public void Initialize(LeaguesAllTiersModal.Data data, UnityAction closeAction) {
    SetCloseAndBackButtonAction(delegate { Dismiss(closeAction); });
    for (int i = 0; i < tierList.Count; i++) {
      tierList[i].UpdateTier(i <= data.PreviousTier);
    }
    if (data.CurrentTier > data.PreviousTier) {
      tierList[data.CurrentTier].AnimateLines(true, FILL_ANIM_TIME, ANIM_DELAY);
      tierList[data.CurrentTier].AnimateIconActivation(POP_ANIM_TIME, FILL_ANIM_TIME + ANIM_DELAY );
    } else if (data.CurrentTier < data.PreviousTier) {
      tierList[data.PreviousTier].AnimateLines(false, FILL_ANIM_TIME, ANIM_DELAY);
      tierList[data.CurrentTier].AnimateIconActivation(POP_ANIM_TIME, FILL_ANIM_TIME + ANIM_DELAY);
    } else {
      tierList[data.CurrentTier].AnimateIconActivation( POP_ANIM_TIME, POP_ANIM_DELAY);
    }
  }
}
