/*
 * Owns one instance of each results modal, created in Awake through InstantiateModal. Each Show
 * method initializes a modal with its data and then opens it through the base class. The Hide and
 * Unhide pairs let the controller cover a modal temporarily without closing it, such as while the
 * mini store or the box-open view is on screen. The fields are null until Awake has run.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;

public class ResultsModals : BaseModals
{
    private LevelUpModal levelUpModal;
    private LeagueRankChangeModal leagueRankChangeModal;
    private TargetBlasterStreakSaverModal targetBlasterStreakSaverModal;
    private TargetBlasterRankChangeModal targetBlasterRankChangeModal;
    private TargetBlasterCompleteModal targetBlasterCompleteModal;
    private VipUpsellModal vipUpsellModal;
    private GiftboxUpgradeModal giftboxUpgradeModal;

    public void ShowLevelUpModal(LevelUpModal.Data data)
    {
        levelUpModal.Initialize(data);
        base.Open(levelUpModal);
    }

    /// <summary>
    /// The same onClose is passed both to Initialize and to the animation, which starts only after
    /// the modal is opened.
    /// </summary>
    public void ShowLeagueRankChangeModal(LeaguesHelper.LeagueDisplayData data, UnityAction onClose)
    {
        leagueRankChangeModal.Initialize(data, false, onClose);
        base.Open(leagueRankChangeModal);

        leagueRankChangeModal.StartRankChangeAnimation(onClose);
    }

    public void HideTargetBlasterRankChangeModal()
    {
        targetBlasterRankChangeModal.Hide();
    }

    public void UnhideTargetBlasterRankChangeModal()
    {
        targetBlasterRankChangeModal.UnHide();
    }

    public void ShowTargetBlasterStreakSaverModal(TargetBlasterStreakSaverModal.Data data)
    {
        targetBlasterStreakSaverModal.Initialize(data);
        base.Open(targetBlasterStreakSaverModal);
    }

    public void HideTargetBlasterStreakSaverModal()
    {
        targetBlasterStreakSaverModal.Hide();
    }

    public void UnhideTargetBlasterStreakSaverModal()
    {
        targetBlasterStreakSaverModal.UnHide();
    }

    public void ShowTargetBlasterRankChangeModal(TargetBlasterRankChangeModal.Data data)
    {
        targetBlasterRankChangeModal.Initialize(data);
        base.Open(targetBlasterRankChangeModal);
    }

    public void ShowTargetBlasterCompleteModal(TargetBlasterCompleteModal.Data data)
    {
        targetBlasterCompleteModal.Initialize(data);
        base.Open(targetBlasterCompleteModal);
    }

    public void ShowVipUpsellModal(VipUpsellModalData data)
    {
        vipUpsellModal.Initialize(data);
        Open(vipUpsellModal);
    }

    public void ShowGiftboxUpgradeModal(GiftboxUpgradeModal.Data data)
    {
        giftboxUpgradeModal.Initialize(data);
        Open(giftboxUpgradeModal);
    }

    public void HideGiftboxUpgradeModal()
    {
        giftboxUpgradeModal.Hide();
    }

    public void UnhideGiftboxUpgradeModal()
    {
        giftboxUpgradeModal.UnHide();
    }

    /// <summary>
    /// Unity runs Awake before any Start on scene load, so the modals exist before
    /// ResultsController.Start registers listeners that call these methods.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.levelUpModal = this.InstantiateModal<LevelUpModal>();
        this.leagueRankChangeModal = this.InstantiateModal<LeagueRankChangeModal>();
        this.targetBlasterStreakSaverModal = this.InstantiateModal<TargetBlasterStreakSaverModal>();
        this.targetBlasterRankChangeModal = this.InstantiateModal<TargetBlasterRankChangeModal>();
        this.targetBlasterCompleteModal = this.InstantiateModal<TargetBlasterCompleteModal>();
        this.vipUpsellModal = this.InstantiateModal<VipUpsellModal>();
        this.giftboxUpgradeModal = this.InstantiateModal<GiftboxUpgradeModal>();
    }
}
