/*
 * Event panel that ignores every argument, so the intro-complete callback is never invoked.
 */
using UnityEngine;
using UnityEngine.Events;

public class BasicEventPanel : MonoBehaviour, IEventPanel {
    public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityAction onIntroComplete) { }
    public void OnShown() { }
}
