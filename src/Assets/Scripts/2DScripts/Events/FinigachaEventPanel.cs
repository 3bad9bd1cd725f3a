/*
 * Builds a finigacha machine when a flash event panel is initialized. It instantiates the machine
 * view and creates a manager for the event's machine reference at the highest stage index unlocked
 * for the user's level. It then passes both, with the now visible info button, to the controller.
 * The intro completes immediately, and OnShown forwards to the controller.
 */
using UnityEngine;

public class FinigachaEventPanel : EventListeningBehaviour, IEventPanel
{
    [SerializeField] private Utilities.PrefabInstantiator finigachaMachineViewInstantiator = null;
    [SerializeField] private FinigachaMachineController finigachaMachineController = null;

    public void Initialize(Model.IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityEngine.Events.UnityAction onIntroComplete)
    {
        var machineReference = ((Model.FlashEvent) evnt).FinigachaEventMachineReference;
        var userLevel = Millionaire.Instance.User.Level;
        var stageIndex = StageStore.GetMaxUnlockedStageIndex(userLevel);

        infoButton.gameObject.SetActive(true);

        var finigachaMachineView = finigachaMachineViewInstantiator.Instantiate<FinigachaMachineView>().GetComponent<IFinigachaMachineView>();
        var finigachaMachineManager = new FinigachaMachineManager(machineReference, PlayerFinigachaMachineStore.Instance, stageIndex);
        finigachaMachineController.Initialize(finigachaMachineManager, finigachaMachineView, infoButton, evnt);
        onIntroComplete.SafeInvoke();
    }

    public void OnShown()
    {
        finigachaMachineController.OnShown();
    }
}
