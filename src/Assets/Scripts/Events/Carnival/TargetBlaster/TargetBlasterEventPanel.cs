/*
 * Fills a target-blaster event panel: it shows the event's carousel background sprite, hands the
 * event to the tier list, and reports the intro as complete right away.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class TargetBlasterEventPanel : EventListeningBehaviour, IEventPanel
{
	[SerializeField]
	private TargetBlasterTierList tierList = null;
	[SerializeField]
	private Image background = null;
	
	public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityAction onIntroComplete)
	{
		background.SetSpriteHideIfNull(evnt.GetAsset<Sprite>("StageCarouselBG"));
		// The `as` cast gives null when the event is not a FlashEvent, and the tier list receives
		// that null.
		tierList.Initialize(evnt as FlashEvent);
		onIntroComplete.SafeInvoke();
	}

	public void OnShown()
	{

	}
}
