/*
 * Copies SafeAreaHelper's match value into the sibling CanvasScaler on Awake and every frame, in
 * edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasMatchScaleUpdater : MonoBehaviour
{
	CanvasScaler canvasScaler;

	public void Awake ()
	{
		canvasScaler = GetComponent<CanvasScaler> ();
		Update ();
	}

	public void Update ()
	{
		canvasScaler.matchWidthOrHeight = SafeAreaHelper.GetCanvasScalerMatchWidthOrHeight ();
	}
}
