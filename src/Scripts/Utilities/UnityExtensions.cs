using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Small helpers on engine objects: layout, scale, colours, particles and meshes.
public static class UnityExtensions
{
	public static Vector2 GetDimensions(this RectTransform rectTransform)
	{
		return rectTransform.rect.size;
	}

	// Scales the rect evenly so that it fits in size (by its height, its width, or both).
	public static void FitDimensions(this RectTransform rectTransform, Vector2 size, bool fitHeight = true, bool fitWidth = true)
	{
		Vector2 own = rectTransform.rect.size;
		float scale = float.MaxValue;
		if (fitHeight && own.y > 0f) scale = Math.Min(scale, size.y / own.y);
		if (fitWidth && own.x > 0f) scale = Math.Min(scale, size.x / own.x);
		if (scale == float.MaxValue) return;
		rectTransform.localScale = new Vector3(scale, scale, rectTransform.localScale.z);
	}

	public static void SetAnchorYs(this RectTransform rectTransform, float y)
	{
		rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, y);
		rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, y);
	}

	// Where other is, in this rect's local space.
	public static Vector2 GetLocalPosition(this RectTransform rectTransform, RectTransform other)
	{
		return rectTransform.InverseTransformPoint(other.position);
	}

	public static void DestroyAllChildren(this Transform transform)
	{
		var children = new Transform[transform.childCount];
		for (int i = 0; i < children.Length; i++) children[i] = transform.GetChild(i);
		foreach (var child in children) UnityEngine.Object.Destroy(child.gameObject);
	}

	public static void SetLocalScaleX(this Transform transform, float x)
	{
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(x, scale.y, scale.z);
	}

	public static void SetLocalScaleY(this Transform transform, float y)
	{
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x, y, scale.z);
	}

	public static void AddLocalScaleXY(this Transform transform, float amount)
	{
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x + amount, scale.y + amount, scale.z);
	}

	// The colour darkened to the given brightness (0 black, 1 unchanged), same alpha.
	public static Color DarkOut(this Color color, float brightness)
	{
		return new Color(color.r * brightness, color.g * brightness, color.b * brightness, color.a);
	}

	// The colour in grey of the same luminance, same alpha.
	public static Color Desaturated(this Color color)
	{
		float grey = color.r * 0.299f + color.g * 0.587f + color.b * 0.114f;
		return new Color(grey, grey, grey, color.a);
	}

	// The colour laid over background by its alpha.
	public static Color PreAlphaBlend(this Color color, Color background)
	{
		float alpha = color.a + background.a * (1f - color.a);
		if (alpha <= 0f) return new Color(0f, 0f, 0f, 0f);
		Func<float, float, float> blend = (top, bottom) => (top * color.a + bottom * background.a * (1f - color.a)) / alpha;
		return new Color(blend(color.r, background.r), blend(color.g, background.g), blend(color.b, background.b), alpha);
	}

	public static Gradient Clone(this Gradient gradient)
	{
		var copy = new Gradient();
		copy.SetKeys(gradient.colorKeys, gradient.alphaKeys);
		copy.mode = gradient.mode;
		return copy;
	}

	public static void Desaturate(this Gradient gradient)
	{
		GradientColorKey[] colorKeys = gradient.colorKeys;
		for (int i = 0; i < colorKeys.Length; i++) colorKeys[i].color = colorKeys[i].color.Desaturated();
		gradient.SetKeys(colorKeys, gradient.alphaKeys);
	}

	public static void EnableEmission(this ParticleSystem particles)
	{
		ParticleSystem.EmissionModule emission = particles.emission;
		emission.enabled = true;
	}

	public static void DisableEmission(this ParticleSystem particles)
	{
		ParticleSystem.EmissionModule emission = particles.emission;
		emission.enabled = false;
	}

	// Two triangles for each cell of a grid of (horizontal + 1) x (vertical + 1) vertices added row by row.
	public static void AddGridIndices(this VertexHelper vertexHelper, int horizontalSections, int verticalSections)
	{
		int rowLength = horizontalSections + 1;
		for (int y = 0; y < verticalSections; y++)
		{
			for (int x = 0; x < horizontalSections; x++)
			{
				int bottomLeft = y * rowLength + x;
				int topLeft = bottomLeft + rowLength;
				vertexHelper.AddTriangle(bottomLeft, topLeft, topLeft + 1);
				vertexHelper.AddTriangle(topLeft + 1, bottomLeft + 1, bottomLeft);
			}
		}
	}

	// Counts the text from one number to another.
	public static LTDescr TweenCount(this Text text, long prevRank, long newRank, float duration, Func<long, string> textTransform)
	{
		return LeanTweenHelper.TweenCount(text, prevRank, newRank, duration, textTransform);
	}

	// The tween's onComplete as a UnityAction (nothing is called at the end when it is null).
	public static LTDescr SetOnComplete(this LTDescr tween, UnityAction onComplete)
	{
		return tween.setOnComplete(() => onComplete.SafeInvoke());
	}
}
