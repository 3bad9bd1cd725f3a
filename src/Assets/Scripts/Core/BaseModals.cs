/*
 * Keeps one ready-made instance of each modal kind, each created in Awake from a prefab looked up
 * by the modal's type name. Each Show method fills its instance with the caller's data and then
 * pushes that instance's wrapper onto the shared modal view, which owns the stack. Because
 * instances are reused, every showing replaces the previous data. The quit modal is a second
 * ConfirmationModal instance with its own canvas sorted at 100. The back button goes to the
 * tutorial modal while it is active and the quit modal is not; otherwise it goes to the top of the
 * stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using FTUE = Model.FTUE;

public class BaseModals : MonoBehaviour, ICommonModalOwner
{
    [SerializeField]
    private ModalView modalView;
    [SerializeField]
    private MultiPrefabInstantiator modalInstantiator;

    private ConfirmationModal confirmationModal;
    private BoxPreviewModal boxPreviewModal;
    private PurchaseConfirmationModal purchaseConfirmationModal;
    private OutOfCurrencyModal outOfCurrencyModal;
    private FTUEModal ftueModal;
    private OfflineModal offlineModal;
    private ConfirmationModal quitModal;
    private SupportModal supportModal;
    private RatingPromptModal ratingPromptModal;
    private ItemClaimModal itemClaimModal;
    private PushNotificationModal pushNotificationModal;
    private CosmeticItemReceivedModal cosmeticItemReceivedModal;
    private VipTargetedMessageModal vipTargetedMessageModal;
    private LTOModal lTOModal;

    public int NumberOfModalsOnStack
    {
        get { return modalView.NumberOfModalsOnStack; }
    }

    /// <summary>
    /// Returns whether the back press was consumed. While the tutorial is showing, back advances
    /// the tutorial instead of closing anything, unless the quit modal is up over it. With an empty
    /// stack the &amp;&amp; stops before TopModal is read and the result is false.
    /// </summary>
    public bool CloseModalViaBackButton()
    {
        if (ftueModal.isActiveAndEnabled && !quitModal.isActiveAndEnabled)
        {
            return ftueModal.ProgressByBackButton();
        }

        return modalView.NumberOfModalsOnStack != 0 && modalView.TopModal.HandleBackButton();
    }

    public void CloseAll()
    {
        modalView.ForceDismissAll();
    }

    public void ShowConfirmationModal(ConfirmationModal.Data data)
    {
        confirmationModal.Initialize(data);
        Open(confirmationModal);
    }

    public void ShowPurchaseConfirmationModal(PurchaseConfirmationModalData data)
    {
        purchaseConfirmationModal.Initialize(data);
        Open(purchaseConfirmationModal);
    }

    public void ShowOutOfCurrencyModal(OutOfCurrencyModal.Data data)
    {
        outOfCurrencyModal.Initialize(data);
        Open(outOfCurrencyModal);
    }

    public void ShowBoxPreviewModal(BoxPreviewModal.Data data, UnityAction onClose = null)
    {
        boxPreviewModal.Initialize(data, onClose);
        Open(boxPreviewModal);
    }

    public void ShowQuitModal(ConfirmationModal.Data data)
    {
        quitModal.Initialize(data);
        Open(quitModal);
    }

    /// <summary>
    /// Initialize has to run before ShouldAbort is read, since the abort decision depends on the
    /// tutorial just given. On abort the tutorial is stopped and nothing is opened.
    /// </summary>
    public void ShowFTUEModal(FTUE tutorial)
    {
        ftueModal.Initialize(tutorial);
        if (ftueModal.ShouldAbort)
        {
            FTUEManager.Abort();
            return;
        }

        Open(ftueModal);
    }

    public void ShowOfflineModal(OfflineModal.Data data)
    {
        offlineModal.Initialize(data);
        Open(offlineModal);
    }

    public void ShowSupportModal(SupportModal.Data data)
    {
        supportModal.Initialize(data);
        Open(supportModal);
    }

    public void ShowRatingPromptModal(RatingPromptModal.Data data)
    {
        ratingPromptModal.Initialize(data);
        Open(ratingPromptModal);
    }
    public void ShowItemClaimModal(ItemClaimModal.Data data)
    {
        itemClaimModal.Initialize(data);
        Open(itemClaimModal);
    }

    public void ShowPushNotificationModal(PushNotificationModal.Data data = default(PushNotificationModal.Data), UnityAction onClose = null)
    {
        pushNotificationModal.Initialize(data, onClose);
        Open(pushNotificationModal);
    }

    public void ShowCosmeticItemReceivedModal(CosmeticItemReceivedModal.Data data, UnityAction onClose = null)
    {
        cosmeticItemReceivedModal.Initialize(data, onClose);
        Open(cosmeticItemReceivedModal);
    }

    public void ShowVipTargetedMessageModal(VipTargetedMessageModal.Data data)
    {
        vipTargetedMessageModal.Initialize(data);
        Open(vipTargetedMessageModal);
    }

    public void ShowLTOModal(LTOModal.Data data, UnityAction onClose = null)
    {
        lTOModal.Initialize(data, onClose);
        Open(lTOModal);
    }

    /// <summary>
    /// Only the top modal is affected, and only when its type is in the list; modals lower in the
    /// stack are left as they are.
    /// </summary>
    public void UnHideTopModalIfOfAMatchingType(List<Type> modalTypes)
    {
        modalView.UnhideTopModalIfOfAMatchingType(modalTypes);
    }

    public void HideTopModalIfOfAMatchingType(List<Type> modalTypes)
    {
        modalView.HideTopModalIfOfAMatchingType(modalTypes);
    }

    /// <summary>
    /// The prefab key defaults to typeof(T).ToString(), so for ConfirmationModal outside any
    /// namespace the key is "ConfirmationModal". When the instantiator has no such prefab the
    /// result is null, and the field assigned from it stays null.
    /// </summary>
    protected T InstantiateModal<T>(string prefabNameOverride = null) where T : GenericModal
    {
        var modalName = string.IsNullOrEmpty(prefabNameOverride) ? typeof(T).ToString() : prefabNameOverride;
        if (!modalInstantiator.SupportsPrefab(modalName))
        {
            return null;
        }

        var modal = modalInstantiator.InstantiateByDictionary<T>(modalName);
        // The wrapper's dismiss action is routed to the modal view, so a user closing the modal
        // goes through the view's stack handling.
        modal.InitializeWrapper(modalView.DismissByUserRequest);
        return modal;
    }

    /// <summary>
    /// Subclasses that override this should call it so that every field is filled. The quit modal
    /// must be created before InitializeQuitModal runs.
    /// </summary>
    protected virtual void Awake()
    {
        confirmationModal = InstantiateModal<ConfirmationModal>();
        purchaseConfirmationModal = InstantiateModal<PurchaseConfirmationModal>();
        outOfCurrencyModal = InstantiateModal<OutOfCurrencyModal>();
        ftueModal = InstantiateModal<FTUEModal>();
        offlineModal = InstantiateModal<OfflineModal>();
        // The same ConfirmationModal prefab is instantiated a second time, so the quit prompt has
        // its own instance and state.
        quitModal = InstantiateModal<ConfirmationModal>();
        supportModal = InstantiateModal<SupportModal>();
        boxPreviewModal = InstantiateModal<BoxPreviewModal>();
        ratingPromptModal = InstantiateModal<RatingPromptModal>();
        itemClaimModal = InstantiateModal<ItemClaimModal>();
        pushNotificationModal = InstantiateModal<PushNotificationModal>();
        cosmeticItemReceivedModal = InstantiateModal<CosmeticItemReceivedModal>();
        vipTargetedMessageModal = InstantiateModal<VipTargetedMessageModal>();
        lTOModal = InstantiateModal<LTOModal>();
        InitializeQuitModal();
    }

    protected void InitializeQuitModal()
    {
        quitModal.gameObject.SetActive(true);
        quitModal.gameObject.name = "QuitModal";

        // The added Canvas has overrideSorting set with order 100, so it sorts apart from its
        // parent canvas and above any sibling with a lower order. The GraphicRaycaster is needed
        // for its buttons to receive clicks on that nested canvas.
        var canvas = quitModal.gameObject.AddComponent<Canvas>();
        quitModal.gameObject.AddComponent<GraphicRaycaster>();

        canvas.overrideSorting = true;
        canvas.sortingOrder = 100;

        // The object is left inactive, so the quit modal stays hidden until it is opened.
        quitModal.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pushes the interface's outer wrapper and does not clear a dismiss callback.
    /// </summary>
    protected void Open(IModal modal)
    {
        modalView.Open(modal.OuterModalWrapper);
    }

    protected void Open(GenericModal modal)
    {
        // Runs after the caller's Initialize, so a dismiss callback left on the reused instance
        // from an earlier showing does not fire again.
        modal.ClearDismissCallback();
        modalView.Open(modal.Wrapper);
    }
}
