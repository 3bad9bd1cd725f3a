using UnityEngine;
using UnityEngine.UI;

// An image with a colour at each corner over its main colour (a cheap gradient).
public class FlexibleImageLite : Image
{
	[SerializeField] private Color colorTopLeft = Color.white;
	[SerializeField] private Color colorTopRight = Color.white;
	[SerializeField] private Color colorBottomLeft = Color.white;
	[SerializeField] private Color colorBottomRight = Color.white;

	// The main colour, then the top left, top right, bottom left and bottom right corners.
	public Color[] Colors
	{
		get { return new[] { color, colorTopLeft, colorTopRight, colorBottomLeft, colorBottomRight }; }
	}

	public Color ColorTopLeft { set { colorTopLeft = value; SetVerticesDirty(); } }
	public Color ColorTopRight { set { colorTopRight = value; SetVerticesDirty(); } }
	public Color ColorBottomLeft { set { colorBottomLeft = value; SetVerticesDirty(); } }
	public Color ColorBottomRight { set { colorBottomRight = value; SetVerticesDirty(); } }
}
