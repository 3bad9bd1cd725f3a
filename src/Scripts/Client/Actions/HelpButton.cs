/*
 * On Start, sets the required JButton to raise the confirmation-modal event with the title and
 * description keys translated once at that moment.
 */
using UnityEngine;

[RequireComponent(typeof(JButton))]
public class HelpButton : MonoBehaviour {
  [SerializeField] private string modalTitle;
  [SerializeField] private string modalDescription;

  private void Start() {
    var button = GetComponent<JButton>();
    var confModData = new ConfirmationModal.Data(TranslationStore.Get(modalTitle), TranslationStore.Get(modalDescription));
    button.SetAction(EventManager.Action(EventKeys.ShowConfirmationModal, confModData));
  }
}
