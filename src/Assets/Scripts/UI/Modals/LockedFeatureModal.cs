/*
 * Fills a feature info modal from a feature's name, text and icons, which are looked up by its
 * reference. The feature's available, unlocked and enabled flags choose which buttons and panels
 * are shown. Go dismisses the modal and starts the feature's introduction.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LockedFeatureModal : GenericModal
{
  [SerializeField] private JButton goButton;
  [SerializeField] private JButton overlayButton;
  [SerializeField] private Text titleText;
  [SerializeField] private Text contentInfoText;
  [SerializeField] private Text unlockInfoText;
  [SerializeField] private Image topIcon;
  [SerializeField] private Image contentIcon;
  [SerializeField] private GameObject lockedPanel;
  [SerializeField] private GameObject comingsoonPanel;
  [SerializeField] private GameObject closeButton;
  [SerializeField] private SpriteDictionary featureTopIcons;
  [SerializeField] private SpriteDictionary featureContentIcons;

  public void Initialize(Data data, UnityAction closeAction)
  {
    Feature feature = data.Feature;
    titleText.text = feature.Name;
    topIcon.sprite = featureTopIcons.Get(feature.Reference);
    contentIcon.sprite = featureContentIcons.Get(feature.Reference);
    unlockInfoText.text = feature.UnlockText;
    contentInfoText.text = feature.Description;

    // Close and back dismiss without a callback; only the go path passes closeAction.
    SetCloseAndBackButtonAction(() => Dismiss());
    goButton.SetAction(() => {
      // closeAction becomes the dismissed callback, so it runs once dismissal finishes, while the
      // introduction action is invoked straight away.
      Dismiss(closeAction);
      feature.OnIntroduction(data.OnFeatureSubviewClosed).SafeInvoke();
    });

    bool available = feature.Available;
    // Go and close are exclusive: an available feature shows go, any other shows close, and only
    // the unavailable case leaves the overlay clickable.
    goButton.gameObject.SetActive(available);
    closeButton.gameObject.SetActive(!available);
    overlayButton.Interactable = !available;

    // Locked shows for an enabled feature that is not unlocked yet; coming-soon shows for any
    // disabled feature, so the two panels never show together.
    lockedPanel.gameObject.SetActive(!feature.Unlocked && feature.Enabled);
    comingsoonPanel.gameObject.SetActive(!feature.Enabled);
  }

  public class Data {
    public readonly Feature Feature;
    public readonly UnityAction OnFeatureSubviewClosed;

    public Data(Feature feature, UnityAction onFeatureSubviewClosed = null) {
      Feature = feature;
      OnFeatureSubviewClosed = onFeatureSubviewClosed;
    }
  }
}
