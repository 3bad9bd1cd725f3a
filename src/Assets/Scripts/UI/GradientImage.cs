/*
 * Image whose colouring comes from a Gradient. Assigning through the property marks the vertices
 * dirty so the mesh is rebuilt. LerpGradient builds a fresh gradient blended between two others
 * and assigns it the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// An image coloured by a gradient (store item backgrounds, glows). LerpGradient sets a blend of two gradients (Desaturater fades to grey).
public class GradientImage : Image
{
	[SerializeField] private Gradient gradient = new Gradient();

	public Gradient Gradient
	{
		// Returns the live instance, so changing its keys directly does not mark the vertices
		// dirty.
		get { return gradient; }
		set
		{
			gradient = value;
			SetVerticesDirty();
		}
	}

	public void LerpGradient(Gradient from, Gradient to, float t)
	{
		// SortedSet merges times shared by both gradients and orders them, giving one key per
		// distinct time.
		var times = new SortedSet<float>();
		foreach (var key in from.colorKeys) { times.Add(key.time); }
		foreach (var key in to.colorKeys) { times.Add(key.time); }
		var alphaTimes = new SortedSet<float>();
		foreach (var key in from.alphaKeys) { alphaTimes.Add(key.time); }
		foreach (var key in to.alphaKeys) { alphaTimes.Add(key.time); }

		var colorKeys = new List<GradientColorKey>();
		var alphaKeys = new List<GradientAlphaKey>();
		foreach (float time in times)
		{
			// Say from has keys at 0 and 1 and to has a key at 0.5. The times are then 0, 0.5 and
			// 1, and with t = 0.25 each key is from's colour there moved a quarter of the way to
			// to's.
			Color color = Color.Lerp(from.Evaluate(time), to.Evaluate(time), t);
			colorKeys.Add(new GradientColorKey(color, time));
		}
		foreach (float time in alphaTimes)
		{
			float alpha = Mathf.Lerp(from.Evaluate(time).a, to.Evaluate(time).a, t);
			alphaKeys.Add(new GradientAlphaKey(alpha, time));
		}

		var blend = new Gradient();
		blend.SetKeys(colorKeys.ToArray(), alphaKeys.ToArray());
		Gradient = blend;
	}
}
