/*
 * Modal that offers the player an extra life after a wrong or timed-out answer. Initialize must
 * run before the modal is shown, because BeforeShow calls UpdateView, which reads the stored Data.
 * UpdateView picks inventory or purchase mode and writes UseStatus and UseType into that Data.
 * Both buttons call Use, which fires the lifeline event with the Data and then reads UseStatus.
 * Success runs OnUseCallback and dismisses the modal; Redirect may open the mini store.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtraLifeLifelineModal : GenericModal
{
    [SerializeField] private JButton tryAgainButton;
    [SerializeField] private JButton buyButton;
    [SerializeField] private Text titleText;
    [SerializeField] private Text infoText;
    [SerializeField] private Text quantityText;
    [SerializeField] private JText buyCostText;
    [SerializeField] private Text freeText;
    [SerializeField] private JButton closeButton;
    [SerializeField] private Image iconBackground;
    [SerializeField] private Image icon;
    [SerializeField] private Color disabledBackgroundColor;
    [SerializeField] private Color disabledIconColor;

    /// <summary>
    /// Holds the Data struct; UpdateView writes UseStatus and UseType into this field, not into the
    /// caller's copy.
    /// </summary>
    private Data data;

    public override bool HideWhenOtherModalShowsOnTop
    {
        get { return false; }
    }

    public void Initialize(Data data)
    {
        this.data = data;

        // Each lambda reads this.data when clicked, so the event gets the UseStatus and UseType
        // set in UpdateView. Both buttons share the same path; only one of them is visible at a
        // time.
        this.tryAgainButton.SetAction(() => { this.Use(EventManager.Action<Data>(EventKeys.QuestionUseExtraLifeLifeline, this.data)); });
        this.buyButton.SetAction(() => { this.Use(EventManager.Action<Data>(EventKeys.QuestionUseExtraLifeLifeline, this.data)); });

        // show back button and X button if its not the sample life they want to use
        if (!this.data.Free)
        {
            // Free offers get no close or back handler here, and UpdateView hides the close button
            // for them.
            SetCloseAndBackButtonAction(() =>
            {
                this.Dismiss(() =>
                {
                    // call the try again thing if they didnt buy
                    this.data.CancelCallback.SafeInvoke();
                });
            });
        }
    }

    protected override void BeforeShow()
    {
        UpdateView();
    }

    protected override void OnShowComplete()
    {
        base.OnShowComplete();

        GameTopBarHelper.OverrideTopBarConfigurationForExtraLifeModal();
      	TopBar.BringCanvasFront(gameObject.GetComponentInParent<Canvas>());
    }

    protected override void OnHideComplete()
    {
        base.OnHideComplete();

        GameTopBarHelper.ReturnToConfigurationForLastViewState();
        TopBar.SendCanvasBack();
    }

    private void UpdateView()
    {
        bool enableButtons;

        // A free offer always takes the purchase branch, even with items in stock. For example,
        // ItemCount 2 with Free false uses inventory, while ItemCount 2 with Free true or
        // ItemCount 0 shows the buy button.
        if (this.data.ItemCount > 0 && !data.Free)
        {
            this.tryAgainButton.gameObject.SetActive(true);
            this.buyButton.gameObject.SetActive(false);
            enableButtons = true;

            data.UseType = "inventory";
        }
        else
        {
            int cost = this.data.PowerUpTracker.CalcInGameCostForPowerup(this.data.Powerup);

            this.tryAgainButton.gameObject.SetActive(false);
            this.buyButton.gameObject.SetActive(true);
            this.buyCostText.TextComponent.text = cost.ToString();
            // When the offer is free, the cost is still shown but struck out, and freeText is
            // shown next to it.
            this.buyCostText.StrikeOut = data.Free;
            // No button is disabled here; the flag only colours the cost and picks UseStatus. For
            // example, a cost of 10 that the user cannot afford gives red text and Redirect, while
            // a free offer is always treated as affordable.
            enableButtons = data.Free || Millionaire.Instance.User.CanAfford("hard_currency", cost);
            this.buyCostText.TextComponent.color = enableButtons ? Color.white : Color.red;

            this.freeText.gameObject.SetActive(data.Free);

            this.closeButton.gameObject.SetActive(!data.Free);

            data.UseType = "purchase";
        }
        this.titleText.text = data.TriggerType == Data.TriggerTypes.Timeout ? TranslationStore.Get("extra_life_modal_timeout_title") : TranslationStore.Get("extra_life_modal_incorrect_title");
        this.infoText.text = data.TriggerType == Data.TriggerTypes.Timeout ? TranslationStore.Get("extra_life_modal_timeout_body") : TranslationStore.Get("extra_life_modal_incorrect_body");

        // Redirect makes Use send the player toward the store instead of reporting a successful
        // use.
        data.UseStatus = enableButtons ? Data.UseStatuses.Success : Data.UseStatuses.Redirect;
        this.quantityText.text = this.data.ItemCount.ToString();
        // The icon is dimmed whenever ItemCount is 0, even when the offer is free.
        SetIconEnable(this.data.ItemCount > 0);
    }

    private void SetIconEnable(bool enable)
    {
        if (enable)
        {
            this.iconBackground.color = Color.white;
            this.icon.color = Color.white;
        } else
        {
            this.iconBackground.color = disabledBackgroundColor;
            this.icon.color = disabledIconColor;
        }
    }

    /// <summary>
    /// The event action runs first, then the code branches on the UseStatus that UpdateView set. On
    /// Redirect without the mini_store test active, nothing further happens and the modal stays
    /// open.
    /// </summary>
    private void Use(UnityEngine.Events.UnityAction buttonAction)
    {
        buttonAction.SafeInvoke();

        if (data.UseStatus == Data.UseStatuses.Success)
        {
            this.data.OnUseCallback.SafeInvoke();
            Dismiss();
        }
        else if (data.UseStatus == Data.UseStatuses.Redirect)
        {
            if (ABTests.IsActive("mini_store"))
            {
                var miniStoreData = new MiniStoreData(
                  "hard_currency",
                  this.data.Powerup.Reference,
                  TranslationStore.Get("store.mini.ingame_out_of_currency_message.lifeline")
                );

                EventManager.Trigger(EventKeys.GoToStore, new GoToStoreData(miniStoreData), true);
            }
        }
    }

    /// <summary>
    /// Most fields are readonly inputs from the caller; UseStatus and UseType are mutable outputs
    /// filled in by the modal.
    /// </summary>
    public struct Data
    {
        public enum TriggerTypes { Incorrect, Timeout }
        public enum UseStatuses { Success, Redirect }

        public readonly Model.PowerUp Powerup;
        public readonly Model.PowerUpTracker PowerUpTracker;
        public readonly int ItemCount;
        public readonly bool Free;
        public readonly TriggerTypes TriggerType;
        public readonly System.Action CancelCallback;
        public readonly System.Action OnUseCallback;
        public UseStatuses UseStatus;
        public string UseType;

        /// <summary>
        /// The onClose argument is stored as OnUseCallback, which only runs after a successful use;
        /// cancelling runs CancelCallback instead.
        /// </summary>
        public Data(Model.PowerUp powerup, Model.PowerUpTracker powerUpTracker, int itemCount, bool free, TriggerTypes triggerType, System.Action cancelCallback, System.Action onClose)
        {
            Powerup = powerup;
            PowerUpTracker = powerUpTracker;
            ItemCount = itemCount;
            Free = free;
            TriggerType = triggerType;
            CancelCallback = cancelCallback;
            OnUseCallback = onClose;

            // defaults
            UseStatus = UseStatuses.Success;
            UseType = "unknown";
        }
    }

}
