/*
 * Sets up the forced-update screen. The button raises the OpenAppStore event, and the store icon
 * is chosen from AppStore.Type: the Play Store icon for PLAY_STORE, and the App Store icon for
 * APP_STORE or NONE.
 */
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

// This view tells the player he is forced to update his game.
public class ForceUpdateView : MonoBehaviour {
	[SerializeField] private JButton updateButton;
	[SerializeField] private Image appStoreButtonIcon;
	[SerializeField] private Image playStoreButtonIcon;

	public void Initialize(AppStore.AppStoreType appStoreType, UnityAction onUpdateButtonClicked) {
		updateButton.SetAction(EventManager.Action(EventKeys.OpenAppStore));
		// Both icons are hidden first, so a repeated call leaves at most one visible.
		playStoreButtonIcon.gameObject.SetActive(false);
		appStoreButtonIcon.gameObject.SetActive(false);

		switch (AppStore.Type) {
			case AppStore.AppStoreType.PLAY_STORE:
				playStoreButtonIcon.gameObject.SetActive(true);
				break;
			case AppStore.AppStoreType.APP_STORE:
			case AppStore.AppStoreType.NONE:
				appStoreButtonIcon.gameObject.SetActive(true);
				break;
		}
	}
}
