/*
 * Shows a percent bonus label, and hides the whole sticker when told not to show it or when the
 * amount is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusSticker : MonoBehaviour
{
    [SerializeField] private Text bonusAmount = null;

    public void Initialize(int amount, bool show)
    {
        if (!show || amount <= 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // E.g. 25 displays as 25%.
        bonusAmount.text = amount + "%";
        gameObject.SetActive(true);
    }
}
