/*
 * Adds a tug-of-war slider to the event info section. The slider is re-set to the current team
 * percentage on every versus-board update.
 */
using Model;
using UnityEngine;
using Utilities;

public class TugOfWarInfoSection : EventViewInfoSection
{
	[SerializeField] private EventListeningBehaviour eventListener;
	[SerializeField] private PrefabInstantiator sliderInstantiator;

	CollectionEvent collectionEvent;
	private TugOfWarSlider slider;

	public override void Initialize(IEvent evnt)
	{
		base.Initialize(evnt);
		collectionEvent = evnt as CollectionEvent;

		slider = sliderInstantiator.Instantiate<TugOfWarSlider>();
		slider.Initialize(collectionEvent);

		eventListener.Listen(TugOfWarBoardInfo.TugOfWarVsBoardUpdate, UpdateSlider);
	}

	public void UpdateSlider()
	{
		// Setting the value also shows a slider that Initialize may have hidden.
		slider.Value = collectionEvent.TugOfWarBoards.CurrentTeamPercentage(collectionEvent);
	}
}
