/*
 * Fills a modal with a title, description and optional icon, and routes its buttons to the
 * caller's callbacks. Close and back dismiss the modal with OnCancel. The OK button appears only
 * when OnOk is supplied, and its label falls back to the translated "ok" text when OkButtonText is
 * null.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class ConfirmationModal : GenericModal
{
  [SerializeField] private PrefabInstantiator iconInstantiator;
  [SerializeField] private JButton okButton;
  [SerializeField] private JButton overlayButton;

  [SerializeField] private Text okButtonText;
  [SerializeField] private Text description;
  [SerializeField] private Text title;

  public struct Data
  {
    public string Title;
    public string Description;
    public string OkButtonText;
    public string IconReference;
    public UnityAction OnCancel;
    public UnityAction OnOk;

    public Data(string title, string description, UnityAction onCancel = null, UnityAction onOk = null, string okButtonText = null, string iconReference = null)
    {
      Title = title;
      Description = description;
      OnOk = onOk;
      OnCancel = onCancel;
      OkButtonText = okButtonText;
      IconReference = iconReference;
    }
  }

  public void Initialize(Data data)
  {
    description.text = data.Description;
    title.text = data.Title;

    SetCloseAndBackButtonAction(() => Dismiss(data.OnCancel));

    var showOkButton = data.OnOk != null;
    okButton.SetActive(showOkButton);
    // The overlay button is interactable only while the OK button is hidden, so the two are never
    // enabled together.
    overlayButton.Interactable = !showOkButton;

    if (showOkButton)
    {
      okButton.SetAction(() => Dismiss(data.OnOk));
      // The null-coalescing fallback applies only to null; an empty OkButtonText is shown as an
      // empty label.
      okButtonText.text = data.OkButtonText ?? TranslationStore.Get("ok");
    }

    if (!string.IsNullOrEmpty(data.IconReference))
    {
      iconInstantiator.gameObject.SetActive(true);
      // Clears any icon left from an earlier Initialize on this reused instantiator before the new
      // icon is placed into it.
      iconInstantiator.DestroyObject();
      ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(iconInstantiator),
          new ItemIconHelper.IconDescriptor(data.IconReference));
    }
    else
    {
      // With a null or empty IconReference, the whole icon container is hidden rather than left
      // showing a previous icon.
      iconInstantiator.gameObject.SetActive(false);
    }
  }
}
