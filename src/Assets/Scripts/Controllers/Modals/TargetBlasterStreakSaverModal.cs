/*
 * Offers the player a paid save of their Target Blaster streak after a result, showing the save
 * cost in hard currency and a tier list around the old tier. Initialize fills the texts, the cost
 * and the button state from the passed Data. SaveStreak either opens the mini store when the
 * player cannot afford the cost, leaving the modal open, or saves the progress and closes. The top
 * bar is reconfigured and its canvas brought forward while the modal is shown, and restored once
 * it is hidden. OnClose receives the results, updated by a save or unchanged if the modal is
 * closed.
 */
using Model;
//using Millionaire.Models.Ab;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
//using HighlightTag = Backend.TranslationStore.HighlightTag;
using View;
using Utilities;

public class TargetBlasterStreakSaverModal : GenericModal
{
    [SerializeField] private TargetBlasterTierList tierList;
    [SerializeField] private PrefabInstantiator saveCostIconInstantiator;
    [SerializeField] private Text titleText;
    [SerializeField] private Text streakSaverBlurbText;
    [SerializeField] private Text saveCostText;
    [SerializeField] private JButton saveStreakButton;
    private Data data;

    /// <summary>
    /// Affordability is checked against the cost of the old tier, the same index used for the
    /// displayed cost. It reads this.data, so it is valid only after Initialize has stored it.
    /// </summary>
    private bool UserCanAffordToSave => TargetBlasterHelper.UserCanAffordSaveCost(Millionaire.Instance.User, this.data.TargetBlasterEvent, this.data.TargetBlasterResults.OldTierIndex);

    public new struct Data
    {
        public readonly FlashEvent TargetBlasterEvent;
        public readonly Stage Stage;
        public readonly UnityAction<TargetBlasterHelper.ResultsData> OnClose;
        /// <summary>
        /// Not readonly, unlike the other fields, so SaveStreak can pass it by ref and hand the
        /// updated results to OnClose.
        /// </summary>
        public TargetBlasterHelper.ResultsData TargetBlasterResults;

        public Data(FlashEvent targetBlasterEvent, TargetBlasterHelper.ResultsData targetBlasterResults, Stage stage, UnityAction<TargetBlasterHelper.ResultsData> onClose)
        {
            TargetBlasterEvent = targetBlasterEvent;
            TargetBlasterResults = targetBlasterResults;
            Stage = stage;
            OnClose = onClose;
        }
    }

    public void Initialize(Data data) {
        this.data = data;

        this.SetCloseAndBackButtonAction(() =>
        {
            this.Dismiss(() =>
            {
                this.data.OnClose(this.data.TargetBlasterResults);
            });
        });

        this.titleText.text = data.TargetBlasterEvent.Name.ToString();

        // The final tier is the last index. For example, with TotalTiers 5, an OldTierIndex of 4
        // selects the final-tier blurb.
        bool isSavingFinalTier = data.TargetBlasterResults.OldTierIndex == data.TargetBlasterResults.TotalTiers - 1;
        this.streakSaverBlurbText.text = TranslationStore.Get(
            isSavingFinalTier ? "target_blaster.streak_saver.main_blurb.final_tier" : "target_blaster.streak_saver.main_blurb"
        );

        ItemIconHelper.Instance.SetIcon(
            containerDescriptor: new ItemIconHelper.ContainerDescriptor(this.saveCostIconInstantiator),
            iconDescriptor: new ItemIconHelper.IconDescriptor("hard_currency")
        );
        this.saveCostText.text = TextFormatter.Commas(TargetBlasterHelper.GetSaveCost(data.TargetBlasterEvent, this.data.TargetBlasterResults.OldTierIndex));

        this.saveStreakButton.SetAction(SaveStreak);

        // The button is disabled only when the user cannot afford the save and the mini_store test
        // is off. With the test on, pressing the button while short of currency opens the mini
        // store instead.
        bool maintainSaveButtonActive = !UserCanAffordToSave && !ABTests.IsActive("mini_store");
        this.saveStreakButton.Interactable = !maintainSaveButtonActive;

        // Limits the list to one tier below and one tier above.
        this.tierList.Initialize(data.TargetBlasterEvent, data.TargetBlasterResults, maxNumTiersBelow: 1, maxNumTiersAbove: 1);
    }

    protected override void OnShowComplete() {
        GameTopBarHelper.OverrideTopBarConfigurationForTargetBlasterStreakSaverModal();
      	TopBar.BringCanvasFront(gameObject.GetComponentInParent<Canvas>());
        this.AnimateTierList();
    }

    protected override void OnHideComplete()
    {
        GameTopBarHelper.ReturnToConfigurationForLastViewState();
        TopBar.SendCanvasBack();
    }

    private void AnimateTierList()
    {
        this.tierList.PlayResultsAnimation(null);
    }

    private void SaveStreak()
    {
        var user = Millionaire.Instance.User;
        if (!UserCanAffordToSave)
        {
            var miniStoreData = new MiniStoreData(
                "hard_currency",
                "target_blaster_streak_saver",
                TranslationStore.Get("store.mini.ingame_out_of_currency_message.target_blaster_saver")
            );

            EventManager.Trigger(EventKeys.GoToStore, new GoToStoreData(miniStoreData), true);
            return;
        }

        // Updates the modal's own copy of the results in place, and the close callback then
        // receives that copy. The top bar is refreshed so its displayed values match after the
        // save.
        TargetBlasterHelper.SaveStreakProgress(ref data.TargetBlasterResults, data.TargetBlasterEvent, user, data.Stage);
        TopBar.UpdateValues();

        Dismiss(() =>
        {
            data.OnClose(data.TargetBlasterResults);
        });
    }

}
