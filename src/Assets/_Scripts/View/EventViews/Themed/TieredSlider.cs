using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

// A slider with tiers spread evenly along it (the themed event's collection mountain). Each tier is reached at its own progress value;
// the slider's value runs piecewise between the tiers, so that it reaches a tier's place exactly at that tier's progress.
public class TieredSlider : MonoBehaviour
{
	[SerializeField] private Slider slider;
	[SerializeField] private MultiPrefabInstantiator tierInstantiator;

	private readonly List<TieredSliderTier> tiers = new List<TieredSliderTier>();
	private float progress;

	public int Progress { get { return Mathf.FloorToInt(progress); } }

	public int TotalProgress { get { return tiers.Count == 0 ? 0 : tiers[tiers.Count - 1].ProgressValue; } }

	public float SliderValue { get { return slider.value; } }

	public bool Interactable { set { slider.interactable = value; } }

	// Makes tierCount tiers; initializeTier(tier, index, cycle, progress) sets each one up, positionTier places its extras.
	public void Initialize<T>(int progress, int tierCount, int curCycle, UnityAction<T, int, int, int> initializeTier, UnityAction<T> positionTier) where T : TieredSliderTier
	{
		tierInstantiator.DestroyAllObjects();
		tiers.Clear();
		for (int i = 0; i < tierCount; i++)
		{
			tiers.Add(tierInstantiator.InstantiateOneOfMany<T>());
		}
		Refresh(progress, curCycle, initializeTier, positionTier);
	}

	// Sets the tiers up again (for a new cycle) from the given progress.
	public void Refresh<T>(int lastCompletedStepProgress, int curCycle, UnityAction<T, int, int, int> initializeTier, UnityAction<T> positionTier) where T : TieredSliderTier
	{
		progress = lastCompletedStepProgress;
		for (int i = 0; i < tiers.Count; i++)
		{
			T tier = (T)tiers[i];
			initializeTier(tier, i, curCycle, Progress);
			PlaceTier(tier, i);
			positionTier(tier);
			if (tier.ProgressValue <= Progress)
			{
				tier.SetCompletedState(true);
			}
		}
		slider.value = ValueAt(progress);
	}

	public TieredSliderTier GetLastCompletedTier(int progress)
	{
		return tiers.FindLast(tier => tier.ProgressValue <= progress);
	}

	// Moves the progress up to newProgress over time seconds a tier step; at each tier reached on the way, onTierReached(tier, resume)
	// runs and the animation waits for resume. onSliderValue follows the slider's value.
	public void AnimateProgress<T>(int newProgress, float time, UnityAction onComplete, UnityAction<T, UnityAction> onTierReached, UnityAction<float> onSliderValue) where T : TieredSliderTier
	{
		TieredSliderTier next = tiers.Find(tier => tier.ProgressValue > progress);
		if (progress >= newProgress)
		{
			progress = newProgress;
			onComplete.SafeInvoke();
			return;
		}

		bool reachesTier = next != null && next.ProgressValue <= newProgress;
		float stepEnd = reachesTier ? next.ProgressValue : newProgress;
		LeanTween.value(gameObject, value =>
			{
				progress = value;
				slider.value = ValueAt(progress);
				if (onSliderValue != null)
				{
					onSliderValue(slider.value);
				}
			}, progress, stepEnd, time)
			.setOnComplete(() =>
			{
				progress = stepEnd;
				UnityAction resume = () => AnimateProgress(newProgress, time, onComplete, onTierReached, onSliderValue);
				if (reachesTier)
				{
					onTierReached((T)next, resume);
				}
				else
				{
					resume();
				}
			});
	}

	// The slider value at a progress: tier i sits at (i + 1) / tierCount.
	private float ValueAt(float atProgress)
	{
		if (tiers.Count == 0)
		{
			return 0f;
		}

		float previous = 0f;
		for (int i = 0; i < tiers.Count; i++)
		{
			float reachedAt = tiers[i].ProgressValue;
			if (atProgress < reachedAt)
			{
				float part = reachedAt > previous ? (atProgress - previous) / (reachedAt - previous) : 1f;
				return (i + Mathf.Clamp01(part)) / tiers.Count;
			}
			previous = reachedAt;
		}
		return 1f;
	}

	private void PlaceTier(TieredSliderTier tier, int index)
	{
		var sliderRect = ((RectTransform)slider.transform).rect;
		tier.transform.localPosition = new Vector3(0f, sliderRect.yMin + sliderRect.height * (index + 1) / tiers.Count, 0f);
	}
}
