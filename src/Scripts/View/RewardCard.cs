/*
 * Renders one reward card for an item. Frame colors come from its rarity or from the "Currency"
 * key, the content is a prefab or an icon chosen by item type, and the count text uses a format
 * that depends on the type. InitializeCardInfo must run before SetNewCardCountText or
 * AnimateCountText, because it sets the formatter they call. Each call clears the previous
 * content, so one card can be reused for different items.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View {
	public class RewardCard : MonoBehaviour {
		[SerializeField]
		private ColorDictionary insideFrameColorDictionary;
		[SerializeField]
		private ColorDictionary outsideFrameColorDictionary;
		[SerializeField]
		private PrefabInstantiator cardInstantiator;
		[SerializeField]
		private PrefabInstantiator expertInstantiator;
		[SerializeField]
		private Image insideFrameImage;
		[SerializeField]
		private Image outsideFrameImage;
		[SerializeField]
		private Text newCardCountText;
		[SerializeField]
		private GameObject bonusBadge;
		[SerializeField]
		private Animator cardAnimator;
		[SerializeField]
		private Text cosmeticItemName;

		/// <summary>
		/// The trigger name is hashed once per card, not on every flip.
		/// </summary>
		private int cardFlipTrigger = Animator.StringToHash("CardFlipTrigger");

		/// <summary>
		/// Currency uses plain comma grouping, and the other handled types add LeadingMult on top.
		/// For an item type none of the branches matches, the formatter keeps its previous value.
		/// </summary>
		private System.Func<long, string> countFormatter;
		private GameObject cosmeticIcon;
		/// <summary>
		/// The cosmetic icon is destroyed on its own because it is tracked in cosmeticIcon rather
		/// than created through an instantiator.
		/// </summary>
		public void InitializeCardInfo(string itemReference) {
			cardInstantiator.DestroyObject();
			expertInstantiator.DestroyObject();

			if (cosmeticIcon) {
				Destroy(cosmeticIcon);
				cosmeticIcon = null;
			}

			var item = ItemStore.Get(itemReference);

			// Rarity's string form is the key for both color dictionaries. Some branches below
			// override it with "Currency".
			var rarity = item.Rarity.ToString();

			insideFrameImage.color = insideFrameColorDictionary.Get(rarity);
			outsideFrameImage.color = outsideFrameColorDictionary.Get(rarity);

			// Experts show the player's expert sprite in the expert slot instead of a card prefab.
			if (item.Type == Item.Types.Expert) {
				countFormatter = amount => TextFormatter.LeadingMult(TextFormatter.Commas(amount));

				var playerExpert = PlayerExpertStore.Get(itemReference);
				var expertItem = expertInstantiator.Instantiate<ExpertItem>();
				expertItem.Initialize(playerExpert.Expert.SpriteInfo, false);
			} else if (item.Type == Item.Types.PowerUp) {
				countFormatter = amount => TextFormatter.LeadingMult(TextFormatter.Commas(amount));
				outsideFrameImage.color = outsideFrameColorDictionary.Get(rarity);
				insideFrameImage.color = insideFrameColorDictionary.Get(rarity);
				var powerUpItem = cardInstantiator.InstantiateByDictionary<RectTransform>(itemReference);
			} else if (item.Type == Item.Types.Currency) {
				countFormatter = TextFormatter.Commas;
				insideFrameImage.color = insideFrameColorDictionary.Get("Currency");
				outsideFrameImage.color = outsideFrameColorDictionary.Get("Currency");
				var currencyItem = cardInstantiator.InstantiateByDictionary<RectTransform>(itemReference);
			} else if (item.Type == Item.Types.CollectionPoint) {
				var collectionEvent = item.CollectionEventIfApplicable;
				countFormatter = amount => TextFormatter.LeadingMult(TextFormatter.Commas(amount));
				insideFrameImage.color = insideFrameColorDictionary.Get("Currency");
				outsideFrameImage.color = outsideFrameColorDictionary.Get("Currency");
				var collectionPointItem = cardInstantiator.InstantiateByDictionary<RectTransform>("collection_point");
				collectionPointItem.GetComponent<CollectionPointRewardCard>().Initialize(collectionEvent == null ? null : collectionEvent.Icon);
			} else if (item.Type == Item.Types.Cosmetic) {
				countFormatter = amount => TextFormatter.LeadingMult(TextFormatter.Commas(amount));
				insideFrameImage.color = insideFrameColorDictionary.Get("Currency");
				outsideFrameImage.color = outsideFrameColorDictionary.Get("Currency");

				cosmeticIcon = ItemIconHelper.Instance.SetIcon(
					new ItemIconHelper.ContainerDescriptor(cardInstantiator.gameObject), 
					new ItemIconHelper.IconDescriptor(itemReference)
				);
			} else if (item.Type == Item.Types.VIPProduct) {
				countFormatter = amount => TextFormatter.LeadingMult(TextFormatter.Commas(amount));
				outsideFrameImage.color = outsideFrameColorDictionary.Get(rarity);
				insideFrameImage.color = insideFrameColorDictionary.Get(rarity);
				var vipProductItem = cardInstantiator.InstantiateByDictionary<RectTransform>(itemReference);
			}
		}

		public void SetNewCardCountText(long amount) {
			newCardCountText.text = countFormatter(amount);
		}

		/// <summary>
		/// Tweens the text from one value to the other over 0.45 seconds, formatting each step like
		/// SetNewCardCountText.
		/// </summary>
		public void AnimateCountText(int from, int to) {
			LeanTweenHelper.TweenCount(newCardCountText, from, to, .45f, count => countFormatter(count));
		}

		public void ShowBonusBadge(bool show) {
			bonusBadge.SetActive(show);
		}

		/// <summary>
		/// Cards without an animator skip the flip and stay as they are.
		/// </summary>
		public void PlayCardFlipAnimation() {
			if (!cardAnimator) {
				return;
			}
			cardAnimator.SetTrigger(cardFlipTrigger);
		}
	}
}
