// Stand-in for UnityEngine.UI's rect clipping (Unity UI, not available here): IClippable, RectMask2D, and MaskUtilities finding the mask above a clippable. Nothing is drawn, so no clip rect is ever applied and a mask needs no list of its clippables.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface IClippable
	{
		GameObject gameObject { get; }
		RectTransform rectTransform { get; }
		void RecalculateClipping();
		void Cull(Rect clipRect, bool validRect);
		void SetClipRect(Rect value, bool validRect);
	}

	public class RectMask2D : UIBehaviour
	{
		public void AddClippable(IClippable clippable) { }
		public void RemoveClippable(IClippable clippable) { }
	}

	public static class MaskUtilities
	{
		// The nearest active RectMask2D on the clippable's object or above it.
		public static RectMask2D GetRectMaskForClippable(IClippable clippable)
		{
			foreach (RectMask2D mask in clippable.gameObject.GetComponentsInParent<RectMask2D>())
				if (mask.IsActive()) return mask;
			return null;
		}
	}
}
