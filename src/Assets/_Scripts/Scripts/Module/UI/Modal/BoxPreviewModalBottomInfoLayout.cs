/*
 * Shows one of several bottom info displays under the box preview: a static label, a fixed unlock
 * time, or a ticking clock. Each Show method calls DisableAll first, so only one display is
 * visible and any earlier ticking stops. In clock mode the SimpleClock polls a function supplied
 * by the owner. The owner can pause the clock, animate it to a new value and resume it. A
 * flash-event time discount adds an icon and the pre-discount time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View;
using System;

public class BoxPreviewModalBottomInfoLayout : MonoBehaviour {
    [SerializeField] private GameObject timeDiscountIcon;

    [SerializeField] private GameObject anotherBoxInfoLabel;
    [SerializeField] private GameObject buyAndOpenLabel;
    [SerializeField] private GameObject remainingTimeClockLabel;
    [SerializeField] private Text previewUnlockTimeText;
    [SerializeField] private Text timeDiscountLabelText;

    [SerializeField] private SimpleClock remainingTimeClock;

    public void ShowAnotherBoxInfoText() {
        DisableAll();

        anotherBoxInfoLabel.SetActive(true);
    }

    public void ShowBuyAndOpenText() {
        DisableAll();

        buyAndOpenLabel.SetActive(true);
    }

    public void ShowPreviewUnlockTimeText(RemainingTimeData remainingTime) {
        DisableAll();

        previewUnlockTimeText.gameObject.SetActive(true);
        previewUnlockTimeText.text = TextFormatter.AbbreviatedDuration(remainingTime.AfterDiscount);

        ShowTimeDiscountDecorationIfApplicable(remainingTime);
    }

    /// <summary>
    /// Each clock poll also refreshes the discount decoration, so it follows discount changes, and
    /// gives the clock the discounted time.
    /// </summary>
    public void ShowTimeRemainingText(Func<RemainingTimeData> getRemainingTime) {
        DisableAll();

        remainingTimeClockLabel.SetActive(true);
        remainingTimeClock.gameObject.SetActive(true);
        remainingTimeClock.Initialize(() => {
            RemainingTimeData remainingTime = getRemainingTime();
            ShowTimeDiscountDecorationIfApplicable(remainingTime);

            return remainingTime.AfterDiscount;
        });
        remainingTimeClock.StartTicking();
    }

    public void PauseRemainingTimeUpdates() {
        remainingTimeClock.StopTicking();
    }

    public void ResumeRemainingTimeUpdates() {
        remainingTimeClock.StartTicking();
    }

    /// <summary>
    /// Runs in sequence: a 0.15 s wait, scaling the whole layout to 1.2x over 0.25 s, animating the
    /// clock text over 0.5 s, then scaling back over 0.25 s, about 1.15 s before onComplete. The
    /// caller should pause ticking first so polls don't fight the text.
    /// </summary>
    public void AnimateRemainingTimeToNewValue(RemainingTimeData newValue, UnityAction onComplete) {
        const float PRE_SCALE_UP_DELAY = 0.15f;
        const float SCALE_UP_TIME = .25f;
        const float SCALE_UP_SCALE_FACTOR = 1.2f;
        const float UPDATE_TEXT_TIME = 0.5f;
        const float SCALE_DOWN_TIME = .25f;

        ActionQueue queue = new ActionQueue();
        queue.EnqueueDelay(this, PRE_SCALE_UP_DELAY);
        queue.Enqueue(resume => LeanTween.scale(gameObject, Vector3.one * SCALE_UP_SCALE_FACTOR, SCALE_UP_TIME).setEase(LeanTweenType.easeOutQuad).SetOnComplete(resume));
        queue.Enqueue(resume => remainingTimeClock.AnimateText(newValue.AfterDiscount, UPDATE_TEXT_TIME, resume));
        queue.Enqueue(resume => LeanTween.scale(gameObject, Vector3.one, SCALE_DOWN_TIME).setEase(LeanTweenType.easeInQuad).SetOnComplete(resume));
        queue.EnqueueImmediateConsuming(onComplete);

        queue.Start();
    }

    private void ShowTimeDiscountDecorationIfApplicable(RemainingTimeData remainingTime) {
        // Shown only when the time is discounted and a flash event is among the discount reasons;
        // the label gives the duration before the discount.
        bool showDecoration = remainingTime.IsDiscounted && remainingTime.AffectedByDiscountReason(TimeDiscount.DiscountReason.FlashEvent);
        timeDiscountIcon.SetActive(showDecoration);
        timeDiscountLabelText.gameObject.SetActive(showDecoration);

        if (!showDecoration) {
            return;
        }

        timeDiscountLabelText.text = TranslationStore.Format("clock.discount.was", TextFormatter.AbbreviatedDuration(remainingTime.BeforeDiscount));
    }

    /// <summary>
    /// Also stops the clock, so leaving clock mode ends polling.
    /// </summary>
    private void DisableAll() {
        timeDiscountIcon.SetActive(false);

        anotherBoxInfoLabel.SetActive(false);
        buyAndOpenLabel.SetActive(false);
        previewUnlockTimeText.gameObject.SetActive(false);
        remainingTimeClockLabel.gameObject.SetActive(false);
        remainingTimeClock.gameObject.SetActive(false);

        timeDiscountLabelText.gameObject.SetActive(false);
        remainingTimeClock.StopTicking();
    }

    /// <summary>
    /// Stops polling while the layout is hidden; ResumeRemainingTimeUpdates or
    /// ShowTimeRemainingText restarts it.
    /// </summary>
    void OnDisable() {
        remainingTimeClock.StopTicking();
    }
}
