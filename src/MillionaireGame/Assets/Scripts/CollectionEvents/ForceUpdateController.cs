/*
 * Listens for OpenAppStore and opens AppStore.ForceUpdateUrl when it fires. The view receives the
 * AppStore type and EventManager's action for that same key.
 */
using UnityEngine;

public class ForceUpdateController : EventListeningBehaviour
{
    [SerializeField]
    private ForceUpdateView forceUpdateView;

    private void Start()
    {
        Listen(EventKeys.OpenAppStore, OpenAppStore);
        forceUpdateView.Initialize(AppStore.Type, EventManager.Action(EventKeys.OpenAppStore));
    }

    private void OpenAppStore()
    {
        Application.OpenURL(AppStore.ForceUpdateUrl);
    }
}
