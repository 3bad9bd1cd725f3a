/*
 * Wires a confirmation overlay: the close button runs closeAction, the OK button runs
 * confirmAction, and the body text is the translation of the given key.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuitOverlay : MonoBehaviour
{
  [SerializeField] private JButton closeButton = null;
  [SerializeField] private Text contentDescription = null;
  [SerializeField] private JButton okButton = null;

  public void Initialize(UnityAction closeAction, string contentTranslationKey, UnityAction confirmAction)
  {
    closeButton.SetAction(closeAction);
    contentDescription.text = TranslationStore.Get(contentTranslationKey);
    okButton.SetAction(confirmAction);
  }
}
