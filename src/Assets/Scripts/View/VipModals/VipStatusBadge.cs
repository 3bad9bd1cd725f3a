/*
 * Shows its content only while VIP is active, rechecking on every VIP status event. When a clock
 * is assigned and a VIP end time is known, it also counts down the time left until that end.
 */
using UnityEngine;
using Utilities;

namespace View
{
	public class VipStatusBadge : EventListeningBehaviour
	{
		[SerializeField]
		private GameObject content = null;

		[Header("Optional:")]
		[SerializeField]
		private SimpleClock timeRemainingClock = null;
		
		private void Start()
		{
			this.Listen<bool>(EventKeys.OnVipStatusChanged, UpdateDisplay);
			UpdateDisplay(VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking());
		}

		private void UpdateDisplay(bool vipActive)
		{
			content.SetActive(vipActive);

			if(!vipActive || timeRemainingClock == null)
			{
				return;
			}

			var endTime = VIPHelper.GetVipEndTime();
			if(endTime == null)
			{
				return;
			}

			timeRemainingClock.Initialize(() => endTime.Value.TimeUntil(), null, false, TextFormatter.LongDuration);
			timeRemainingClock.StartTicking();
		}
	}
}
