/*
 * Bends an Image's rectangle into a shape bounded by four cubic Bezier edges and fills it with a
 * grid of horizontalSections by verticalSections cells. Each rebuild resets the corner base
 * positions from the pixel-adjusted rect, starting at 0 top-left and going clockwise. Offsets and
 * tangents stay relative to those positions, so they follow the rect. Edge grid points lie on the
 * curves, inner points blend them, and UVs span the sprite's texture region.
 */
using UnityEngine;
using UnityEngine.UI;
using static Gilbert;

public class CurvedImage : Image 
{
	private const float TANGENT_SCALE = 50f;

	[System.Serializable]
	public struct Corner
	{
		public Vector2 pos;
		public Vector2 offset;
		public Vector2 inTangent;
		public Vector2 outTangent;
		
		public Corner(Vector2 inTangent, Vector2 outTangent)
		{
			this.inTangent = inTangent;
			this.outTangent = outTangent;
			pos = Vector2.zero;
			offset = Vector2.zero;
		}

		public Vector2 Position { get { return pos + offset; } }
	}

	private Rect spriteRect;

	[SerializeField, Range (1, 50)]
	int verticalSections = 1;
	[SerializeField, Range (1, 50)]
	int horizontalSections = 1;

	[SerializeField]
	Corner[] corners = new Corner[]
	{
		new Corner (Vector2.right * TANGENT_SCALE, Vector2.up * TANGENT_SCALE),
		new Corner (Vector2.down * TANGENT_SCALE, Vector2.right * TANGENT_SCALE),
		new Corner (Vector2.left * TANGENT_SCALE, Vector2.down * TANGENT_SCALE),
		new Corner (Vector2.up * TANGENT_SCALE, Vector2.left * TANGENT_SCALE),
	};

	public Vector2 GetInTangent (int index)
	{
		// Tangents are stored relative to their corner, and the getters and setters convert to and
		// from absolute points. A point that is set reads back unchanged and moves along with its
		// corner.
		return corners[index].Position - corners[index].inTangent;
	}

	public void SetInTangent (int index, Vector2 inTangent)
	{
		var corner = corners[index];
		corner.inTangent = corner.Position - inTangent;
		corners[index] = corner;
		this.SetVerticesDirty ();
	}

	public Vector2 GetOutTangent (int index)
	{
		return corners[index].outTangent + corners[index].Position;
	}

	public void SetOutTangent (int index, Vector2 outTangent)
	{
		var corner = corners[index];
		corner.outTangent = outTangent - corner.Position;
		corners[index] = corner;
		this.SetVerticesDirty ();
	}

	public Vector2 GetPosition (int index)
	{
		return corners[index].Position;
	}

	public void SetPosition (int index, Vector2 position)
	{
		var corner = corners[index];
		// The move is stored as an offset from pos because each rebuild overwrites pos from the
		// rect: pos (0,100) set to (10,110) keeps an offset of (10,10).
		corner.offset = position - corner.pos;
		corners[index] = corner;
		this.SetVerticesDirty ();
	}

	public Corner[] GetCornerInfo ()
	{
		// Returns the stored array itself, not a copy.
		return corners;
	}

	public void SetCornerInfo (Corner[] cornerInfo)
	{
		for (int i = 0; i < cornerInfo.Length; i++) {
			var corner = corners [i];
			var newCorner = cornerInfo [i];
			// pos is left unchanged, since rebuilds set it from the rect.
			corner.inTangent = newCorner.inTangent;
			corner.outTangent = newCorner.outTangent;
			corner.offset = newCorner.offset;
			corners [i] = corner;
		}
	}

	protected override void OnPopulateMesh (VertexHelper vertHelper)
	{
		vertHelper.Clear ();

		UpdateCornerPositions (base.GetPixelAdjustedRect ());

		CalculateSpriteRect ();

		// Vertices go row by row from the top, horizontalSections + 1 per row, which is the layout
		// given to AddGridIndices.
		for (int y = 0; y <= verticalSections; ++y) {
			for (int x = 0; x <= horizontalSections; ++x) {
				AddVertex (x, y, vertHelper);
			}
		}

		vertHelper.AddGridIndices (horizontalSections, verticalSections);
	}

	void UpdateCornerPositions (Rect rect)
	{
		corners[0].pos = new Vector2 (rect.xMin, rect.yMax);
		corners[1].pos = rect.max;
		corners[2].pos = new Vector2 (rect.xMax, rect.yMin);
		corners[3].pos = rect.min;
	}

	void AddVertex (int x, int y, VertexHelper vertHelper)
	{
		Vector2 position;

		var t = new Vector2 (x / (float)horizontalSections,
			                y / (float)verticalSections);
		// Edge vertices come straight from their curve, so the outline follows the curves exactly.
		// Corner vertices take the left curve because it is checked first.
		if (x == 0) { // start
			position = LeftCurve (t.y);
		} else if (y == 0) { // top
			position = TopCurve (t.x);
		} else if (x == horizontalSections) { // end
			position = RightCurve (t.y);
		} else if (y == verticalSections) { // bottom
			position = BottomCurve (t.x);
		} else {
			position = MidPoint (t.x, t.y);
		}

		var textureCoordinate = Vector2.Scale (spriteRect.size, t) + spriteRect.min;
		// Row 0 is the top but texture v grows upward, so v is mirrored inside the sprite region:
		// with v from 0.2 to 0.6, t.y 0 gives 0.6.
		textureCoordinate.y = spriteRect.yMin + spriteRect.yMax - textureCoordinate.y;

		vertHelper.AddVert (position, color, textureCoordinate);
	}

	void CalculateSpriteRect ()
	{
		if (!sprite) {
			return;
		}

		spriteRect.position = new Vector2 (
			sprite.textureRect.position.x / sprite.texture.width,
			sprite.textureRect.position.y / sprite.texture.height);

		spriteRect.size = new Vector2 (
			sprite.textureRect.size.x / sprite.texture.width,
			sprite.textureRect.size.y / sprite.texture.height);
	}
	
	Vector2 GetPointOnCurve (int startCornerIndex, int endCornerIndex, float t)
	{
		Corner startCorner = corners [startCornerIndex];
		Corner endCorner = corners [endCornerIndex];
		return Calculate2DBezierPoint (t,
			                          startCorner.Position,
			                          startCorner.Position + startCorner.inTangent,
			                          endCorner.Position - endCorner.outTangent,
			                          endCorner.Position);
	}

	Vector2 TopCurve (float t)
	{
		return GetPointOnCurve (0, 1, t);
	}

	Vector2 BottomCurve (float t)
	{
		// Corners 2 to 3 run right to left and 3 to 0 run bottom to top. Using 1 - t makes every
		// curve run left to right or top to bottom, matching the grid.
		return GetPointOnCurve (2, 3, 1 - t);
	}

	Vector2 LeftCurve (float t)
	{
		return GetPointOnCurve (3, 0, 1 - t);
	}

	Vector2 RightCurve (float t)
	{
		return GetPointOnCurve (1, 2, t);
	}

	Vector2 MidPoint (float xT, float yT)
	{
		// Averages a top-to-bottom blend and a left-to-right blend of the edge curves at the same
		// parameters.
		return (Vector2.Lerp (TopCurve (xT), BottomCurve (xT), yT)
			+ Vector2.Lerp (LeftCurve (yT), RightCurve (yT), xT)) * 0.5f;
	}
}
