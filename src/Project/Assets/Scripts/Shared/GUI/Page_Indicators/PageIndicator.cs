/*
 * Shows or hides a page's highlight marker, which is reset to hidden on every enable.
 */
using UnityEngine;

public class PageIndicator : MonoBehaviour
{
	[SerializeField] GameObject onIndicator;

	public void Toggle(bool active)
	{
		onIndicator.SetActive(active);
	}

	#region Unity lifecycle

	void OnEnable()
	{
		onIndicator.SetActive(false);
	}

	#endregion
}
