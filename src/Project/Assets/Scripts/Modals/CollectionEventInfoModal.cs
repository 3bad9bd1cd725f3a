/*
 * Shows an info modal for a collection event, switching between a reward layout and a no-reward
 * layout depending on whether the event has any special rewards. When rewards exist they fill a
 * horizontal scroll list, which stays undraggable until OnShowComplete has scrolled to the first
 * reward that is available now. Otherwise a footer text is chosen by whether the event is
 * repeatable.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CollectionEventInfoModal : GenericModal
{
	[SerializeField]
	private List<GameObject> optionalNoRewardSections;
	[SerializeField]
	private List<GameObject> optionalRewardSections;

	[Header("Repeatable Event Rewards Case")]
	[SerializeField]
	private ScrollList rewardsScrollList;

	[Header("Non-Repeatable Event Rewards Case")]
	[SerializeField]
	private Text noRewardsFooterText;
	
	private Data data;

	public struct Data
	{
		public readonly CollectionEvent Event;
		public readonly UnityAction OnClose;

		public Data(CollectionEvent evnt, UnityAction onClose = null)
		{
			Event = evnt;
			OnClose = onClose;
		}
	}

	public void Initialize(Data data)
	{
		this.data = data;

		SetCloseAndBackButtonAction(() => { Dismiss(data.OnClose); });

		InitializeOptionalSections();
	}

	protected override void OnShowComplete()
	{
		
		// An empty list means the no-reward layout is showing and there is nothing to scroll to.
		if (rewardsScrollList.ItemCount <= 0)
		{
			return;
		}

		// -1 (none available) and 0 (the first item) skip scrolling. A higher index scrolls to the
		// item before it; index 3, for example, scrolls to item 2, with an offset of minus half
		// the first item's width minus 27.5.
		var targetScrollIndex = rewardsScrollList.Items.FindIndex(item => ((EventRewardDisplayItem)item).IsAvailableNow);
		if (targetScrollIndex > 0)
		{
			
			var refRect = rewardsScrollList.FirstItemRectTransform;

			var offset = - refRect.rect.width/2 - 27.5f;
			
			rewardsScrollList.ScrollToItemOnFrameEnd(targetScrollIndex - 1, offset, 1f,
				() => { rewardsScrollList.ScrollRect.horizontal = true; });
			
		}
		else
		{
			rewardsScrollList.ScrollRect.horizontal = true;
		}
		
	}

	private void InitializeOptionalSections()
	{
		var hasSpecialRewards = data.Event.GetAllInterestingSpecialRewards();
		var showRewardSection = (hasSpecialRewards != null && hasSpecialRewards.Count > 0);
		
		// The two lists are toggled opposite to each other, so one group is active and the other
		// inactive.
		optionalNoRewardSections.ForEach(go=> go.SetActive(!showRewardSection));
		optionalRewardSections.ForEach(go => go.SetActive(showRewardSection));


		if (showRewardSection)
		{
			var dataList = hasSpecialRewards.Map(sr => new EventRewardDisplayItem.Data(sr.Reward, sr.Cycle, sr.RewardTierIdx,  data.Event.Progress.CurrentTierLoop, data.Event.ActiveRewardTierIndex));
			rewardsScrollList.AddItemsAndInit<EventRewardDisplayItem, EventRewardDisplayItem.Data>(dataList, (item, datum, idx) => item.Initialize(datum));
			// Dragging stays off until OnShowComplete finishes its scroll or skips it.
			rewardsScrollList.ScrollRect.horizontal = false;
		}
		else if (data.Event.IsRepeatable)
		{
			noRewardsFooterText.text = TranslationStore.Get("collection_event_faq.footer.repeatable");
		}
		else
		{
			noRewardsFooterText.text = TranslationStore.Get("collection_event_faq.footer.non_repeatable");
		}
	}
}
