/*
 * Runs a single top-bar instance through static methods: Awake stores it, OnDestroy clears it, and
 * every static call except ToggleInput dereferences it without a check. It shows soft and hard
 * currency totals cached in its own fields; UpdateValues reloads them from the user and
 * ChangeValues shifts them by deltas, tweening the text when asked. Currency panels can be lifted
 * above other canvases by reference-counted reasons. ChangeValuesWithFlyingIcons chains that lift,
 * a flying-icon animation and the count tween, then releases the panel.
 */
using System.Collections.Generic;
using Model;
using Utilities;
//using Utilities.Extensions;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
    static TopBar instance;

    [SerializeField] private Canvas topBarCanvas;
    [SerializeField] private HorizontalLayoutGroup layoutGroup;
    [SerializeField] private GameObject backgroundImage;
    [SerializeField] private GameObject bottomLineImage;
    [SerializeField] private GameObject iPhoneXFillImage;

    [SerializeField] private JButton settingsButton;
    [SerializeField] private JButton softStoreButton;
    [SerializeField] private JButton hardStoreButton;

    [SerializeField] private GameObject softPlusIcon;
    [SerializeField] private GameObject hardPlusIcon;

    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject softPanel;
    [SerializeField] private GameObject hardPanel;
    [SerializeField] private Text softText;
    [SerializeField] private Text hardText;

    [SerializeField] private GameObject coinIcon;
    [SerializeField] private GameObject gemIcon;

    [SerializeField] private TweenAnimator tweenAnimator;
    [SerializeField] private MultiPrefabInstantiator coinInstantiator;
    [SerializeField] private MultiPrefabInstantiator hardCurrencyInstantiator;

    private bool initialized;
    /// <summary>
    /// Values currently displayed. ChangeValues adds to these rather than to the user's item
    /// counts, so they can drift from the user until UpdateValues runs.
    /// </summary>
    private long currentSoftCurrency;
    private long currentHardCurrency;
    /// <summary>
    /// Sort order captured at Initialize, which SendCanvasBack restores; before Initialize it is 0.
    /// </summary>
    private int canvasSortOrder;
    private bool inputEnabled = true;

    /// <summary>
    /// Reasons currently holding each panel in front; the panel drops back only once its list is
    /// empty.
    /// </summary>
    private List<string> hardCurrencyPanelBringForwardReasons = new List<string>();
    private List<string> softCurrencyPanelBringForwardReasons = new List<string>();

    public static void Initialize()
    {
        // Guarded so repeated calls don't re-bind the buttons or re-capture a sort order that
        // BringCanvasFront may have changed.
        if (!instance.initialized)
        {
            instance.settingsButton.SetAction(instance.OpenSettings);
            instance.softStoreButton.SetAction(() =>
            {
                instance.GoToStore("soft_currency");
            });
            instance.hardStoreButton.SetAction(() =>
            {
                instance.GoToStore("hard_currency");
            });

            instance.canvasSortOrder = instance.topBarCanvas.sortingOrder;
                
            UpdateValues(false);
            instance.initialized = true;
        }
    }

    public static void ToggleStoreButtons(bool coin, bool gem)
    {
        instance.softStoreButton.SetActive(coin);
        instance.hardStoreButton.SetActive(gem);
        instance.softPlusIcon.SetActive(coin);
        instance.hardPlusIcon.SetActive(gem);
    }

    public static void TogglePanelsWithLayouts(bool settings, bool coin, bool gem, bool? showBackground)
    {
        instance.settingsPanel.SetActive(settings);
        instance.softPanel.SetActive(coin);
        instance.hardPanel.SetActive(gem);

        // A null showBackground leaves the background, bottom line and fill images as they are.
        if (showBackground.HasValue)
        {
            instance.backgroundImage.SetActive(showBackground.Value);
            instance.bottomLineImage.SetActive(showBackground.Value);
            instance.iPhoneXFillImage.SetActive(showBackground.Value);
        }
    }

    private void GoToStore(string itemName)
    {
        // Store and settings buttons do nothing while ToggleInput(false) is in effect.
        if (!instance.inputEnabled)
        {
            return;
        }
        
        var data = new GoToStoreData(new MiniStoreData(itemName, "user"), new LobbyStoreData(itemName), false);
        EventManager.Trigger(EventKeys.GoToStore, data, true);
    }

    private void OpenSettings()
    {
        if (!instance.inputEnabled)
        {
            return;
        }

        EventManager.Trigger(EventKeys.ShowSettingsModal, true);
    }

    public static void UpdateValues(bool animate = true)
    {
        var user = Millionaire.Instance.User;
    
        UpdateTexts(user.ItemCount("soft_currency"), user.ItemCount("hard_currency"), animate);
    }

    public static void ChangeValues(long softAmount, long hardAmount, bool animate, UnityAction onAnimationComplete = null)
    {
        // Example: with soft 1000 displayed, ChangeValues(250, 0, true, cb) tweens soft to 1250
        // and runs cb when that tween completes; hard is unchanged, so it isn't tweened.
        UpdateTexts
        (
            instance.currentSoftCurrency + softAmount,
            instance.currentHardCurrency + hardAmount,
            animate,
            onAnimationComplete
        );
    }

    public static void BringCanvasFront(Canvas referenceCanvas)
    {
        if (referenceCanvas)
        {
            // Places the top bar one above the reference: a reference order of 5 gives 6.
            instance.topBarCanvas.sortingOrder = referenceCanvas.sortingOrder + 1;
        }
    }

    public static void SendCanvasBack()
    {
        instance.topBarCanvas.sortingOrder = instance.canvasSortOrder;
    }

    /// <summary>
    /// Gives the currency panel its own canvas with overridden sorting so that it is drawn in front.
    /// </summary>
    /// <param name="currencyRef">The currency being affected.</param>
    /// <param name="reason">A string that is added to a list that keeps track of which sources are controlling it.</param>
    public static void BringFront(string currencyRef, string reason)
    {
        GameObject panel = null;
        List<string> reasonList = null;
        switch (currencyRef)
        {
            case "soft_currency":
                panel = instance.softPanel;
                reasonList = instance.softCurrencyPanelBringForwardReasons;
                break;
            case "hard_currency":
                panel = instance.hardPanel;
                reasonList = instance.hardCurrencyPanelBringForwardReasons;
                break;
        }

        // A duplicate reason is ignored, so one source that brings the panel front twice needs
        // only one SendBack.
        if (reasonList.Contains(reason))
        {
            return;
        }

        reasonList.Add(reason);

        // Only the first reason changes the panel; later ones just record that they also need it
        // in front.
        if (reasonList.Count > 1)
        {
            return;
        }

        var canvas = panel.GetComponent<Canvas>();
        var graphicRaycaster = panel.GetComponent<GraphicRaycaster>();
        if (canvas == null)
        {
            canvas = panel.AddComponent<Canvas>();
        }
        if (graphicRaycaster == null)
        {
            // A nested Canvas needs its own GraphicRaycaster for its buttons to receive clicks.
            panel.AddComponent<GraphicRaycaster>();
        }

        if (canvas != null)
        {
            canvas.overrideSorting = true;
            // Override sorting with order 20 draws the panel above canvases with lower orders.
            canvas.sortingOrder = 20;
        }
    }

    /// <summary>
    /// Removes a reason from the list, only reverting the change if that list becomes empty.
    /// </summary>
    public static void SendBack(string currencyRef, string reason)
    {
        GameObject panel = null;
        List<string> reasonList = null;
        switch (currencyRef)
        {
            case "soft_currency":
                panel = instance.softPanel;
                reasonList = instance.softCurrencyPanelBringForwardReasons;
                break;
            case "hard_currency":
                panel = instance.hardPanel;
                reasonList = instance.hardCurrencyPanelBringForwardReasons;
                break;
        }

        // Unknown reasons are ignored. Example: add reasons a then b; SendBack a leaves b and the
        // panel stays in front; SendBack b empties the list and turns override sorting off.
        if (reasonList.Contains(reason))
        {
            reasonList.Remove(reason);
        }
        else
        {
            return;
        }

        if (!reasonList.IsEmpty())
        {
            return;
        }

        // The added Canvas and GraphicRaycaster stay on the panel; only override sorting is
        // switched off, which returns the panel to its parent's ordering.
        var canvas = panel.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = false;
        }
    }

    public static GameObject GetCurrencyIcon(string iconRef)
    {
        // Any reference other than hard_currency yields the coin icon.
        return iconRef == "hard_currency"
            ? instance.gemIcon
            : instance.coinIcon;
    }

    public static void ChangeValuesWithFlyingIcons(string itemReference, int amount, string location, RectTransform source, UnityAction onComplete)
    {
        // The reason includes the location, so flights from different locations each hold the
        // panel, while two from the same location share one entry.
        BringFront(itemReference, $"tween_value_{location}");

        instance.PlayFlyingIconAnimation(itemReference, amount, source, () =>
        {
            ChangeValues
            (
                itemReference == "soft_currency" ? amount : 0,
                itemReference == "hard_currency" ? amount : 0,
                true,
                () =>
                {
                    SendBack(itemReference, $"tween_value_{location}");
                    // Invoke is called directly here, so callers must pass a non-null onComplete.
                    onComplete.Invoke();
                }
            );
        });
    }

    public static void ToggleInput(bool enable)
    {
        if (instance)
        {
            instance.inputEnabled = enable;
        }
    }

    private static void UpdateTexts(long newSoftAmount, long newHardAmount, bool animate, UnityAction onAnimationComplete = null)
    {
        // Tracks whether a tween will deliver the completion callback; if neither tween runs, the
        // callback is invoked at the end.
        var animatingText = false;
        
        if (animate)
        {
            // Negative or unchanged amounts are not tweened.
            if (newSoftAmount >= 0 && newSoftAmount != instance.currentSoftCurrency)
            {
                LeanTweenHelper.TweenCashWithComma(instance.softText, instance.currentSoftCurrency, newSoftAmount, 1.3f).SetOnComplete(onAnimationComplete);
                animatingText = true;
            }

            if (newHardAmount >= 0 && newHardAmount != instance.currentHardCurrency)
            {
                // The callback goes on the soft tween when there is one and on this one otherwise,
                // so it runs once.
                LeanTweenHelper.TweenCashWithComma(instance.hardText, instance.currentHardCurrency, newHardAmount, 1f).SetOnComplete(animatingText ? null : onAnimationComplete);
                animatingText = true;
            }
        }

        // Cached values update immediately, before any tween finishes, so a following ChangeValues
        // adds to the target rather than to the number on screen.
        instance.currentSoftCurrency = newSoftAmount;
        instance.currentHardCurrency = newHardAmount;

        if (!animate)
        {
            instance.softText.text = instance.currentSoftCurrency.Commas();
            instance.hardText.text = instance.currentHardCurrency.Commas();

        }

        if (!animatingText)
        {
            onAnimationComplete.SafeInvoke();
        }
    }

    private void PlayFlyingIconAnimation(string itemReference, int amount, RectTransform source, UnityAction onComplete)
    {
        // Items without an instantiator skip the animation and complete at once.
        var instantiator = GetIconInstantiatorForItem(itemReference);

        if (instantiator == null)
        {
            onComplete.SafeInvoke();
            return;
        }

        //flying icons will match the height of the source rect
        var iconScaleRatio = source.rect.height / ((RectTransform) instantiator.transform).rect.height;
        
        // Spawns at most 15 icons: an amount of 40 gives 15, 3 gives 3, and zero or less gives
        // none.
        for (int i = 0; i < Mathf.Min(15, amount); i++)
        {
            var icon = instantiator.InstantiateOneOfMany<FlyingObject>();
            icon.SetSprite(itemReference);
            icon.transform.position = source.position;
            // Scale is the ratio above plus 10%: a source 60 high over an instantiator 40 high
            // gives 1.5, so 1.65.
            icon.transform.localScale = Vector3.one * iconScaleRatio * 1.1f;
            icon.PlayEffectOnTarget(instantiator.gameObject);
        }

        // Completion follows the tweenAnimator clip named after the item rather than the
        // individual icons; all icons are destroyed before the callback.
        tweenAnimator.PlayAnimationByName(itemReference, null, null, () =>
        {
            instantiator.DestroyAllObjects();
            onComplete.SafeInvoke();
        });
    }

    private MultiPrefabInstantiator GetIconInstantiatorForItem(string itemReference)
    {
        switch (itemReference)
        {
            case "soft_currency":
                return coinInstantiator;
            case "hard_currency":
                return hardCurrencyInstantiator;
            default:
                return null;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
