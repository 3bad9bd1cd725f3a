using UnityEngine;
using UnityEngine.UI;
using Utilities;

/// <summary>
/// Monobehaviour that controls a label badge.
/// </summary>
public class LabelBadge : MonoBehaviour {
  [SerializeField] private GameObject labelObject;
  [SerializeField] private Text labelText;
  [SerializeField] private Image labelIcon;
  [SerializeField] private Image labelBackground;
  [SerializeField] private PrefabInstantiator labelIconInstantiator;

  public GameObject LabelObject { get { return labelObject; } }
  public Image LabelBackground { get { return labelBackground; } }
  public Image LabelIcon { get { return labelIcon; } }
  public PrefabInstantiator LabelIconInstantiator { get { return labelIconInstantiator; } }
  public Text LabelText { get { return labelText; } }

  /// <summary>
  /// Sets the labelObject as active.
  /// </summary>
  public void SetActive(bool active) {
    labelObject.SetActive(active);
  }

  /// <summary>
  /// Updates the text of the label.
  /// </summary>
  public void UpdateText(string text) {
    labelText.text = text;
  }

  /// <summary>
  /// Updates the icon of the label.
  /// </summary>
  public void UpdateIcon(Sprite icon) {
    // A plain sprite and an instantiated item icon are exclusive. Each UpdateIcon overload shows
    // one and hides the other.
    labelIcon.gameObject.SetActive(true);
    labelIcon.sprite = icon;

    // Here the instantiator is optional. The other overload requires it and treats labelIcon as
    // optional instead.
    if (labelIconInstantiator != null) {
      labelIconInstantiator.gameObject.SetActive(false);
    }
  }

  public void UpdateIcon(ItemIconHelper.IconDescriptor iconDescriptor) {
    if (null != labelIcon) {
      labelIcon.gameObject.SetActive(false);
    }
    labelIconInstantiator.gameObject.SetActive(true);
    ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(labelIconInstantiator), iconDescriptor);
  }
}
