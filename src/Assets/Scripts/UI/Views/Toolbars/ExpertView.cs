/*
 * Builds and runs the experts tab. All experts are sorted and grouped into one section per
 * campaign stage, plus a limited-time section for experts without a stage and one event section
 * for each active limited-time expert event. UpdateDisplay rebuilds the event sections, adds newly
 * available limited-time experts, and refreshes every section and the owned-over-total counter.
 * OnShow clears the upgradeable badge and may run FTUE steps: first an info modal, then, if an
 * owned expert can be upgraded, a step that locks scrolling and brings its section into view until
 * the FTUE completes. Initialize must run before UpdateDisplay or OnShow, since it creates the
 * lists they read.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MovementEffects;
using I2.Loc;
using System;
using System.Linq;
using System.Collections.Generic;
using View;

public class ExpertView : LobbyNavigationPanel {

    [SerializeField]
    private Text expertCountText;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private JButton helpButton;

    [Header("Sections & Instantiator")]
    [SerializeField]
    private Utilities.MultiPrefabInstantiator sectionInstantiator;
    [SerializeField]
    private ExpertSection expertSectionPrefab;
    [SerializeField]
    private LimitedExpertEventSection limitedExpertEventSectionPrefab;

    /// <summary>
    /// Every expert from the store, ordered by SortExperts. Its Count is the denominator of the
    /// counter text.
    /// </summary>
    private List<Model.Expert> expertList;
    private List<IExpertPanelSection> sectionList;
    private ExpertSection limitedTimeExpertSection;
    /// <summary>
    /// Menu items gathered from each expert section as it is created. CheckUpgradeFTUE searches it
    /// for the upgradeable expert's item.
    /// </summary>
    private List<ExpertMenuItem> expertMenuItemList;
    private Model.User user;

    public override NotificationStatus Notification {
        get {
            var upgradeableExperts = Millionaire.Instance.User.UpgradeableExperts;
            return new NotificationStatus(upgradeableExperts);
        }
    }

    public void Initialize () {
        user = Millionaire.Instance.User;
        CreateLists();
        helpButton.SetAction(() => {
            EventManager.Trigger<UnityAction>(EventKeys.ShowExpertInfoModal, null);
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.ExpertHelp("tap");
        });
	}

    public void UpdateDisplay() {
        RefreshLimitedTimeExpertEventSections();
        UpdateLimitedTimeExpertSection();
        sectionList.ForEach((section) => section.UpdateDisplay());
        expertCountText.text = TextFormatter.Fraction(PlayerExpertStore.All().Count, expertList.Count);
    }

	public void RefreshTimersOnExperts() {
		sectionList.ForEach((section) => section.RefreshTimersOnExperts());
	}

    public override void OnShow(bool openedFromNavBar) {

        user.ClearUpgradeableExperts();

        // When the overview step is not complete, the info modal opens and the upgrade check runs
        // only from the callback passed with it. ftueCheckStarted stays true in that case.
        var ftueCheckStarted = !PlayerAchievementStore.IsComplete("ftue_experts_screen_overview");
        if(ftueCheckStarted) {
            VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.ExpertHelp("auto");
            EventManager.Trigger<UnityAction>(EventKeys.ShowExpertInfoModal, () => {
                PlayerAchievementStore.MarkComplete("ftue_experts_screen_overview");
                CheckUpgradeFTUE();
            });
        } else {
            ftueCheckStarted = CheckUpgradeFTUE();
        }

        // While an FTUE step is running, false is passed so base.OnShow does not treat this as a
        // nav-bar open, and the offer trigger below is skipped too.
        base.OnShow(!ftueCheckStarted && openedFromNavBar);
        RefreshTimersOnExperts();

        if (!ftueCheckStarted && openedFromNavBar) {
            EventManager.Trigger<OfferManager.TriggerData>(EventKeys.LTOTrigger, new OfferManager.TriggerData(Model.OfferGroup.Trigger.EnterExpertsTab));
        }
    }

    /// <summary>
    /// Returns true only when an owned expert with cards to upgrade has a menu item here and the
    /// FTUE trigger fires. The item is tagged even if the trigger does not fire.
    /// </summary>
    bool CheckUpgradeFTUE() {
        var upgradeableExpert = PlayerExpertStore.All().Find((expert) => expert.HasCardsToUpgrade(user));
        if(upgradeableExpert != null) {
            var expert = expertMenuItemList.Find(e => e.Expert.Reference == upgradeableExpert.Reference);
            if(expert != null) {
                IExpertPanelSection expertSection = sectionList.Find(
                    s => { return s is ExpertSection && ((ExpertSection) s).GetExpertMenuItemList().Contains(expert); });
                expert.gameObject.tag = "ftue_experts_screen_upgrade";
                if(FTUEManager.Trigger(Model.FTUE.Trigger.ExpertScreenViewedWithUpgradeReady, -1, false)) {
                    scrollRect.vertical = false;
                    this.OnFrameEnd(() => FocusOnSection(expertSection));
                    FTUEManager.SetOnComplete(OnFTUEComplete);
                    return true;
                }
            }
        }
        return false;
    }

    private void OnExpertItemClicked(Model.Expert expert) {
        OpenExpertInfoModal(expert);
    }

    private void CreateLists() {
        this.expertList = ExpertStore.All();
        this.expertMenuItemList = new List<ExpertMenuItem>();
        this.sectionList = new List<IExpertPanelSection>();

        SortExperts();

        // This runs while sectionList is still empty, so nothing is destroyed on this first call.
        RefreshLimitedTimeExpertEventSections();

        foreach(var stage in StageStore.CampaignStages) {
            var expertsForPanel = this.expertList.Filter((expert) => expert.UnlockStageReference == stage.Reference);
            AddExpertSection(expertsForPanel);
        }

        // Limited-time experts come from the null stage and are added after all campaign-stage
        // sections.
        var expertsForLimitedTimePanel = PlayerExpertStore.GetExpertsForStage(null, !SettingsStore.GetBool("show_all_lt_experts_in_section"));
        this.limitedTimeExpertSection = AddExpertSection(expertsForLimitedTimePanel);
    }

    private ExpertSection AddExpertSection(List<Model.Expert> expertsForPanel) {
        var section = sectionInstantiator.InstantiateOneOfMany<ExpertSection>(expertSectionPrefab.gameObject);
        section.Initialize(expertsForPanel, user, OnExpertItemClicked);
        this.expertMenuItemList.AddRange(section.GetExpertMenuItemList());
        this.sectionList.Add(section);
        return section;
    }

    private void UpdateLimitedTimeExpertSection() {
        var expertsForLimitedTimePanel = PlayerExpertStore.GetExpertsForStage(null, !SettingsStore.GetBool("show_all_lt_experts_in_section"));

        List<Model.Expert> currentLimitedTimeExpertsInSection = this.limitedTimeExpertSection.GetExpertsInSection();
        foreach(var expert in expertsForLimitedTimePanel) {
            string expertRef = expert.Reference;
            // Only experts whose reference is not yet in the section are added, and legendary ones
            // are dropped inside AddNewExpert.
            if(!currentLimitedTimeExpertsInSection.Contains((e) => e.Reference == expertRef)) {
                this.limitedTimeExpertSection.AddNewExpert(expert);
            }
        }
    }

    private void RefreshLimitedTimeExpertEventSections() {
        // Destroy previous limited time expert sections
        sectionList.FindAll((section) => section is LimitedExpertEventSection).ForEach((limitedSection) => {
            Destroy(limitedSection.GetRectTransform().gameObject);
        });
        // On every call, event sections are destroyed and removed from sectionList. Then one new
        // section is built per expert-event pair returned below.
        sectionList.RemoveAll((section) => section is LimitedExpertEventSection);

        Dictionary<Model.Expert, IEvent> associatedLimitedTimeExpertEvents = EventHelper.GetActiveLimitedTimeExperts();
        foreach(var kvp in associatedLimitedTimeExpertEvents) {
            AddLimitedTimeExpertEventSection(kvp.Key, kvp.Value);
        }
    }

    private void AddLimitedTimeExpertEventSection(Model.Expert limitedTimeExpert, IEvent associatedEvent) {
        var section = sectionInstantiator.InstantiateOneOfMany<LimitedExpertEventSection>(limitedExpertEventSectionPrefab.gameObject, 0);
        section.Initialize(limitedTimeExpert, associatedEvent);
        this.sectionList.Add(section);
    }

    /// <summary>
    /// Experts without an unlock stage count as level int.MaxValue, so they sort after every stage
    /// expert. Equal unlock levels are ordered by item rarity in ascending order. Example: an
    /// expert at stage level 3 comes before one at level 10, and both come before a stageless
    /// expert.
    /// </summary>
    private void SortExperts() {
        this.expertList.Sort((a, b) => {
            var aUnlockLevel = string.IsNullOrEmpty(a.UnlockStageReference) ? int.MaxValue : a.UnlockStage.UnlockLevel;
            var bUnlockLevel = string.IsNullOrEmpty(b.UnlockStageReference) ? int.MaxValue : b.UnlockStage.UnlockLevel;
            var compare = aUnlockLevel.CompareTo(bUnlockLevel);
            if(compare == 0) {
                compare = ItemStore.Get(a.Reference).Rarity.CompareTo(ItemStore.Get(b.Reference).Rarity);
            }
            return compare;
        });
    }

    private void OpenExpertInfoModal(Model.Expert expert) {
        EventManager.Trigger<Model.Expert>(EventKeys.ShowExpertModal, expert);
    }

    private void FocusOnSection(IExpertPanelSection section) {
        var contentAnchoredPosition = scrollRect.content.anchoredPosition;
        var rectTransform = section.GetRectTransform();
        // Example: a section at anchored y -800 with height 400 gives content y 600. Results below
        // 0 are clamped to 0.
        contentAnchoredPosition.y = Mathf.Max(0, Mathf.Abs(rectTransform.anchoredPosition.y) - rectTransform.rect.size.y / 2f);
        scrollRect.content.anchoredPosition = contentAnchoredPosition;
    }

    /// <summary>
    /// Undoes the scroll lock set in CheckUpgradeFTUE. Zeroing the velocity stops any leftover
    /// scroll motion.
    /// </summary>
    private void OnFTUEComplete() {
        scrollRect.vertical = true;
        scrollRect.content.gameObject.SetActive(false);
        scrollRect.content.gameObject.SetActive(true);
        scrollRect.velocity = Vector2.zero;
    }
}
