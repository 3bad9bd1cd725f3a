using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace View
{
	/// <summary>
	/// A countdown shown as text: each tick it shows the time remaining, written by the formatter
	/// (TextFormatter.AbbreviatedDuration unless another is given). When the countdown reaches zero the
	/// "Caching" sound plays, unless playCaching is off.
	/// </summary>
	public class SimpleClock : SimpleClockMechanism
	{
		[SerializeField]
		private Text text;

		private Func<TimeSpan, string> formatter = time => TextFormatter.AbbreviatedDuration(time);
		private bool playCaching;
		private TimeSpan? displayedTime;

		public void Initialize(Func<TimeSpan> getTimeRemaining, Func<bool> shouldStopTicking = null, bool playCaching = true, Func<TimeSpan, string> formatter = null)
		{
			base.Initialize(getTimeRemaining, shouldStopTicking);
			this.playCaching = playCaching;
			this.formatter = formatter ?? (time => TextFormatter.AbbreviatedDuration(time));
			displayedTime = null;
		}

		// Counts the shown time over to newValue within duration, then calls onComplete.
		public void AnimateText(TimeSpan newValue, float duration, UnityAction onComplete)
		{
			LeanTweenHelper.TweenTimespan(gameObject, Display, displayedTime ?? newValue, newValue, duration)
				.setOnComplete(() =>
				{
					Display(newValue);
					onComplete.SafeInvoke();
				});
		}

		protected override void OnTick(TimeSpan remainingTime)
		{
			if (playCaching && remainingTime == TimeSpan.Zero && displayedTime.HasValue && displayedTime.Value > TimeSpan.Zero)
			{
				SoundManager.PlaySound("Caching");
			}
			Display(remainingTime);
		}

		private void Display(TimeSpan time)
		{
			displayedTime = time;
			text.text = formatter(time);
		}
	}
}
