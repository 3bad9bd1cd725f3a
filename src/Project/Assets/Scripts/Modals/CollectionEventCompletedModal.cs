/*
 * Shows the end-of-event modal for a collection event. Initialize fills the banner, title, a
 * description that depends on replayability, the icon and an optional reward strip, then logs the
 * appearance. The reward strip is built with horizontal dragging off. Once the show animation
 * finishes, OnShowComplete scrolls to the first reward that is available now and turns dragging
 * back on. Initialize must run before the modal is shown, because OnShowComplete reads the items
 * it added.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>;

public class CollectionEventCompletedModal : GenericModal
{
	[SerializeField]
	private GameObject rewardSection;
	[SerializeField]
	private Image topDecorationIcon;
	
	[SerializeField]
	private Transform bannerPrefabContainer;
	
	[SerializeField]
	private Text eventTitleText;
	[SerializeField]
	private Text descriptionText;
	
	[SerializeField]
	private ScrollList rewardDisplayScrollList;
	
	/// <summary>
	/// Set by Initialize and read by InitializeRewardDisplay, which takes no arguments of its own.
	/// </summary>
	private Data data;

	public struct Data
	{
		public readonly CollectionEvent Event;
		public readonly int CurCycle;
		public readonly UnityAction OnClose;

		public Data(CollectionEvent evnt, int curCycle, UnityAction onClose)
		{
			Event = evnt;
			CurCycle = curCycle;
			OnClose = onClose;
		}
	}

	public void Initialize(Data data)
	{
		this.data = data;

		SetCloseAndBackButtonAction(() => { Dismiss(data.OnClose); });

		var prefab = this.data.Event.BannerPrefab();
				
		if (prefab != null)
		{
			Instantiate(prefab, bannerPrefabContainer, false);
		}

		eventTitleText.text = this.data.Event.Name;
		// The key suffix depends on whether the event can be repeated from the current cycle,
		// which picks the replay or no_replay body text.
		var descKey = string.Format("event_end_modal.description_body.{0}",
			(data.Event.CanRepeatFromCycle(data.CurCycle))
				? "replay"
				: "no_replay");

		descriptionText.text = TranslationStore.Get(descKey);
		
		topDecorationIcon.sprite = this.data.Event.Icon;
		
		InitializeRewardDisplay();

		Logger.Instance.CollectionEventCompletedModalAppear(this.data.Event);
		
	}
	
	protected override void OnShowComplete()
	{
		if (rewardDisplayScrollList.ItemCount <= 0)
		{
			return;
		}

		// FindIndex gives -1 when no item is available now and 0 when the first item is; both
		// cases fall to the else branch and only turn dragging back on.
		var targetScrollIndex = rewardDisplayScrollList.Items.FindIndex(item => ((EventRewardDisplayItem)item).IsAvailableNow);
		if (targetScrollIndex > 0)
		{


			// Scrolls to the item before the target, shifted left by half the first item's width
			// plus 27.5; for a 200-wide item the offset is -127.5. Dragging comes back on only
			// when the scroll ends.
			var refRect = rewardDisplayScrollList.FirstItemRectTransform;
			
			var offset = - refRect.rect.width/2 - 27.5f;
			
			rewardDisplayScrollList.ScrollToItemOnFrameEnd(targetScrollIndex - 1, offset, 1f,
				() => { rewardDisplayScrollList.ScrollRect.horizontal = true; });
		}
		else
		{
			rewardDisplayScrollList.ScrollRect.horizontal = true;
		}
	}

	private void InitializeRewardDisplay()
	{
		var hasSpecialRewards = data.Event.GetAllInterestingSpecialRewards();
		var showRewardsSection = (hasSpecialRewards != null && hasSpecialRewards.Count > 0);
		
		rewardSection.SetActive(showRewardsSection);

		if (!showRewardsSection)
		{
			return;
		}

		// Makes one display entry per special reward, each also given the event's current tier
		// loop and active tier index.
		var dataList = hasSpecialRewards.Map(sr => new EventRewardDisplayItem.Data(sr.Reward, sr.Cycle, sr.RewardTierIdx, data.Event.Progress.CurrentTierLoop,  data.Event.ActiveRewardTierIndex));
		rewardDisplayScrollList.AddItemsAndInit<EventRewardDisplayItem, EventRewardDisplayItem.Data>(dataList, (item, datum, idx) => item.Initialize(datum));
		rewardDisplayScrollList.ScrollRect.horizontal = false;
		
	}
}
