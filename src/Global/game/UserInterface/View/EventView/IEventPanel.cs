using UnityEngine.Events;

///<summary>
/// The event-specific part of the EventView: the component on the root of the event's view prefab.
///</summary>
public interface IEventPanel
{
  void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityAction onIntroComplete);
  void OnShown();
}
