/*
 * Hides its game object at Start when the boolean setting under the configured key is false.
 */
using UnityEngine;

public class DisableOnSettings : MonoBehaviour
{
	[SerializeField]
	private string settingsKey = null;
	
	private void Start() 
	{
		var value = SettingsStore.GetBool(settingsKey);
		if(!value)
		{
			gameObject.SetActive(false);
		}
	}
}
