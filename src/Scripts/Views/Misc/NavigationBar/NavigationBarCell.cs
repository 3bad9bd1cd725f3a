/*
 * A single navigation bar cell. Initialize sets its icons and label, binds the button to report
 * cellId, sets visibility and starts deselected. Select and Deselect swap the background sprite,
 * toggle the hideOnSelect and showOnSelect objects, optionally show or hide the name, and widen or
 * restore the layout weight. The badge shows a capped count, an exclamation mark or any given
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NavigationBarCell : MonoBehaviour {
  /// <summary>
  /// Passed as the cap to TextFormatter.CappedNumber when a count is shown.
  /// </summary>
  private const int MAX_NOTIFICATIONS = 99;
  private const string DEFAULT_NOTIFICATION_STRING = "!";

  [SerializeField] private Sprite unselectedBgSprite;
  [SerializeField] private Sprite selectedBgSprite;
  [SerializeField] private Animator cellAnimator;
  [SerializeField] private List<GameObject> hideOnSelect;
  [SerializeField] private List<GameObject> showOnSelect;
  [SerializeField] private LayoutElement layoutElement;
  [SerializeField] private JButton button;
  [SerializeField] private Image background;
  [SerializeField] private Image unselectedIcon;
  [SerializeField] private Image selectedIcon;
  [SerializeField] private Image selectedIconShine;
  [SerializeField] private Text text;
  [SerializeField] private bool toggleName;
  [SerializeField] private GameObject notification;
  [SerializeField] private Text notificationText;
  private int cellId;
  private int selectId = Animator.StringToHash("Select");

  public void Initialize(int id, string name, Sprite unselectedIcon, Sprite selectedIcon, bool visible,
    UnityAction<int> onClick) {
    cellId = id;
    this.unselectedIcon.sprite = unselectedIcon;
    this.selectedIcon.sprite = selectedIcon;
    selectedIconShine.sprite = selectedIcon;
    text.text = name;
    // The lambda reads cellId at click time, so the handler gets the id set just above.
    button.SetAction(() => onClick(cellId));
    gameObject.SetActive(visible);

    Deselect();
  }

  public void Select() {
    UpdateOnSelect(true);
    background.sprite = selectedBgSprite;
    // Only Select fires the animator trigger; Deselect just restores sprites, objects and width.
    cellAnimator.SetTrigger(selectId);
    if (toggleName) { text.gameObject.SetActive(true); }
    if (layoutElement) {
      // The selected cell gets a flexible width of 1.35 against 1 for the others, so in a row of
      // four it takes 1.35/4.35 of the flexible space.
      layoutElement.flexibleWidth = 1.35f;
    }
  }

  public void Deselect() {
    UpdateOnSelect(false);
    background.sprite = unselectedBgSprite;
    if (toggleName) { text.gameObject.SetActive(false); }
    if (layoutElement) {
      layoutElement.flexibleWidth = 1f;
    }
  }

  public void SetNotification(NotificationStatus notification) {
    if (notification.HasNotification) {
      // Number 5 shows the capped number, and number 0 with the flag on shows "!"; with the flag
      // off the badge hides whatever the number is.
      string notificationString = notification.Number > 0 ?
        TextFormatter.CappedNumber(notification.Number, MAX_NOTIFICATIONS) :
        DEFAULT_NOTIFICATION_STRING;

      SetNotification(notificationString);
    } else {
      HideNotification();
    }
  }

  public void SetNotification(string text) {
    notification.SetActive(true);
    notificationText.text = text;
  }

  public void HideNotification() {
    notification.SetActive(false);
  }

  private void UpdateOnSelect(bool selected) {
    foreach (var obj in hideOnSelect) {
      obj.SetActive(!selected);
    }

    foreach (var obj in showOnSelect) {
      obj.SetActive(selected);
    }
  }
}
