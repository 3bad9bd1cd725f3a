using View;
using UnityEngine;
using UnityEngine.UI;

public class ThemedStageInfo : MonoBehaviour
{
	[SerializeField] private JButton eventPanelButton;
	[SerializeField] private Image eventPanelButtonIcon;
	[SerializeField] private Text titleText;
	[SerializeField] private SimpleClock timer;

	private bool IsHidden()
	{
		return !gameObject.activeSelf;
	}
}
