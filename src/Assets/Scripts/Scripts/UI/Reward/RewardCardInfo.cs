/*
 * Shows one earned reward card and animates how many of that item the player owns.
 * PlayCardAnimation stores the grant, resets the counters and fills the card for its item type,
 * deriving before and after counts from stored totals. It then fires the intro or the reveal
 * animator trigger. The intro raises animation event 0, which starts the reveal, and the reveal
 * schedules, after 0.9 seconds, the bonus badge step followed by the owned-quantity count-up;
 * event 1 marks the card as skippable. Tweens and the scheduled coroutine are kept in fields so
 * the next card can cancel them before it reuses the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RewardCardInfo : MonoBehaviour
{
    [SerializeField] private ColorDictionary insideFrameColorDictionary;
    [SerializeField] private ColorDictionary outsideFrameColorDictionary;
    [SerializeField] private ColorDictionary rarityColorDictionary;
    [SerializeField] private SpriteDictionary cardTypeSpriteDictionary;
    [SerializeField] private Utilities.PrefabInstantiator lifelineIconInstantiator;
    [SerializeField] private Animator cardAnimator;
    [SerializeField] private AnimationEventCallBack cardAnimatorCallBack;
    [SerializeField] private Image cardTypeImage;
    [SerializeField] private Image sliderFillImage;
    [SerializeField] private Color sliderUpgradeColor;
    [SerializeField] private LabelBadge lifelineCountLabel, expertCountLabel, currencyCountLabel;
    [SerializeField] private Text cardNameText, cardTypeText;
    [SerializeField] private GameObject cardCounterObject, lifelineObject;
    [SerializeField] private Slider expertCardSlider;
    [SerializeField] private View.RewardCard rewardCard;

    /// <summary>
    /// Set by animation event 1, and cleared whenever a new card starts or ResetReadyToSkip is
    /// called.
    /// </summary>
    public bool ReadyToSkip { get { return readyToSkip; } }
    private int TotalEarnedCount { get { return baseItemCount + bonusItemCount; } }

    /// <summary>
    /// Trigger names are hashed once, so SetTrigger does not hash the string for every card.
    /// </summary>
    private int cardIntroTriggerId = Animator.StringToHash("CardIntro"),
                cardRevealTriggerId = Animator.StringToHash("CardReveal");

    private Model.User user;
    private string itemRef;
    private int baseItemCount;
    private int bonusItemCount;
    /// <summary>
    /// Subtracted from stored totals to recover the count the player held before this grant.
    /// </summary>
    private int leftToAnimate;

    private bool readyToSkip;

    // Earned expert vars
    private int earnedExpertMaxQuantity;
    private bool earnedExpertIsMaxLevel;
    private bool earnedExpertIsNew;
    private Model.Item.Types earnedItemType;
    /// <summary>
    /// Start and end values of the owned-quantity count-up; when they are equal, no count-up plays.
    /// </summary>
    private long earnedItemCountBeforeGrant;
    private long earnedItemCountAfterGrant;
    /// <summary>
    /// The slider tween always starts from this value: the pre-grant count capped at the upgrade
    /// cost, or 1 for a max-level expert.
    /// </summary>
    private float expertCountSliderInitialValue;

    /// <summary>
    /// Handle of the delayed reveal callback, kept so that a new card can stop it before it fires.
    /// </summary>
    private Coroutine quantityCountCoroutine;
    /// <summary>
    /// Label and slider tweens of the current count-up, cancelled when the next card is
    /// initialized; the count-up sets this back to null when it completes.
    /// </summary>
    private TweenCollection curRunningTweens;

    public void PlayCardAnimation(Model.User user, string itemRef, int baseItemCount, int bonusItemCount,
        int leftToAnimate, bool skipIntro)
    {
        this.user = user;
        this.itemRef = itemRef;
        this.baseItemCount = baseItemCount;
        this.bonusItemCount = bonusItemCount;
        this.leftToAnimate = leftToAnimate;
        readyToSkip = false;
        // Counters are hidden and any pending count-up is stopped before the card is refilled, so
        // nothing from the previous card carries into this one.
        ResetCardCounters();
        InitializeCardInfo();

        // With skipIntro the reveal starts at once; otherwise the intro clip must raise animation
        // event 0 to reach the reveal.
        if (skipIntro)
        {
            TriggerCardRevealAnimation();
        }
        else
        {
            TriggerCardIntroAnimation();
        }
    }

    public void ResetReadyToSkip()
    {
        readyToSkip = false;
    }

    private void InitializeCardInfo()
    {
        // Cancels the previous card's count-up so it cannot keep writing into labels this card is
        // about to set.
        if (curRunningTweens != null)
        {
            curRunningTweens.Cancel(false);
            curRunningTweens = null;
        }

        rewardCard.InitializeCardInfo(itemRef);

        lifelineIconInstantiator.DestroyObject();

        Model.Item theItem = ItemStore.Get(itemRef);
        earnedItemType = theItem.Type;

        Color rarityColor = rarityColorDictionary.Get(theItem.Rarity.ToString());
        string rarityString = theItem.GetLocalizedRarityString();
        rewardCard.SetNewCardCountText(baseItemCount);
        if (earnedItemType == Model.Item.Types.Expert)
        {
            Model.PlayerExpert playerExpert = PlayerExpertStore.Get(itemRef);
            cardNameText.text = playerExpert.Expert.Name;
            cardTypeText.gameObject.SetActive(true);
            cardTypeText.text = TranslationStore.Format("cardinfo.cardTypeText", rarityString, TranslationStore.Get("item.expert"));
            cardTypeText.color = rarityColor;
            expertCardSlider.gameObject.SetActive(true);

            earnedExpertIsMaxLevel = playerExpert.IsMaxLevel;
            earnedExpertMaxQuantity = playerExpert.UpgradeCost.Amount(playerExpert.Reference);
            // The expert counts as new when the stored quantity equals leftToAnimate minus one.
            earnedExpertIsNew = PlayerItemStore.GetQuantity(itemRef) == (leftToAnimate - 1);
            var newExpertQuantity = earnedExpertIsNew ? 1 : 0;
            // Example: ItemCount 5 with leftToAnimate 2 gives a pre-grant count of 3, and the
            // result is clamped so it never goes below 0. With 2 base and 1 bonus card for an
            // expert that is not new, the after count is 6. For a new expert one card is not
            // counted, so a single new card leaves before and after equal and no count-up plays.
            earnedItemCountBeforeGrant = Math.Max(0, user.ItemCount(playerExpert.Reference) - leftToAnimate);
            earnedItemCountAfterGrant = earnedItemCountBeforeGrant + TotalEarnedCount - newExpertQuantity;

            // A max-level expert gets a slider whose value and max are both 1, so the bar shows
            // full; otherwise the value is capped at the upgrade cost.
            expertCountSliderInitialValue = earnedExpertIsMaxLevel ? 1.0f : Mathf.Min(earnedItemCountBeforeGrant, earnedExpertMaxQuantity);
            expertCardSlider.maxValue = earnedExpertIsMaxLevel ? 1.0f : earnedExpertMaxQuantity;
            InitExpertCount(earnedItemCountBeforeGrant);
            var canUpgrade = playerExpert.CanUpgrade(user);
            // The fill uses the upgrade color when the expert can upgrade or is already at max
            // level, and white otherwise.
            sliderFillImage.color = (canUpgrade || earnedExpertIsMaxLevel) ? sliderUpgradeColor : Color.white;

            //FTUE manager events
            if (PlayerExpertStore.All().Count == 1 && playerExpert.Level == 1 && user.ItemCount(itemRef) == 0)
            {
                FTUEManager.Trigger(Model.FTUE.Trigger.FirstExpertEarned);
            }
            else if (user.ItemCount(itemRef) > 0)
            {
                FTUEManager.Trigger(Model.FTUE.Trigger.FirstDuplicateExpert);
            }
            // The first two triggers exclude each other, but this check and the next run
            // independently of them, so several triggers can fire for one card.
            if (playerExpert.Reference == "expert_enola_janson")
            {
                FTUEManager.Trigger(Model.FTUE.Trigger.EnolaGranted);
            }
            if (playerExpert.HasCardsToUpgrade(user))
            {
                FTUEManager.Trigger(Model.FTUE.Trigger.FirstExpertUpgradePossible);
            }
        }
        else if (earnedItemType == Model.Item.Types.PowerUp)
        {
            cardNameText.text = theItem.Name;
            // Example: a stored quantity of 10 with leftToAnimate 3 gives 7 before; with 2 base
            // and 1 bonus, the count-up runs from 7 to 10.
            earnedItemCountBeforeGrant = PlayerItemStore.GetQuantity(itemRef) - leftToAnimate;
            earnedItemCountAfterGrant = earnedItemCountBeforeGrant + TotalEarnedCount;
            SetLifelineCountLabel(earnedItemCountBeforeGrant);
            cardTypeText.gameObject.SetActive(true);
            cardTypeText.text = TranslationStore.Format("cardinfo.cardTypeText", rarityString, TranslationStore.Get("item.lifeline"));
            cardTypeText.color = rarityColor;
            lifelineObject.SetActive(true);
            lifelineIconInstantiator.InstantiateByDictionary<Transform>(theItem.Reference);
        }
        else if (earnedItemType == Model.Item.Types.Currency)
        {
            cardNameText.text = theItem.Name;
            earnedItemCountBeforeGrant = PlayerItemStore.GetQuantity(itemRef) - leftToAnimate;
            earnedItemCountAfterGrant = earnedItemCountBeforeGrant + TotalEarnedCount;
            SetCurrencyCountLabel(earnedItemCountBeforeGrant);
            cardCounterObject.SetActive(true);
            cardTypeText.gameObject.SetActive(false);
            cardTypeImage.sprite = cardTypeSpriteDictionary.Get(itemRef);
        }
        else if (earnedItemType == Model.Item.Types.CollectionPoint)
        {
            Model.CollectionEvent collectionEvent = theItem.CollectionEventIfApplicable;
            // The plural key is chosen only when more than one base point was earned; with no
            // collection event the name argument is empty.
            string collectionName = TranslationStore.Format(baseItemCount > 1 ? "event.collection.point_name_in_giftbox.plural" : "event.collection.point_name_in_giftbox.singular",
                collectionEvent == null ? string.Empty : collectionEvent.Name);
            cardNameText.text = collectionName;

            // Without a collection event the pre-grant count is 0; otherwise the wallet amount for
            // leftToAnimate is used, clamped at 0.
            long countBeforeOpening = collectionEvent == null ? 0L : collectionEvent.ResultsWalletAmount(leftToAnimate);
            earnedItemCountBeforeGrant = Math.Max(countBeforeOpening, 0);
            earnedItemCountAfterGrant = earnedItemCountBeforeGrant + TotalEarnedCount;
            SetCurrencyCountLabel(earnedItemCountBeforeGrant);
            cardCounterObject.SetActive(true);
            cardTypeText.gameObject.SetActive(false);

            // Passes null when there is no collection event.
            cardTypeImage.SetSpriteHideIfNull(collectionEvent == null ? null : collectionEvent.Icon);
        }
        else if (earnedItemType == Model.Item.Types.Cosmetic)
        {
            cardNameText.text = theItem.Name;
            // A cosmetic always counts from 0 to 1, whatever the earned amounts.
            earnedItemCountBeforeGrant = 0;
            earnedItemCountAfterGrant = 1;
            cardTypeText.gameObject.SetActive(true);
            cardTypeText.text = TranslationStore.Format("cardinfo.cardTypeText", rarityString, EquippableItemStore.Get(theItem.Reference).SlotTranslation);
            cardTypeText.color = rarityColor;
        }
        else if (earnedItemType == Model.Item.Types.VIPProduct)
        {
            cardNameText.text = theItem.Name;
            earnedItemCountBeforeGrant = PlayerItemStore.GetQuantity(itemRef) - leftToAnimate;
            earnedItemCountAfterGrant = earnedItemCountBeforeGrant + TotalEarnedCount;
            // No counter label is set here; the count-up later writes to the currency label.
            cardTypeText.gameObject.SetActive(false);
        }

        SoundManager.PlaySound("Giftbox_CardRevealed");
    }

    private void PlayBonusAmountAnimationIfApplicable(UnityAction onComplete)
    {
        // With no bonus the completion runs immediately, so the count-up starts without the badge
        // step.
        if (bonusItemCount <= 0)
        {
            onComplete();
            return;
        }
        // Steps run in queue order once Consume is called: wait 0.15 s, show the bonus badge, wait
        // 0.30 s, count the card text from base to base plus bonus, then run onComplete.
        var queue = new Queue<UnityAction>();
        queue.EnqueueDelay(this, 0.15f);
        queue.EnqueueImmediateConsuming(() => rewardCard.ShowBonusBadge(true));
        queue.EnqueueDelay(this, 0.30f);
        queue.EnqueueImmediateConsuming(() => rewardCard.AnimateCountText(baseItemCount, baseItemCount + bonusItemCount));
        queue.EnqueueImmediateConsuming(onComplete);
        queue.Consume();
    }

    private void PlayOwnedQuantityCountUpAnimation()
    {
        // When the counts match, curRunningTweens stays as InitializeCardInfo left it.
        if (earnedItemCountBeforeGrant == earnedItemCountAfterGrant)
        {
            return;
        }

        UnityAction<long> labelAction = null;
        GameObject countGameObject = null;
        float initialScale = 0;
        // Picks the label setter, the label object and the grow scale for each type; power-ups
        // grow to 1.2 and the rest to 1.07, and the last four types share the currency label.
        switch (earnedItemType)
        {
            case Model.Item.Types.Expert:
                labelAction = count => SetExpertCountLabel(count);
                countGameObject = expertCountLabel.LabelObject;
                initialScale = 1.07f;
                break;
            case Model.Item.Types.PowerUp:
                labelAction = count => SetLifelineCountLabel(count);
                countGameObject = lifelineCountLabel.LabelObject;
                initialScale = 1.2f;
                break;
            case Model.Item.Types.Currency:
            case Model.Item.Types.CollectionPoint:
            case Model.Item.Types.Cosmetic:
            case Model.Item.Types.VIPProduct:
                labelAction = count => SetCurrencyCountLabel(count);
                countGameObject = currencyCountLabel.LabelObject;
                initialScale = 1.07f;
                break;
            default:
                break;
        }

        // Grows the label and counts it from the before value to the after value over 0.5 s; on
        // completion the tracked tweens are cleared.
        TweenCollection tc = LeanTweenHelper.GrowAndTweenText(countGameObject, labelAction,
            earnedItemCountBeforeGrant,
            earnedItemCountAfterGrant,
            Vector3.one * initialScale, 0.5f, () => { curRunningTweens = null; });
        if (earnedItemType == Model.Item.Types.Expert)
        {
            // The slider tween joins the same collection, so cancelling the count-up also stops
            // the slider.
            LTDescr sliderTween = SetExpertCountSlider(earnedItemCountAfterGrant, true);
            tc.Add(sliderTween);
        }

        curRunningTweens = tc;
    }

    private void ResetCardCounters()
    {
        cardCounterObject.SetActive(false);
        lifelineObject.SetActive(false);
        expertCardSlider.gameObject.SetActive(false);
        rewardCard.ShowBonusBadge(false);
        StopQuantityCountCoroutine();
    }

    private void InitExpertCount(long quantity)
    {
        // Sets the label and the slider instantly, without a tween, to the pre-grant count.
        SetExpertCountLabel(quantity);
        SetExpertCountSlider(quantity, false);
    }

    private void SetExpertCountLabel(long quantity)
    {
        string text;
        // Max level takes precedence over new, and only otherwise is the count shown as a fraction
        // of the upgrade cost.
        if (earnedExpertIsMaxLevel)
        {
            text = TranslationStore.Get("expert.max");
        }
        else if (earnedExpertIsNew)
        {
            text = TranslationStore.Get("reward_info_card.new_expert");
        }
        else
        {
            text = TextFormatter.Fraction((int)quantity, earnedExpertMaxQuantity);
        }
        expertCountLabel.UpdateText(text);
    }

    private LTDescr SetExpertCountSlider(long quantity, bool tween)
    {
        LTDescr tween1 = null;
        // Capped at the upgrade cost; for example, 12 cards against a cost of 10 fill the slider
        // to 10.
        var value = earnedExpertIsMaxLevel ? 1.0f : Mathf.Min(quantity, earnedExpertMaxQuantity);
        if (!tween)
        {
            expertCardSlider.value = value;
        }
        else
        {
            // Tweens over 0.35 s from the stored initial value, not from the slider's current
            // value; the returned tween is null when tween is false.
            tween1 = LeanTweenHelper.TweenSlider(expertCardSlider, expertCountSliderInitialValue, value,
                0.35f).setEase(LeanTweenType.easeInOutCirc);
        }

        return tween1;
    }

    private void SetLifelineCountLabel(long quantity)
    {
        lifelineCountLabel.UpdateText(quantity.ToString());
    }

    private void SetCurrencyCountLabel(long quantity)
    {
        currencyCountLabel.UpdateText(TextFormatter.Commas(quantity));
    }

    private void TriggerCardIntroAnimation()
    {
        cardAnimator.SetTrigger(cardIntroTriggerId);
    }

    private void TriggerCardRevealAnimation()
    {
        cardAnimator.SetTrigger(cardRevealTriggerId);

        StopQuantityCountCoroutine();
        // Stops any earlier scheduled count-up so that only one reveal callback is pending; after
        // 0.9 s the bonus step runs, followed by the owned-quantity count-up.
        quantityCountCoroutine = this.Schedule(0.9f, () =>
        {
            PlayBonusAmountAnimationIfApplicable(() => { PlayOwnedQuantityCountUpAnimation(); });
        });
    }

    private void OnAnimationCallback(int value)
    {
        // Event 0 comes from the intro clip and starts the reveal, event 1 allows skipping, and
        // any other value is ignored.
        switch (value)
        {
            case 0:
                TriggerCardRevealAnimation();
                break;
            case 1:
                readyToSkip = true;
                break;
        }
    }

    private void OnEnable()
    {
        // The card is subscribed only while enabled, so a disabled card ignores animator events.
        cardAnimatorCallBack.OnAnimationEvent += OnAnimationCallback;
    }
    
    private void OnDisable()
    {
        cardAnimatorCallBack.OnAnimationEvent -= OnAnimationCallback;
    }

    private void StopQuantityCountCoroutine()
    {
        if (quantityCountCoroutine != null)
        {
            // Clearing the field lets later calls treat the coroutine as gone.
            StopCoroutine(quantityCountCoroutine);
            quantityCountCoroutine = null;
        }
    }
}
