using UnityEngine;
using UnityEngine.UI;

// One icon of a flight of icons (coins to the top bar, event points to a progress bar): it shows an item's sprite and flies to a target,
// then hides. Its instantiator destroys the flight afterwards.
public class FlyingObject : MonoBehaviour
{
	private const float FLIGHT_TIME = 0.6f;
	private const float MAX_START_DELAY = 0.3f;

	[SerializeField] private Image image;
	[SerializeField] private SpriteDictionary itemSprites;

	public void SetSprite(Sprite sprite)
	{
		image.sprite = sprite;
	}

	public void SetSprite(string itemReference)
	{
		image.sprite = itemSprites.Get(itemReference);
	}

	public void PlayEffectOnTarget(GameObject target)
	{
		LeanTween.move(gameObject, target.transform.position, FLIGHT_TIME)
			.setDelay(Random.Range(0f, MAX_START_DELAY))
			.setEase(LeanTweenType.easeInQuad)
			.setOnComplete(() => gameObject.SetActive(false));
	}
}
