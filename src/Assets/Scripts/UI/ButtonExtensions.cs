using UnityEngine.Events;
using UnityEngine.UI;

public static class ButtonExtensions
{
	// Makes the action the button's only click action (as JButton.SetAction does).
	public static void SetAction(this Button button, UnityAction action)
	{
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(action);
	}
}
