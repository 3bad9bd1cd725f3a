/*
 * Presents the screen shown when a stage unlocks: the stage name, info text, background and the
 * stage's experts, plus a tap anywhere button that closes it. Initialize fills the view and
 * disables the button; OnShown plays the enter animation and re-enables tapping when it finishes.
 * When the stage_unlock_rewards test is active and the stage has an unlock reward, the reward is
 * granted during Initialize. In that case the tap opens an item claim modal, and the modal's
 * completion performs the close instead.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using static ExpertMenuItem;
using Image = UnityEngine.UI.Image;

namespace View
{
    public class StageUnlock : HomeSubView
    {
        /// <summary>
        /// Input for one showing: the unlocked stage and an optional callback run after the screen
        /// closes.
        /// </summary>
        public struct Data
        {
            public readonly Stage Stage;
            public readonly UnityAction OnClose;

            public Data(Stage stage, UnityAction onClose)
            {
                Stage = stage;
                OnClose = onClose;
            }
        }

        [SerializeField] private List<Image> backgrounds;
        [SerializeField] private MultiPrefabInstantiator expertInstantiator;
        [SerializeField] private PrefabInstantiator legendaryExpertInstantiator;
        [SerializeField] private JButton tapAnywhereButton;

        [SerializeField] private Text stageNameText;
        [SerializeField] private Text stageInfoText;
        [SerializeField] private SpriteDictionary stageBackgrounds;

        [SerializeField] private PrefabInstantiator tapToContinueInstantiator;

        [SerializeField] private TweenAnimator animator;

        private Data data;

        public override void OnShown()
        {
            // The button is disabled at the end of Initialize, so taps only work once this
            // animation's completion callback runs.
            animator.PlayEnterAnimation(() => tapAnywhereButton.Interactable = true);
        }

        public void Initialize(Data data, UnityAction close)
        {
            this.data = data;

            // Runs the owner's close first, then the caller's callback. It reads this.data when
            // invoked, so it uses whatever Data the latest Initialize stored.
            UnityAction onClose = () =>
            {
                close.Invoke();
                this.data.OnClose.SafeInvoke();
            };

            UnityAction onTap = onClose;

            if (ABTests.IsActive("stage_unlock_rewards") && this.data.Stage.UnlockReward != null)
            {
                ItemAmountWithData rewardItemData = this.data.Stage.UnlockReward;
                TransactionData transactionData = new TransactionData("stage_unlock_reward_receive", this.data.Stage.Reference);
                transactionData.Data.SetName(rewardItemData.ItemReference);

                // The grant happens as soon as the view is initialized, not when the player taps;
                // the modal only displays the rewards already granted.
                GrantedRewards rewardItem = Millionaire.Instance.User.Grant(this.data.Stage.UnlockReward, transactionData);

                Translation stageName = this.data.Stage.Name;

                ItemClaimModal.Data itemClaimData = new ItemClaimModal.Data
                (
                    title: TranslationStore.Format("stage_unlock_reward_modal.title", stageName),
                    grantedRewards: rewardItem,
                    description: TranslationStore.Format("stage_unlock_reward_modal.description", stageName),
                    buttonLabel: TranslationStore.Get("stage_unlock_reward_modal.button"),
                    textFormatter: StageUnlockHelper.FormatStageUnlockRewardAmountText(rewardItemData.ItemAmount),
                    onComplete: onClose
                );

                // Here tapping opens the modal instead of closing, and the modal's onComplete
                // closes the screen.
                onTap = () => EventManager.Trigger(EventKeys.ShowItemClaimModal, itemClaimData, true);
            }

            tapAnywhereButton.SetAction(onTap);
            stageNameText.text = this.data.Stage.Name;
            stageInfoText.text = this.data.Stage.InfoText;

            var stageSprite = stageBackgrounds.Get(this.data.Stage.Reference);
            // Every background image gets the same stage sprite.
            backgrounds.ForEach(b => b.sprite = stageSprite);

            // Clears experts from any previous Initialize so repeated showings do not stack items.
            expertInstantiator.DestroyAllObjects();

            var options = new ExpertOptionsData(
                false,
                false,
                false,
                false,
                false,
                true,
                true,
                false
            );
            List<Expert> experts = PlayerExpertStore.GetExpertsForStage(this.data.Stage.Reference, false);

            // Non legendary experts go into the shared list instantiator, and the legendary one
            // uses its own slot below.
            var smallExperts = experts.Filter(expert => !expert.Legendary);
            foreach (var expert in smallExperts)
            {
                var item = expertInstantiator.InstantiateOneOfMany<ExpertMenuItem>();
                item.Initialize(0, expert,
                    0, null, options);
            }

            // Display the legendary expert if it exists
            var legendary = experts.Find(expert => expert.Legendary);
            // Find returns the first legendary expert, so at most one is shown even if the stage
            // has several.
            if (legendary != null)
            {
                var item = legendaryExpertInstantiator.Instantiate<ExpertMenuItem>();
                item.Initialize(0, legendary,
                    0, null, options);
            }
            tapToContinueInstantiator.Instantiate<GameObject>();

            // Set last, so the screen cannot be dismissed before OnShown re-enables it.
            tapAnywhereButton.Interactable = false;
        }
    }
}
