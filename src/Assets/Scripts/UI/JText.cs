using UnityEngine;
using UnityEngine.UI;

// A text with a strike-out line that can be drawn over it (a price that no longer applies).
public class JText : MonoBehaviour
{
	[SerializeField] private Text textComponent;
	[SerializeField] private GameObject strikeOutLine;

	public Text TextComponent { get { return textComponent; } }

	public bool StrikeOut
	{
		set { strikeOutLine.SetActive(value); }
	}
}
