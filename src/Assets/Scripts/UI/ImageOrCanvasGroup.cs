/*
 * Serializable holder of an image or a canvas group. When the image is set, it wins for both the
 * target and the alpha. The constructor fills only the image.
 */
using UnityEngine;
using UnityEngine.UI;

// Either an image or a canvas group, faded the same way (LeanTweenHelper's alpha tweens).
[System.Serializable]
public struct ImageOrCanvasGroup
{
	[SerializeField] private Image image;
	[SerializeField] private CanvasGroup canvasGroup;

	public ImageOrCanvasGroup(Image image)
	{
		this.image = image;
		canvasGroup = null;
	}

	public GameObject GameObject { get { return Target == null ? null : Target.gameObject; } }

	/// <summary>
	/// Needs one of the two set; with both null, Target is null and this throws.
	/// </summary>
	public RectTransform RectTransform { get { return (RectTransform)Target.transform; } }

	public float Alpha
	{
		set
		{
			if (image != null)
			{
				// Color is a struct, so it is copied, changed and assigned back.
				Color color = image.color;
				color.a = value;
				image.color = color;
			}
			else if (canvasGroup != null)
			{
				canvasGroup.alpha = value;
			}
		}
	}

	private Component Target { get { return image != null ? (Component)image : canvasGroup; } }
}
