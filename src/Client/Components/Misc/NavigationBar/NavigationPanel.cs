/*
 * Abstract base for a panel shown through the navigation bar: serialized icons, name, translation
 * key and UI event name are exposed read-only for the controller that builds the bar.
 * InitializePanel must run before OnShow, OnHide or UpdateNotifications, since it caches the
 * TweenAnimator and the callback those use. Subclasses supply Notification and call
 * UpdateNotifications to send their PanelIndex back so the matching cell can be refreshed.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Each panel in the navigation bar will extend this MB
/// </summary>
public abstract class NavigationPanel : EventListeningBehaviour {
  [SerializeField] private Sprite unselectedIcon;
  [SerializeField] private Sprite selectedIcon;
  [SerializeField] private string panelName;
  [SerializeField] private string panelNameTranslationKey;
  [SerializeField] private string uiEventName;

  private TweenAnimator panelTransitioner;

  private UnityAction<int> onNotificationUpdate;

  public abstract NotificationStatus Notification { get; }

  /// <summary>
  /// Set by the controller to the panel's position among visible panels only, which is also its
  /// cell id.
  /// </summary>
  public int PanelIndex { get; set; }
  public Sprite UnselectedIcon { get { return unselectedIcon; } }
  public Sprite SelectedIcon { get { return selectedIcon; } }
  public string PanelName { get { return panelName; } }
  public string PanelNameTranslationKey { get { return panelNameTranslationKey; } }
  public string UIEventName { get { return uiEventName; } }

  public virtual bool Visible { get { return true; } }

  public void InitializePanel(UnityAction<int> onNotificationUpdate) {
    //caching the reference
    this.panelTransitioner = GetComponent<TweenAnimator>();
    this.onNotificationUpdate = onNotificationUpdate;
  }

  public virtual void OnShow(bool playAnimation) {
    // The enter animation is skipped when the object is inactive in the hierarchy.
    if (panelTransitioner && playAnimation && gameObject.activeInHierarchy) {
      panelTransitioner.PlayEnterAnimation();
    }
  }

  public virtual void OnHide(bool playAnimation, UnityAction onComplete) {
    if (panelTransitioner && playAnimation) {
      panelTransitioner.PlayExitAnimation(onComplete);
    } else {
      // With no animator or no animation, onComplete runs at once, so the controller's
      // hide-then-show sequence still continues.
      onComplete.SafeInvoke();
    }
  }

  protected void UpdateNotifications() {
    if (onNotificationUpdate != null)
      onNotificationUpdate(PanelIndex);
  }
}
