using UnityEngine;

// A tier on a TieredSlider: the progress at which it is reached, and how it shows being reached.
public abstract class TieredSliderTier : MonoBehaviour
{
	public int ProgressValue { get; protected set; }

	// initializingSlider: the tier was already reached when the slider was set up (no animation).
	public abstract void SetCompletedState(bool initializingSlider = false);
}
