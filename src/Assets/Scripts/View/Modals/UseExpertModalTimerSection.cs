/*
 * Shows an expert's cooldown time and, where the optional use-now widgets are assigned, a
 * hard-currency button that ends the cooldown at once. Initialize either hides the section or
 * stores the response and stage reference that UseNow and the display updates read later.
 * UpdateDisplay hides the section once the expert is ready, and it swaps between an enabled and a
 * disabled buy button depending on whether the user can afford the completion cost.
 */
using UnityEngine;
using UnityEngine.UI;

namespace View
{
	public class UseExpertModalTimerSection : MonoBehaviour
	{
		[Header("Common:")]
		[SerializeField]
		private Text clockText = null;
		
		[Header("Use Now Only:")]
		[SerializeField]
		private JButton useNowButton = null;
		[SerializeField]
		private Text buyCostText = null;
		[SerializeField]
		private GameObject disabledButton = null;
		[SerializeField]
		private Text disabledBuyCostText = null;
		
		private Game.PowerUps.ExpertResponse expertResponse;
		private string stageReference;
		
		public void Initialize(bool show, Game.PowerUps.ExpertResponse expertResponse, string stageReference)
		{
			// This early return leaves expertResponse unset, so the display methods rely on
			// Initialize having been called with show true.
			if(!show)
			{
				gameObject.SetActive(false);
				return;
			}

			this.expertResponse = expertResponse;
			this.stageReference = stageReference;
			
            if (useNowButton)
			{
				useNowButton.SetAction(UseNow);
			}
			
			UpdateDisplay();
		}

		public void UpdateTimeRemainingText()
		{
			clockText.text = TextFormatter.LongDuration(expertResponse.Expert.TimeRemaining.AfterDiscount);
		}

		public void UpdateDisplay()
		{
			var isReady = expertResponse.Expert.IsReady;
			gameObject.SetActive(!isReady);
			
			UpdateTimeRemainingText();
			
            // The cost and affordability logic runs only when all four optional use-now widgets
            // are assigned.
            if (useNowButton && buyCostText && disabledButton && disabledBuyCostText)
			{
				useNowButton.SetActive(!isReady);
				var cost = expertResponse.Expert.CompleteCost;
				var canAfford = Millionaire.Instance.User.CanAfford("hard_currency", cost);
				buyCostText.text = cost.ToString();

				disabledBuyCostText.text = cost.ToString();
				
				useNowButton.gameObject.SetActive(canAfford);
				disabledButton.SetActive(!canAfford);
			}
		}

		/// <summary>
		/// Spends the completion cost in hard currency, then raises the same QuestionUseExpert
		/// event that the expert row's button raises, carrying the stored response.
		/// </summary>
		private void UseNow()
		{
			var debitData = new TransactionData("expert_cooldown_spend", stageReference);
			debitData.Data.SetMatchId(null);
			Millionaire.Instance.User.Consume("hard_currency", debitData, expertResponse.Expert.CompleteCost);
			
			EventManager.Trigger(EventKeys.QuestionUseExpert, expertResponse);
		}

	}
}
