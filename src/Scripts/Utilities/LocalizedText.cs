using UnityEngine;
using UnityEngine.UI;

// Shows the translation of TranslationKey in the Text beside it, formatted with the values given by SetValues.
public class LocalizedText : MonoBehaviour
{
	private string translationKey;
	private object[] values = new object[0];

	public string TranslationKey
	{
		get { return translationKey; }
		set
		{
			translationKey = value;
			Refresh();
		}
	}

	public void SetValues(params object[] values)
	{
		this.values = values;
		Refresh();
	}

	private void Refresh()
	{
		if (translationKey == null) return;
		var label = GetComponent<Text>();
		if (!label) label = gameObject.AddComponent<Text>();
		label.text = UtilitiesConfig.Translate(translationKey, translationKey, values);
	}
}
