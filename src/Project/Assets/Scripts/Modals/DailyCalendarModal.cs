/*
 * Runs the daily calendar modal. It loads the calendar display data, fills one item per day, shows
 * either today's reward with a collect button or tomorrow's with a countdown, and logs the first
 * appearance. Two clocks count down to the calendar rollover and the day rollover. When either
 * reaches zero the whole calendar reloads, which also restarts both clocks. Collecting grants the
 * reward, refreshes the next-reward area and plays the claim animation on the day item once the
 * obtain-rewards view calls back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View;
using Logger = VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>;

public class DailyCalendarModal : GenericModal
{
	[SerializeField]
	private TweenAnimator tweenAnimator;
	[SerializeField]
	private ItemAmountDisplay rewardDisplay;
	[SerializeField]
	private List<DailyCalendarItem> calendarItems;
	[SerializeField]
	private Text rewardTitleText;
	[SerializeField]
	private Text modalTitleText;
	[SerializeField]
	private GameObject nextRewardTimer;
	[SerializeField]
	private JButton collectButton;
	[SerializeField]
	private SimpleClock calendarClock;
	[SerializeField]
	private SimpleClock nextRewardClock;

	private Data data;
	private CalendarDisplayData calendarData;
	/// <summary>
	/// Guards LogModal so that reloads triggered by the clocks do not log the appearance again.
	/// </summary>
	private bool logCompleted;

	public struct Data
	{
		public bool AutoTrigger;

		public Data(bool autoTrigger)
		{
			AutoTrigger = autoTrigger;
		}
	}
	
	public void Initialize(Data data, UnityAction closeAction)
	{
		this.data = data;
		SetCloseAndBackButtonAction(() => { Dismiss(closeAction); });

		UpdateCalendar();
		
		collectButton.SetAction(CollectReward);
		logCompleted = false;
	}

	private void UpdateCalendar()
	{
		calendarData = DailyCalendarHelper.GetDisplayData();
		
		InitializeItems();
		UpdateNextRewardItem();

		calendarClock.Initialize(CheckCalendarTime);
		calendarClock.StartTicking();
		
		nextRewardClock.Initialize(CheckNextRewardTime);
		nextRewardClock.StartTicking();
		
		modalTitleText.text = calendarData.ModalName;
		LogModal();
	}

	private void LogModal()
	{
		if (logCompleted) return;
		var claimState = DailyCalendarHelper.EligibleToClaimToday() ? "unclaimed" : "claimed";
		var autoTrigger = data.AutoTrigger ? "auto" : "manual";
		Logger.Instance.DailyCalendarAppear(autoTrigger, calendarData.CurrentDay, "daily_calendar_" + calendarData.CalendarReference, claimState);
		logCompleted = true;
	}
	
	private void InitializeItems()
	{
		// Items are matched to days by position: index 0 shows day 1 and index 6 shows day 7.
		for (var i = 0; i < calendarItems.Count; i++)
		{
			calendarItems[i].InitializeItem(calendarData.GetDayByNumber(i+1), calendarData.CalendarSourceReference);
		}
	}

	private void UpdateCurrentDayItem(int index)
	{
		tweenAnimator.PlayAnimationByName("checkmark", calendarItems[index].GetCheckMark());
		calendarItems[index].ClaimItem();
	}

	private void UpdateNextRewardItem()
	{
		var shouldClaimToday = DailyCalendarHelper.EligibleToClaimToday();
		var rewardToDisplay = shouldClaimToday ? calendarData.TodaysReward : calendarData.TomorrowsReward;
		
		rewardDisplay.Initialize(rewardToDisplay, null);
		rewardTitleText.text = shouldClaimToday
			? (string) TranslationStore.Get("daily_calendar.todays_reward")
			: (string) TranslationStore.Get("daily_calendar.tomorrows_reward");

		collectButton.SetActive(shouldClaimToday);
		nextRewardTimer.SetActive(!shouldClaimToday);

		if (shouldClaimToday)
		{
			// CurrentDay is 1-based and is clamped into the item range; with 30 items, day 1 maps
			// to index 0 and day 35 maps to index 29.
			var todaysIndex = Mathf.Clamp(calendarData.CurrentDay - 1, 0, calendarItems.Count - 1);
			calendarItems[todaysIndex].ToggleSelectedContent(true);
		}
	}

	private void CollectReward()
	{
		var grantedReward = DailyCalendarHelper.ClaimAndGrantCurrentDayReward();
		// A null grant leaves the modal unchanged.
		if (grantedReward == null) return;
		
		UpdateNextRewardItem();
		// The index is captured for the callback, so the check mark and overlay are applied to
		// this day only after the obtain-rewards view finishes. The day's reward transform is
		// passed to that view.
		var safeIndex = Mathf.Clamp(calendarData.CurrentDay - 1, 0, calendarItems.Count - 1);
		var rewardTransform = calendarItems[safeIndex].GetRewardObjectTransform();
		EventManager.Trigger(EventKeys.ShowObtainRewardsView,
			new ObtainRewardsView.Data(grantedReward, () => { UpdateCurrentDayItem(safeIndex); }, null, rewardTransform), true);
	}
	
	private TimeSpan CheckCalendarTime()
	{
		// Example: with a rollover at 10:00 and now at 10:00:01 the span is negative, so the
		// calendar reloads and zero is returned.
		var time = calendarData.CalendarRolloverTime - SystemTime.Now;
		
		if (time <= TimeSpan.Zero)
		{
			UpdateCalendar();
			return TimeSpan.Zero;
		}
		return time;
	}
	
	private TimeSpan CheckNextRewardTime()
	{
		var time = calendarData.DayRolloverTime - SystemTime.Now;
		
		if (time <= TimeSpan.Zero)
		{
			UpdateCalendar();
			return TimeSpan.Zero;
		}
		return time;
	}
}
