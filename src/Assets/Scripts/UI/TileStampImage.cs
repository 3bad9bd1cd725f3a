using UnityEngine;
using UnityEngine.UI;

// A background with the player's stamp (a cosmetic pattern) tiled over it. ApplyProperties sets the stamp; none leaves the plain background.
public class TileStampImage : Image
{
	[SerializeField] private SpriteDictionary stampTiles;

	private Sprite stampTile;

	public void ApplyProperties(string stampReference)
	{
		stampTile = string.IsNullOrEmpty(stampReference) ? null : stampTiles.Get(stampReference);
		SetVerticesDirty();
	}
}
