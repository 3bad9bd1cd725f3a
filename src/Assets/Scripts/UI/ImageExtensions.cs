using UnityEngine;
using UnityEngine.UI;

public static class ImageExtensions
{
	// Shows the sprite, or hides the image when there is none.
	public static void SetSpriteHideIfNull(this Image image, Sprite sprite)
	{
		image.sprite = sprite;
		image.gameObject.SetActive(sprite != null);
	}
}
