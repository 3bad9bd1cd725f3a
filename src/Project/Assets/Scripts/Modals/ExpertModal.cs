/*
 * Shows one expert's details: name, bio, stage background, a framed menu item, per-subject
 * sliders, card or star progress toward the next upgrade, and a cooldown timer with rush and
 * rewarded-ad skips. A null player record from the store means the expert is locked, and
 * UpdateDisplay then hides the upgrade, cost and timer sections. UpdateDisplay reruns after an ad
 * skip, after a successful rush and when the timer reaches zero.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using View;

public class ExpertModal : GenericModal
{
	[SerializeField]
	private PrefabInstantiator expertFrameInstantiator;
	[SerializeField]
	private VerticalLayoutGroup layoutGroup;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text cardCountText;
	[SerializeField]
	private Text upgradeSoftCurrencyCostText;
	[SerializeField]
	private Text bioText;
	[SerializeField]
	private Text infoText;
	[SerializeField]
	private JButton upgradeButton;
	[SerializeField]
	private GameObject disabledUpgradeImage;
	[SerializeField]
	private List<ExpertSubjectDisplay> subjectSliders;
	[SerializeField]
	private SpriteDictionary stageBackgroundSprites;
	[SerializeField]
	private GradientImage backgroundImage;
	[SerializeField]
	private SpriteDictionary expertCurrencyIcons;
	[SerializeField]
	private Image expertCardIcon;
	[SerializeField]
	private Text legendaryStarInfoText;
	[SerializeField]
	private GameObject costSectionContentContainer;
	
	[Header("TimerSection")]
	[SerializeField]
	private GameObject timerSection;
	[SerializeField]
	private SimpleClock timer;
	[SerializeField]
	private JButton rushButton;
	[SerializeField]
	private Text rushCostText;
	[SerializeField]
	private RewardedAdButton watchAdButton;

	/// <summary>
	/// Null when PlayerExpertStore has no record for the expert, which UpdateDisplay treats as
	/// locked. The timer section, which starts CheckTime, is shown only when this is non-null.
	/// </summary>
	private PlayerExpert playerExpert;
	private Expert expert;

	public void Initialize(Expert expert)
	{
		SetCloseAndBackButtonAction(Dismiss);
		this.expert = expert;
		playerExpert = PlayerExpertStore.Get(expert.Reference);
		nameText.text = expert.Name;
		bioText.text = expert.Bio;
		backgroundImage.SetSpriteHideIfNull(stageBackgroundSprites.Get(expert.UnlockStageReference));
		// Legendary experts count stars and other experts count cards; this choice picks both this
		// icon and the amount UpdateDisplay compares with CardCost.
		expertCardIcon.sprite = expertCurrencyIcons.Get(expert.Legendary ? "stars" : "cards");
		legendaryStarInfoText.text = expert.Legendary
			? string.Format(TranslationStore.Get("expert_modal.legendary_star_info"), expert.UnlockStage.Name) : string.Empty;
		
		
		legendaryStarInfoText.gameObject.SetActive(expert.Legendary);

		// Removing the previous frame first keeps a reopened modal from stacking a second menu
		// item.
		expertFrameInstantiator.DestroyObject();
		
		var item = expertFrameInstantiator.Instantiate<ExpertMenuItem>();
		item.Initialize(0, expert, (int)Millionaire.Instance.User.ItemCount(expert.Reference), null, new ExpertMenuItem.ExpertOptionsData(true,true,true,true,false,true,true));

		rushButton.SetAction(RushToComplete);
		watchAdButton.Initialize("expert_cooldown_time", "expertmodal", OnRewardedAdViewed, null, string.Format(TranslationStore.Get("expert_modal.skip_mins"), SettingsStore.GetInt("rewarded_ad_expert_cooldown_time_minutes")));
		UpdateDisplay();
	}
	
	protected override void BeforeShow()
	{
		base.BeforeShow();
		// Dismisses before raising ExpertUpgrade with the player record. For a locked expert that
		// record is null, but UpdateDisplay hides the button in that case.
		upgradeButton.SetAction(() =>
		{
			Dismiss();
			EventManager.Trigger(EventKeys.ExpertUpgrade, playerExpert);
		});
	}

	private void OnEnable()
	{
		// Toggling the layout group off and on at frame end makes it lay out again after the modal
		// is enabled.
		this.OnFrameEnd(() =>
		{
			layoutGroup.gameObject.SetActive(false);
			layoutGroup.gameObject.SetActive(true);
		});
	}

	private void OnDisable()
	{
		// Stops the countdown so it does not keep running while the modal is disabled.
		timer.StopTicking();
	}

	private void UpdateDisplay()
	{
		var locked = playerExpert == null;
		for(int i = 0; i < subjectSliders.Count; i++)
		{
			// Slider index i shows subject type i + 1, so slider 0 shows the subject whose value
			// is 1.
			subjectSliders[i].Initialize(expert, (Question.SubjectType)(i+1), new ExpertSubjectDisplay.SubjectDisplayOptionsData(false));
		}

		if (locked)
		{
			upgradeButton.gameObject.SetActive(false);
			costSectionContentContainer.SetActive(false);
			timerSection.SetActive(false);
			infoText.text = TranslationStore.Get("expert_modal.locked_info");
			// Returning here also skips the forced layout rebuild at the end.
			return;
		}
		else
		{
			var playerAmount = expert.Legendary ? playerExpert.GetLegendaryStars() : PlayerItemStore.GetQuantity(expert.Reference);
			var upgradeCost = playerExpert.UpgradeCost;

			var atMaxLevel = playerExpert.IsMaxLevel;
			upgradeButton.gameObject.SetActive(!atMaxLevel);
			// Below max level the count shows as a fraction of CardCost. With 7 owned and a cost
			// of 10, the button hides and the disabled image shows; at 10 or more the button
			// appears.
			cardCountText.text = atMaxLevel
				? playerAmount.ToString() : TextFormatter.Fraction((int)playerAmount, playerExpert.CardCost);
			
			if (!atMaxLevel)
			{
				upgradeSoftCurrencyCostText.text = TextFormatter.Commas(upgradeCost["soft_currency"]);
				var upgradeable = playerAmount >= playerExpert.CardCost;
				upgradeButton.gameObject.SetActive(upgradeable);
				disabledUpgradeImage.gameObject.SetActive(!upgradeable);
			}
			else
			{
				upgradeSoftCurrencyCostText.text = string.Empty;
				disabledUpgradeImage.gameObject.SetActive(false);
			}
			
			infoText.text = atMaxLevel ? (string)TranslationStore.Get("expert_modal.max_level"): (string)TranslationStore.Get("expert_modal.cost_to_upgrade");
			costSectionContentContainer.SetActive(!atMaxLevel);
			UpdateTimerSection();
		}
		
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
	}

	private void UpdateTimerSection()
	{
		// A locked expert never shows the timer, and a ready expert hides it too.
		var isOnCooldown = playerExpert != null && !playerExpert.IsReady;
		timerSection.SetActive(isOnCooldown);
		if (isOnCooldown)
		{
			timer.Initialize(CheckTime);
			timer.StartTicking();
			
			
			// Rushing with hard currency is offered only while this A/B test is active.
			if (ABTests.IsActive("expert_cooldown_rush_with_gem"))
			{
				rushButton.SetActive(true);
				rushCostText.text = TextFormatter.Commas(playerExpert.CompleteCost);
			}
			else
			{
				rushButton.SetActive(false);
			}
		}
	}

	private void OnRewardedAdViewed()
	{
		// The ad skip shortens the cooldown by the configured number of minutes, the same setting
		// used in the skip button's label.
		playerExpert.SpeedUpFromAd(TimeSpan.FromMinutes(SettingsStore.GetInt("rewarded_ad_expert_cooldown_time_minutes")));
		UpdateDisplay();
	}

	private void RushToComplete()
	{
		// If the player can afford the rush but QuickComplete returns false, nothing changes on
		// screen.
		var hasMoney = Millionaire.Instance.User.CanAfford("hard_currency", playerExpert.CompleteCost);
		
		if (hasMoney)
		{
			if (playerExpert.QuickComplete(Millionaire.Instance.User))
			{
				UpdateDisplay();
				TopBar.UpdateValues(true);
				EventManager.Trigger(EventKeys.ExpertTimerUpdated, false);
			}
		}
		else
		{
			// Without enough hard currency the modal closes and an out-of-currency modal opens for
			// this expert's cooldown cost.
			Dismiss();
			var data = OutOfCurrencyModal.Data.Factory.GetDataForCurrencyCost("hard_currency", OutOfCurrencyModal.Context.ExpertCooldown,
				playerExpert.Reference);
			EventManager.Trigger(EventKeys.ShowOutOfCurrencyModal, data);
		}
	}

	private TimeSpan CheckTime()
	{
		// Remaining cooldown after discount. At or below zero the clock stops and the display
		// refreshes, which re-evaluates whether the timer section stays visible.
		var time = playerExpert.TimeRemaining.AfterDiscount;
		if (time <= TimeSpan.Zero)
		{
			timer.StopTicking();
			UpdateDisplay();
			EventManager.Trigger(EventKeys.ExpertTimerUpdated, false);
			return TimeSpan.Zero;
		}

		return time;
	}
}
