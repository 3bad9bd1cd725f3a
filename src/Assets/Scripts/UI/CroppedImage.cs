/*
 * Shows the part of a source sprite whose aspect ratio matches the RectTransform, cropping either
 * its height or its width. Anchor picks which part of the cropped axis is kept and offset shifts
 * it, clamped inside the source region. The crop is recomputed on Start, on size changes and on
 * each property set. A new Sprite is created only when the crop differs from the previous one.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CroppedImage : Image 
{
	[SerializeField]
	Sprite source;
	[SerializeField]
	Vector2 anchor = new Vector2(0.5f, 0.5f);
	[SerializeField]
	Vector2 offset;

	Vector2 prevPosition;
	Vector2 prevCroppedSize;

	public Sprite SourceSprite {
		get { return source; }
		set {
			source = value;
			RecalculateSprite ();
		}
	}

	public Vector2 Offset {
		get { return offset; }
		set {
			offset = value;
			RecalculateSprite ();
		}
	}

	public Vector2 Anchor {
		get { return anchor; }
		set {
			anchor = value;
			RecalculateSprite ();
		}
	}

	protected override void Start ()
	{
		base.Start ();
		RecalculateSprite ();
	}

	protected override void OnRectTransformDimensionsChange ()
	{
		base.OnRectTransformDimensionsChange ();
		RecalculateSprite ();
	}

	void RecalculateSprite ()
	{
		if (!source) {
			sprite = null;
			return;
		}

		// This is the starting corner of the source region: textureRect.position plus
		// textureRectOffset.
		var originalTextureSize = source.textureRect.position
		                          + source.textureRectOffset;
		var originalCroppedSize = source.textureRect.size;
		var originalRatio = originalCroppedSize.x
		                    / originalCroppedSize.y;

		var currentRatio = rectTransform.rect.width
		                   / rectTransform.rect.height;

		Vector2 position = originalTextureSize;
		Vector2 croppedSize = originalCroppedSize;
		// Example: a 200x100 source (ratio 2) in a 300x100 rect (ratio 3) keeps the full width and
		// a height of 66.7. Anchor.y 0.5 gives a dif of 16.7, which centres the crop, and the
		// clamp keeps y between the start and start + 33.3.
		if (currentRatio > originalRatio) {
			//the current texture is too high
			croppedSize.y = originalCroppedSize.x / currentRatio;
			var dif = originalCroppedSize.y * anchor.y
			          - croppedSize.y * anchor.y;
			// The y offset is scaled by the source width, not its height.
			position.y += offset.y * originalCroppedSize.x
			              + (dif);
			position.y = Mathf.Clamp (position.y, originalTextureSize.y,
			                          originalTextureSize.y
			                          + (originalCroppedSize.y
			                             - croppedSize.y));
		} else {
			//the current texture is too wide
			croppedSize.x = originalCroppedSize.y * currentRatio;
			var dif = originalCroppedSize.x * anchor.x
			          - croppedSize.x * anchor.x;
			position.x += offset.x * originalCroppedSize.y
			              + (dif);
			position.x = Mathf.Clamp (position.x, originalTextureSize.x,
			                          originalTextureSize.x
			                          + (originalCroppedSize.x
			                             - croppedSize.x));
		}
		// Skips the rebuild when the texture and crop match the previous result, so a call that
		// changes nothing creates no new Sprite.
		if (sprite && sprite.texture == source.texture
		    && position == prevPosition
		    && croppedSize == prevCroppedSize) {
			return;
		}

		prevPosition = position;
		prevCroppedSize = croppedSize;
		sprite =
			Sprite.Create (source.texture, new Rect (position, croppedSize),
			               new Vector2(0.5f, 0.5f));
	}
}
