using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The league kiosk shown at a season's turn: one league tier and what the player did in it.
// With RevealInfo it is the season that ended (ending rank and points); its rewards are revealed through
// GrantRewardsAction before it can be closed. With NewInfo it is the league the player enters (tier change and
// points of the season), and with HypotheticalInfo also the league the player could have advanced to.
public class LeagueKioskModal : GenericModal
{
  public class Data
  {
    public readonly LeaguesHelper.LeagueDisplayData LeagueData;
    public readonly LeaguesHelper.LeagueSeasonRolloverData RolloverData;
    public readonly NewInfo New;
    public readonly UnityAction OnClose;
    public readonly RevealInfo Reveal;
    public readonly HypotheticalInfo Hypothetical;

    public Data(LeaguesHelper.LeagueDisplayData leagueData, LeaguesHelper.LeagueSeasonRolloverData rolloverData, NewInfo newInfo, UnityAction onClose, RevealInfo revealInfo)
    {
      LeagueData = leagueData;
      RolloverData = rolloverData;
      New = newInfo;
      OnClose = onClose;
      Reveal = revealInfo;
    }

    public Data(LeaguesHelper.LeagueDisplayData leagueData, LeaguesHelper.LeagueSeasonRolloverData rolloverData, NewInfo newInfo, UnityAction onClose, HypotheticalInfo hypotheticalInfo)
      : this(leagueData, rolloverData, newInfo, onClose, (RevealInfo)null)
    {
      Hypothetical = hypotheticalInfo;
    }

    public class RevealInfo
    {
      // Shows the granted rewards and calls its argument when they have been seen.
      public UnityAction<UnityAction> GrantRewardsAction;
      // Runs after the modal is dismissed, in place of the close callback (which it is given).
      public UnityAction<UnityAction> DismissActionFinished;
      // True once the rewards have been shown.
      public bool AllowBoxOpenViewRevealImmediately;

      public RevealInfo(bool allowBoxOpenViewRevealImmediately)
      {
        AllowBoxOpenViewRevealImmediately = allowBoxOpenViewRevealImmediately;
      }
    }

    public class NewInfo
    {
      // Tiers moved at the turn of the season; null when the player sat the season out.
      public readonly int? TierChange;
      public readonly long Points;

      public NewInfo(int? tierChange, long points)
      {
        TierChange = tierChange;
        Points = points;
      }
    }

    public class HypotheticalInfo
    {
      public readonly LeaguesHelper.LeagueDisplayData LeagueData;

      public HypotheticalInfo(LeaguesHelper.LeagueDisplayData leagueData)
      {
        LeagueData = leagueData;
      }
    }
  }

  [SerializeField] private Image leagueIcon;
  [SerializeField] private Text title;
  [SerializeField] private Text resultText;
  [SerializeField] private Text pointsText;
  [SerializeField] private SpriteDictionary leagueIcons;
  [SerializeField] private GameObject hypotheticalSection;
  [SerializeField] private Image hypotheticalIcon;
  [SerializeField] private Text hypotheticalText;
  [SerializeField] private JButton revealButton;
  [SerializeField] private JButton closeButton;

  private Data data;

  public void Initialize(Data data)
  {
    this.data = data;
    SetCloseAndBackButtonAction(Close);
    closeButton.SetAction(Close);
    revealButton.SetAction(RevealRewards);

    leagueIcon.sprite = data.LeagueData.LeagueTier.Icon(leagueIcons);
    title.text = data.LeagueData.LeagueTier.Name;

    if (data.RolloverData != null) {
      resultText.text = TranslationStore.Format("league_kiosk_modal.season_result", data.RolloverData.PrevEndingRank);
      pointsText.text = data.RolloverData.PrevEndingScore.Commas();
    } else if (data.New != null) {
      resultText.text = TranslationStore.Get(!data.New.TierChange.HasValue ? "league_season_result_modal.no_rank"
        : data.New.TierChange > 0 ? "league_season_result_modal.tier_increase"
        : data.New.TierChange < 0 ? "league_season_result_modal.tier_decrease"
        : "league_season_result_modal.no_tier_change");
      pointsText.text = data.New.Points.Commas();
    }

    hypotheticalSection.SetActive(data.Hypothetical != null);
    if (data.Hypothetical != null) {
      var tier = data.Hypothetical.LeagueData.LeagueTier;
      hypotheticalIcon.sprite = tier.Icon(leagueIcons);
      hypotheticalText.text = TranslationStore.Format("league_kiosk_modal.would_have_advanced", tier.Name);
    }

    bool rewardsToReveal = data.Reveal != null && data.Reveal.GrantRewardsAction != null && !data.Reveal.AllowBoxOpenViewRevealImmediately;
    revealButton.gameObject.SetActive(rewardsToReveal);
    closeButton.gameObject.SetActive(!rewardsToReveal);
    Dismissability = rewardsToReveal ? ModalDismissability.NotDismissable : ModalDismissability.Dismissable;
  }

  private void RevealRewards()
  {
    revealButton.gameObject.SetActive(false);
    data.Reveal.GrantRewardsAction(() => {
      closeButton.gameObject.SetActive(true);
      Dismissability = ModalDismissability.Dismissable;
    });
  }

  private void Close()
  {
    Dismiss(() => {
      if (data.Reveal != null && data.Reveal.DismissActionFinished != null) {
        data.Reveal.DismissActionFinished(() => data.OnClose.SafeInvoke());
      } else {
        data.OnClose.SafeInvoke();
      }
    });
  }
}
