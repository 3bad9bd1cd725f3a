using UnityEngine;

// How a portrait canvas (designed at 9:16) scales on this screen.
public static class SafeAreaHelper
{
	const float DESIGN_ASPECT = 9f / 16f;

	// 0 (match width) on screens narrower than the design, so nothing is cut at the sides; else 1 (match height).
	public static float GetCanvasScalerMatchWidthOrHeight()
	{
		return (float)Screen.width / Screen.height < DESIGN_ASPECT ? 0f : 1f;
	}
}
