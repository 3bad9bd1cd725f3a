using UnityEngine;
using UnityEngine.UI;

// Marks an image of a prefab whose sprite is swapped at run time (e.g. for the player's league tier icon in a league offer).
public class SpriteSwapper : MonoBehaviour
{
	[SerializeField] private Image image;

	public void SetSprite(Sprite sprite)
	{
		image.sprite = sprite;
	}
}
