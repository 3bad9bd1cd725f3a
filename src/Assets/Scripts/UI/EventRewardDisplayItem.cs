/*
 * Shows one event reward with its icon and a claim status, chosen by comparing the reward's cycle
 * and tier with the event's current cycle and last active tier. A reward is in one of three
 * states. It is not reached yet, already earned (tinted and checked), or available now (glowing
 * frame, star particle, IsAvailableNow set).
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRewardDisplayItem : MonoBehaviour {

    public struct Data {
        public readonly Model.ItemAmountWithData Reward;
        public readonly int RewardCycle;
        public readonly int RewardTierIdx;
        public readonly int EventCycle;
        public readonly int EventLastActiveRewardTierIdx;

        public Data(Model.ItemAmountWithData reward, int rewardCycle, int rewardTierIdx, int eventCycle, int eventLastActiveRewardTierIdx) {
            this.Reward = reward;
            this.RewardCycle = rewardCycle;
            this.RewardTierIdx = rewardTierIdx;
            this.EventCycle = eventCycle;
            this.EventLastActiveRewardTierIdx = eventLastActiveRewardTierIdx;
        }
    }


    [SerializeField]
    private GameObject rewardContainer;
    [SerializeField]
    private Text claimDescription;
    [SerializeField]
    private GameObject checkMark;
    [SerializeField]
    private TintGroup tintGroupRef;

    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Sprite glowingPanelFrameSprite;
    [SerializeField]
    private GameObject starParticle;

    public bool IsAvailableNow { get; private set; }

    public void Initialize(Data data) {
        ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(this.rewardContainer), ItemIconHelper.GetEventRewardIconDescriptor(data.Reward));
        // The checkmark and particle are cleared first, so only the branch taken below turns one
        // back on.
        this.checkMark.SetActive(false);
        this.starParticle.SetActive(false);

        var cyclesUntilReward = data.RewardCycle - data.EventCycle;

        if (data.EventCycle < data.RewardCycle) {
            // Example: reward cycle 4 and event cycle 2 give 2 cycles to go and the plural key. A
            // gap of 1 uses the singular key.
            string translationKey = string.Format("event_end_modal.reward.not_yet.{0}", (cyclesUntilReward > 1 ? "plural" : "singular"));
            this.claimDescription.text = TranslationStore.Format(translationKey, (data.RewardCycle - data.EventCycle));
        } else if (data.EventCycle > data.RewardCycle || (data.EventCycle == data.RewardCycle && data.EventLastActiveRewardTierIdx >= data.RewardTierIdx)) {
            this.claimDescription.text = (string) TranslationStore.Get("event_end_modal.reward.earned");
            this.tintGroupRef.Tint();
            this.checkMark.SetActive(true);
        } else {
            this.claimDescription.text = (string) TranslationStore.Get("event_end_modal.reward.available");
            backgroundImage.sprite = glowingPanelFrameSprite;
            starParticle.SetActive(true);
            IsAvailableNow = true;
        }
    }
}
