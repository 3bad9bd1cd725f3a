/*
 * Holds the view data for one gacha capsule and fills the info section of the capsule info modal.
 * That section has a close action, a collected-count display, a title formatted with the machine
 * or event name, and an optional collection-complete reward.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Read-only per-capsule data: which capsule it is, the item it holds, and whether it is claimed or
/// highlighted.
/// </summary>
public struct FinigachaCapsuleViewData {
    public readonly string CapsuleReference;
    public readonly Model.ItemAmountWithData Item;
    public readonly bool Claimed;
    public readonly bool Highlighted;

    public FinigachaCapsuleViewData(string capsuleReference, Model.ItemAmountWithData item, bool claimed, bool highlighted) {
        this.CapsuleReference = capsuleReference;
        this.Item = item;
        this.Claimed = claimed;
        this.Highlighted = highlighted;
    }
}


public class FinigachaInfoModalInfoSection : MonoBehaviour {

    [SerializeField]
    private JButton closeButton;
    [SerializeField]
    private Utilities.PrefabInstantiator completionRewardContainer;
    [SerializeField]
    private GameObject collectionCompleteRewardBlurb;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private FinigachaNumItemsCollectedDisplay numItemsCollectedDisplay;

    /// <summary>
    /// completionReward is only read when showCollectionCompleteReward is true.
    /// </summary>
    public void Initialize(string machineOrEventName, int numCapsulesRemaining, int numCapsulesTotal, bool showCollectionCompleteReward, Model.ItemAmountWithData completionReward, UnityAction closeAction) {        
        this.closeButton.SetAction(closeAction);
        this.numItemsCollectedDisplay.Initialize(numCapsulesRemaining, numCapsulesTotal);
        this.SetUpTitle(machineOrEventName);
        this.SetUpCollectionCompleteReward(showCollectionCompleteReward, completionReward);
    }

    private void SetUpTitle(string machineOrEventName) {
        titleText.text = TranslationStore.Format("finigacha_event.info_modal.title", machineOrEventName);
    }

    private void SetUpCollectionCompleteReward(bool showCollectionCompleteReward, Model.ItemAmountWithData completionReward) {
        this.collectionCompleteRewardBlurb.SetActive(showCollectionCompleteReward);
        // The icon is set only when the blurb is shown, so completionReward is not read otherwise.
        if(showCollectionCompleteReward) {
            ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(this.completionRewardContainer), new ItemIconHelper.IconDescriptor(completionReward));
        }
    }
}
