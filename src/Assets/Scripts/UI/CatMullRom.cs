/*
 * Draws one Catmull-Rom segment from this node to next in a chain of linked UI nodes, in local
 * space with this node at the origin; with no next node nothing is drawn. Missing neighbours are
 * mirrored or extrapolated so end segments still have four control points. The strip has fading
 * edges. Fill overlays a second strip in fillColor from the curve's start and places an optional
 * handle at the fill point.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Gilbert;

[ExecuteInEditMode]
public class CatMullRom : MaskableGraphic
{
	[SerializeField]
	CatMullRom next;
	[SerializeField]
	CatMullRom previous;

	[SerializeField, Range (0f, 1f)]
	float fill;
	[SerializeField]
	Color fillColor;

	[SerializeField]
	RectTransform handle;

	[SerializeField]
	int fidelity = 10;
	[SerializeField]
	float width = 10f;
	[SerializeField]
	float blendWidth = .75f;
	[SerializeField]
	float weight = 0.5f;

	public Vector2 P1 { get { return Vector3.zero; } }

	/// <summary>
	/// With no previous node, P0 mirrors the next point through the origin: next at (10,0) gives P0
	/// (-10,0).
	/// </summary>
	public Vector2 P0 {
		get {
			if (previous == null)
				return P1 + (next == null ? P1 : -P2);
			return rectTransform.GetLocalPosition (previous.rectTransform);
		}
	}

	public Vector2 P2 {
		get {
			if (next == null)
				return P1 + (previous == null ? P1 : -P0);
			return rectTransform.GetLocalPosition (next.rectTransform);
		}
	}

	public Vector2 P3 {
		get {
			if (next == null) {
				return P1;
			}
			// With no node after next, P3 is extrapolated: P2 (10,0) gives (20,0).
			if (next.next == null) {
				return P2 * 2;
			}
			return rectTransform.GetLocalPosition (next.next.rectTransform);
		}
	}

	public float Fill {
		get { return fill; }
		set {
			fill = Mathf.Clamp01 (value);
			if (handle != null) {
				handle.position = WorldPointOnCurve (fill);
			}
		}
	}

	public Color FillColor { get { return fillColor; } }

	protected CatMullRom Next { get { return next; } }

	public void SetHandle (RectTransform handle)
	{
		this.handle = handle;
		Fill = fill;
	}

	public void SetNext (CatMullRom next)
	{
		this.next = next;
		next.previous = this;
	}

	public void AnimateFill (float end, float duration, UnityAction onComplete = null)
	{
		var start = fill;
		LeanTween.value (gameObject, val => Fill = val, start, end, duration)
				 .setEase (LeanTweenType.easeOutQuart)
				 .setOnComplete (() => {
			Fill = end;
			onComplete.SafeInvoke ();
		});
	}

	public Vector3 LocalPointOnCurve (float t)
	{
		return CatMullRom2D (t, P0, P1, P2, P3);
	}

	public Vector3 WorldPointOnCurve (float t)
	{
		return rectTransform.localToWorldMatrix.MultiplyPoint (LocalPointOnCurve (t));
	}

	protected override void OnPopulateMesh (VertexHelper vh)
	{
		vh.Clear ();

		if (next == null) {
			return;
		}

		var p0 = P0;
		var p1 = P1;
		var p2 = P2;
		var p3 = P3;

		// At full fill the base strip itself takes fillColor blended over color, so no overlay is
		// drawn.
		var totalVerts = AddCurveVerts (p0, p1, p2, p3, fill >= 1f ? fillColor.PreAlphaBlend (color) : color, vh, 0);

		if (fill > 0f && fill < 1f) {
			AddCurveVerts (p0, p1, p2, p3, fillColor, vh, totalVerts, fill);
		}
	}

	void SetAdjacentNodesDirty ()
	{
		// This node is P0 for next, P2 for previous and P3 for previous.previous, so all three
		// meshes depend on its position.
		if (next) {
			next.SetVerticesDirty ();
		}
		if (previous) {
			previous.SetVerticesDirty ();
			if (previous.previous) {
				previous.previous.SetVerticesDirty ();
			}
		}
	}

	void Update ()
	{
		if (transform.hasChanged) {
			SetAdjacentNodesDirty ();
		}
	}

	int AddCurveVerts (Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, Color curveColor, VertexHelper vh, int totalVerts, float maxT = 2f)
	{
		// Each sample adds an inner pair of full-colour vertices and an outer pair with alpha 0 at
		// the edge, so the edges fade out. Width 10 and blendWidth 0.75 put the pairs 4.25 and 5
		// from the centre line.
		var halfWidth = width / 2f;
		var uv = Vector2.zero;
		Vector2 tangent = Vector2.zero;

		var steps = fidelity;
		var c = curveColor;
		c.a = 0f;

		for (int i = 0; i <= steps; ++i) {
			var t = i / (float)fidelity;
			// With fidelity 10 and maxT 0.35, sample 4 (t 0.4) is pulled back to 0.35 and ends the
			// strip. The default maxT of 2 is never reached, since t stops at 1.
			if (t > maxT) {
				t = maxT;
				steps = i;
			}
			var pointOnCurve = CatMullRom2D (t, p0, p1, p2, p3, ref tangent);
			var normal = new Vector2 (-tangent.y, tangent.x).normalized;
			var centerToEdge = normal * halfWidth;
			var blendToCenter = normal * (halfWidth - blendWidth);
			vh.AddVert (pointOnCurve - blendToCenter, curveColor, uv);
			vh.AddVert (pointOnCurve + blendToCenter, curveColor, uv);
			vh.AddVert (pointOnCurve - centerToEdge, c, uv);
			vh.AddVert (pointOnCurve + centerToEdge, c, uv);
		}

		for (int i = 0; i < steps; ++i) {
			// Adding 4 reaches the matching vertex of the next sample, so the six triangles form
			// the centre band and the two fading edges.
			var index = 4 * i + totalVerts;
			vh.AddTriangle (index, index + 1, index + 5);
			vh.AddTriangle (index, index + 4, index + 5);

			vh.AddTriangle (index, index + 2, index + 6);
			vh.AddTriangle (index, index + 4, index + 6);

			vh.AddTriangle (index + 1, index + 3, index + 7);
			vh.AddTriangle (index + 1, index + 5, index + 7);
		}
		totalVerts += steps * 4 + 4;
		return totalVerts;
	}
}
