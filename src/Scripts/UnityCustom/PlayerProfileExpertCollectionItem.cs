/*
 * Shows one rarity row of the expert collection: a translated rarity name and an
 * owned-out-of-total count.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class PlayerProfileExpertCollectionItem : MonoBehaviour
    {
        [SerializeField] private Text rarityText;
        [SerializeField] private Text amountText;

        public void UpdateDisplay(Item.Rarities rarity, int ownedAmount, int allAmount)
        {
            // The translation key is built from the lower-cased enum name; e.g. Rare gives
            // item.card.rare.
            rarityText.text = TranslationStore.Get("item.card." + rarity.ToString().ToLowerInvariant());

            amountText.text = TextFormatter.Fraction(ownedAmount, allAmount);
        }
    }
}
