/*
 * Shows how many capsules have been collected out of the total; for example, 3 remaining out of 10
 * gives Fraction(7, 10).
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class FinigachaNumItemsCollectedDisplay : MonoBehaviour
{
	[SerializeField] private Text numItemsCollectedText = null;





    public void Initialize (int numCapsulesRemaining, int numCapsulesTotal)
    {
        numItemsCollectedText.text = TextFormatter.Fraction (numCapsulesTotal - numCapsulesRemaining, numCapsulesTotal);
	}
}
