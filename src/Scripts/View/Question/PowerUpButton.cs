/*
 * Manages one power-up button during a question. It works out whether its power-up can be used and
 * afforded, picks one of four visual states, and on tap acts according to that state: it requests
 * use, queues the mini store, or does nothing. UpdateQuantityAndEnabled is where the state is
 * recomputed. Initialize calls it once, and later calls pass flags that decide whether an earlier
 * use stays marked. The tap handler switches on the state field, so the state must be set through
 * one of the Set...State methods.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;
using System.Linq;

namespace View {
	/// <summary>
	/// The player can only use a PowerUp once per question. Afterwards, it's disabled.
	/// Upon pressing a PowerUp, the button triggers EventKeys.PowerupUseRequested.
	/// </summary>
	public class PowerUpButton : MonoBehaviour {
		private enum State {
			Usable,
			HasBeenUsed,
			CantAfford,
			CantUse
		}

		[SerializeField] private Color disabledBackgroundColor;
		[SerializeField] private Color enabledBackgroundColor;
		[SerializeField] private Color disabledIconColor;
		[SerializeField] private Color enabledIconColor;
		[SerializeField] private JButton button;
		[SerializeField] private string powerupReference;
		[SerializeField] private Image iconBackground;
		[SerializeField] private Image icon;
		[SerializeField] private GameObject quantityObject;
		[SerializeField] private Text quantityText;
		[SerializeField] private GameObject costObject;
		[SerializeField] private Text costText;

		private PowerUpTracker powerUpTracker;
		private bool hasBeenUsed;
		private State state;

		/// <summary>
		/// Looked up from the store by the serialized reference each time it is read.
		/// </summary>
		public PowerUp PowerUp { get { return PowerUpStore.Get(powerupReference); } }

		public void Initialize(User user, PowerUpTracker powerUpTracker) {
			this.powerUpTracker = powerUpTracker;
			button.SetAction(OnPowerUpButtonTapped);
			UpdateQuantityAndEnabled(user);
		}

		public void UpdateQuantityAndEnabled(User user, bool justUsed = false, bool resetUsed = true) {
			var canAfford = false;
			var canUse = true;
			var powerUp = PowerUp;
			// The expert item counts as usable only while at least one player expert is ready.
			if (powerUp.Reference == "powerup_expert_item") {
                var readyExperts = PlayerExpertStore.All().Filter(expert => expert.IsReady).Count;
                canUse = readyExperts > 0;
			}
			var cost = powerUpTracker.CalcInGameCostForPowerup(powerUp);
            var quantity = 0;
			// Item power-ups are affordable with stock in hand or enough hard currency. For
			// example, with 0 in stock and a cost of 20, the user must be able to afford 20 hard
			// currency.
			if (powerUp.IsItem) {
				quantity = (int)user.ItemCount(powerupReference);
				canAfford = quantity > 0 || user.CanAfford("hard_currency", cost);
			} else {
				// For the expert power-up, quantity is the ready count, while affordability only
				// needs at least one owned expert. The friend expert is gated by the user's level.
				// Any other non-item power-up keeps quantity 0 and is not affordable.
				if (powerUp.Reference == "powerup_expert") {
                    var readyExperts = PlayerExpertStore.All().Filter(expert => expert.IsReady).Count;
                    quantity = readyExperts;
                    canAfford = PlayerExpertStore.All().Count > 0;
				} else if (powerUp.Reference == "powerup_friend_expert") {
					quantity = FriendExpertManager.AvailableCount;
					canAfford = Millionaire.Instance.User.Level >= SettingsStore.GetInt("phone_a_friend_min_level");
				}
			}
			// With resetUsed, the mark becomes justUsed, which clears any earlier use. Without it,
			// the mark is sticky: an earlier use stays marked even if justUsed is false.
			this.hasBeenUsed = resetUsed ? justUsed : justUsed || hasBeenUsed;
			SetQuantity(quantity, cost, canAfford, canUse, hasBeenUsed);
			// The states take priority in this order: used, then cannot use, then cannot afford,
			// then usable.
			if (hasBeenUsed) {
				SetHasBeenUsedState();
			} else if (!canUse) {
				SetCantUseState();
			} else if (!canAfford) {
				SetCantAffordState();
			} else {
				SetUsableState();
			}
		}

		public void SetInteractable(bool interactable) {
			button.Interactable = interactable;
		}

		public void ForceSetHasBeenUsedState() {
			SetHasBeenUsedState();
		}

		private void OnPowerUpButtonTapped() {
			switch (state) {
				case State.Usable:
					EventManager.Trigger(EventKeys.PowerupUseRequested, PowerUp);
					break;
				case State.CantUse:
					// An unusable expert item still raises the use request, which is why
					// SetCantUseState keeps it tappable.
					if (PowerUp.Reference == "powerup_expert_item") {
						EventManager.Trigger(EventKeys.PowerupUseRequested, PowerUp);
					}
					break;
				case State.HasBeenUsed:
					break;
				case State.CantAfford:
					// Taps in the can't-afford state open the mini store only when the mini_store
					// A/B test is active and the power-up is an item. Otherwise they are ignored.
					if (!EligibleToQueueMiniStore) break;
					var miniStoreData = new MiniStoreData("hard_currency", powerupReference,
														  TranslationStore.Get("store.mini.ingame_out_of_currency_message.lifeline"), powerupReference);
					EventManager.Trigger(EventKeys.QueueShowMiniStore, miniStoreData);
					break;
			}
		}

		private bool EligibleToQueueMiniStore {
			get {
				return ABTests.IsActive("mini_store") && PowerUp.IsItem;
			}
		}

		private void SetHasBeenUsedState() {
			state = State.HasBeenUsed;
			iconBackground.color = disabledBackgroundColor;
			icon.color = disabledIconColor;
			SetInteractable(false);
		}

		private void SetCantAffordState() {
			state = State.CantAfford;
			iconBackground.color = disabledBackgroundColor;
			icon.color = disabledIconColor;
			SetInteractable(EligibleToQueueMiniStore); // Allows the player to still tap it, and it will queue the MiniStore.
		}

		private void SetCantUseState() {
			state = State.CantUse;
			iconBackground.color = disabledBackgroundColor;
			icon.color = disabledIconColor;
            SetInteractable(PowerUp.Reference == "powerup_expert_item");
		}

		private void SetUsableState() {
			state = State.Usable;
			iconBackground.color = enabledBackgroundColor;
			icon.color = enabledIconColor;
			SetInteractable(true);
		}

		private void SetQuantity(int quantity, int cost, bool canAfford, bool canUse, bool hasBeenUsed) {
			quantityText.text = quantity + "";
			// The quantity badge is hidden at zero.
			quantityObject.SetActive(quantity > 0);
			if (costObject) {
				// The cost shows only when nothing is in stock, the power-up is usable and it is
				// unused. It is red when it cannot be afforded. The costObject check lets buttons
				// without a cost display skip this.
				var showCost = quantity <= 0 && canUse && !hasBeenUsed;
				costObject.SetActive(showCost);
				if (showCost) {
					costText.text = cost + "";
					costText.color = canAfford ? Color.white : Color.red;
				}
			}
		}
	}
}
