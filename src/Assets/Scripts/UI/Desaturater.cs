/*
 * Blends a set of UI graphics between their original colours and desaturated versions by a 0–1
 * lerp. It covers plain graphics, sprite images, shadow effects, flexible images and gradient
 * images. SetStartColors captures the originals once, either when called directly or on first use,
 * into flat arrays that UpdateColors walks with a running index in the same order. Sprite images
 * also switch material: none at 0, the desaturated material at 1, and a per-instance copy with
 * _DesatAmount set in between. TweenTo animates the lerp with LeanTween.
 */
using System.Collections.Generic;
using UnityEngine;

public class Desaturater : MonoBehaviour
{
	/// <summary>
	/// Each flexible image fills this many consecutive colour slots, which are read back as color
	/// and then the four corner colours.
	/// </summary>
	private const int FLEX_IMAGE_COLOR_COUNT = 5;

	[SerializeField] UnityEngine.UI.Graphic[] singleColorGraphics;
	[SerializeField] UnityEngine.UI.Image[] spriteImages;
	[SerializeField] GradientImage[] gradientImages;
	[SerializeField] FlexibleImageLite[] flexibleImages;
	[SerializeField] UnityEngine.UI.Shadow[] uiEffects;

	[SerializeField, Range (0f, 1f)]
	float lerp;

	[SerializeField]
	Material desaturatedMaterial;

	Color[] startColors;
	Color[] desaturatedColors;
	Gradient[] startGradients;
	Gradient[] desaturatedGradients;
	Material animateDesaturateMaterial;

	bool initialized;

	public float Lerp {
		set {
			if (lerp != value) {
				lerp = value;
				UpdateColors ();
			}
		}
	}

	public void SetStartColors ()
	{
		initialized = true;
		if (spriteImages.Length > 0 && !animateDesaturateMaterial) {
			// This separate instance lets _DesatAmount change during a blend while
			// desaturatedMaterial itself stays unchanged. It is created once, and only when sprite
			// images exist.
			animateDesaturateMaterial = new Material (desaturatedMaterial);
		}
		var index = 0;
		// Example: two graphics, one image, no effects and one flexible image give 2 + 1 + 0 + 5 =
		// 8 slots, with the flexible image in slots 3 to 7.
		var colorCount = singleColorGraphics.Length
		                 + spriteImages.Length
		                 + uiEffects.Length
		                 + flexibleImages.Length * FLEX_IMAGE_COLOR_COUNT;
		startColors = new Color[colorCount];
		desaturatedColors = new Color[colorCount];

		foreach (var graph in singleColorGraphics) {
			startColors [index++] = graph.color;
		}
		foreach (var img in spriteImages) {
			startColors [index++] = img.color;
		}
		foreach (var effect in uiEffects) {
			startColors [index++] = effect.effectColor;
		}
		foreach (var flexImg in flexibleImages) {
			flexImg.Colors.CopyTo (startColors, index);
			index += FLEX_IMAGE_COLOR_COUNT;
		}

		for (int i = 0; i < colorCount; i++) {
			desaturatedColors [i] = startColors [i].Desaturated ();
		}

		startGradients = new Gradient[gradientImages.Length];
		desaturatedGradients = new Gradient[gradientImages.Length];
		for (int i = 0; i < gradientImages.Length; i++) {
			startGradients [i] = gradientImages [i].Gradient.Clone ();
			desaturatedGradients [i] = startGradients [i].Clone ();
			desaturatedGradients [i].Desaturate ();
		}
	}

	public void TweenTo (float target, float duration,
	                     UnityEngine.Events.UnityAction onComplete = null)
	{
		LeanTween.value (gameObject, val => Lerp = val,
		                 lerp, target, duration)
			.setOnComplete (()=> onComplete.SafeInvoke ());
	}

	void Start ()
	{
		if (!initialized) {
			SetStartColors ();
		}
		// Applies a lerp that was already set in the inspector.
		if (lerp > 0f) {
			UpdateColors ();
		}
	}


	Color LerpedColor (int index)
	{
		return Color.Lerp (startColors [index], desaturatedColors [index], lerp);
	}

	void UpdateColors ()
	{
		if (!initialized) {
			SetStartColors ();
		}
		Material useMaterial;
		if (lerp <= 0f) {
			// A null material makes each Image fall back to its default material.
			useMaterial = null;
		} else if (lerp >= 1f) {
			useMaterial = desaturatedMaterial;
		} else {
			useMaterial = animateDesaturateMaterial;
			if (useMaterial) {
				useMaterial.SetFloat ("_DesatAmount", lerp);
			}
		}

		var index = 0;

		foreach (var graph in singleColorGraphics) {
			graph.color = LerpedColor (index++);
		}
		foreach (var img in spriteImages) {
			img.color = LerpedColor (index++);
			img.material = useMaterial;
		}
		foreach (var effect in uiEffects) {
			effect.effectColor = LerpedColor (index++);
		}
		foreach (var flexImg in flexibleImages) {
			flexImg.color = LerpedColor (index++);
			flexImg.ColorTopLeft = LerpedColor (index++);
			flexImg.ColorTopRight = LerpedColor (index++);
			flexImg.ColorBottomLeft = LerpedColor (index++);
			flexImg.ColorBottomRight = LerpedColor (index++);
		}

		for (int i = 0; i < gradientImages.Length; i++) {
			gradientImages [i].LerpGradient (startGradients [i],
			                                 desaturatedGradients [i],
			                                 lerp);
		}
	}
}
