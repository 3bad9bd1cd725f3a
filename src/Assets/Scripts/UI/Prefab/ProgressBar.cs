/*
 * Drives a UI slider that shows progress as a count or a percentage, and can tint an image and
 * emit particles while it animates. AnimateProgress tweens the value through SetProgress on every
 * step. SetProgress clamps the value, writes the slider and refreshes the label unless SetText or
 * SetCyclingText has switched the label to custom text. That override stays on until
 * CancelTextOverride, and the next SetProgress then restores the numeric label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class ProgressBar : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Text progressCount;
    [SerializeField] private ParticleSystem progressSliderParticles;
    [SerializeField] private Image colorChangingImage;
    [SerializeField] private Color startColor;
    [SerializeField] private Color completeColor;
    [SerializeField] private bool percentage;
    
    /// <summary>
    /// Set only by AnimateProgress and still true after the tween ends, so later SetProgress calls
    /// keep recoloring until another AnimateProgress aims below max.
    /// </summary>
    private bool animatingTowardComplete;
    private float initialAnimValue;
    private bool textOverrideEnabled;
    private Coroutine cycleTextCoroutine;
    
    public void Initialize(int maxProgress = 0)
    {
        SetMaxProgress(maxProgress);
        SetParticlesActive(false);
    }

    public void SetMaxProgress(int maxProgress)
    {
        slider.maxValue = maxProgress;
    }

    public void SetProgress(float progress)
    {
        // Out-of-range input is pinned: with max 10, a progress of 12 shows 10. The label uses the
        // clamped value, while the color below uses the raw progress.
        var clampedProgress = Mathf.Clamp(progress, 0, slider.maxValue);
        
        slider.value = clampedProgress;

        ForceRendering();

        if (!textOverrideEnabled)
        {
            if (percentage)
            {
                progressCount.text = TextFormatter.Percent(slider.value / slider.maxValue, true);
            }
            else
            {
                // Both values are truncated to int, so a value of 3.7 is shown as 3.
                progressCount.text = TextFormatter.CommaFraction((int)slider.value, (int)slider.maxValue);
            }
        }

        if (animatingTowardComplete && colorChangingImage)
        {
            // The color runs from startColor at the tween's start value to completeColor at max:
            // starting at 40 with max 100, progress 70 gives 0.5, halfway.
            var lerpTime = Mathf.InverseLerp(initialAnimValue, slider.maxValue, progress);
            colorChangingImage.color = Color.Lerp(startColor, completeColor, lerpTime);
        }
    }

    public void SetText(string text)
    {
        progressCount.text = text;
        textOverrideEnabled = true;
    }

    public void SetCyclingText(string[] texts, float updateFreq)
    {
        textOverrideEnabled = true;
        KillCyclingTextCoroutine();
        cycleTextCoroutine = StartCoroutine(CycleProgressBarText(texts, updateFreq));
    }

    public void CancelTextOverride()
    {
        textOverrideEnabled = false;
    }
    
    public void AnimateProgress(int end, float duration, UnityAction onComplete = null)
    {
        SetParticlesActive(true);
        initialAnimValue = slider.value;
        animatingTowardComplete = end == slider.maxValue;
        LeanTween.value(gameObject, SetProgress, initialAnimValue, end, duration)
        .setEase(LeanTweenType.easeOutQuart)
        .setOnComplete(() =>
        {
            // Writes the exact target once more, then stops the particles and runs the callback.
            SetProgress(end);
            SetParticlesActive(false);
            onComplete.SafeInvoke();
        });
    }

    public void KillCyclingTextCoroutine()
    {
        if (cycleTextCoroutine != null)
        {
            this.Deschedule(cycleTextCoroutine);
            cycleTextCoroutine = null;
        }
    }

    private void OnDestroy()
    {
        KillCyclingTextCoroutine();
    }

    private void SetParticlesActive(bool active)
    {
        if (progressSliderParticles)
        {
            if (active)
            {
                progressSliderParticles.EnableEmission();
            }
            else
            {
                progressSliderParticles.DisableEmission();       
            }
        }
    }

    /// <summary>
    /// Shows each text for updateFreq seconds in order. After the last one the handle is cleared
    /// but the override stays on, so the final text remains.
    /// </summary>
    private IEnumerator CycleProgressBarText(string[] cyclingText, float updateFreq)
    {
        foreach (var text in cyclingText)
        {
            SetText(text);
            yield return new WaitForSeconds(updateFreq);
        }
        cycleTextCoroutine = null;
    }

    private void ForceRendering()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
