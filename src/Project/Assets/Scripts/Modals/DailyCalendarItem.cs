/*
 * Displays one day of the daily calendar: its reward amount, a dimming overlay once the day is
 * claimed, a check mark the modal animates, and a selected state for the day that can be claimed.
 */
using System;
using Model;
using UnityEngine;

public class DailyCalendarItem : MonoBehaviour
{
	[SerializeField]
	private ItemAmountDisplay rewardDisplay;
	[SerializeField]
	private GameObject overlay;
	[SerializeField]
	private GameObject checkMark;
	[SerializeField]
	private GameObject selectedContent;

	private CalendarDisplayDataDay displayData;
	
	public void InitializeItem(CalendarDisplayDataDay displayData, string calenderSource)
	{
		this.displayData = displayData;

		var reward = displayData.Reward;
		// Currency amounts show the bare number; any other item type goes through LeadingMult.
		Func<long, string> customText = val =>
			reward.Item.Type == Item.Types.Currency ? val.ToString() : TextFormatter.LeadingMult(val.ToString());
		
		if (this.displayData.IsClaimed)
		{
			// For a claimed day the display is re-initialized with the item actually granted from
			// this calendar source, and only when that item differs from the listed amount.
			var trueReward = CosmeticItemSources.GrantedItemFromSource(reward, calenderSource);
			if (trueReward != reward.ItemAmount)
			{
				rewardDisplay.Initialize(trueReward, customText);
			}
		}
		else
		{
			rewardDisplay.Initialize(reward, customText);
		}
		
		if (reward.Item.Type == Item.Types.Cosmetic)
		{
			rewardDisplay.OverrideTextByItemType();
		}
		overlay.SetActive(this.displayData.IsClaimed);
	}

	public void ClaimItem()
	{
		// Dims the day and drops its selected highlight.
		overlay.SetActive(true);
		ToggleSelectedContent(false);
	}

	public void ToggleSelectedContent(bool enable)
	{
		selectedContent.SetActive(enable);
	}

	public GameObject GetCheckMark()
	{
		return checkMark;
	}

	public RectTransform GetRewardObjectTransform()
	{
		return rewardDisplay.ItemRectTransform;
	}
}
