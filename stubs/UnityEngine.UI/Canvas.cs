// Stand-in for UnityEngine.UI's canvas components (Unity UI, not available here): CanvasScaler keeps its width/height match; GraphicRaycaster marks a canvas as clickable (no input here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public float matchWidthOrHeight { get; set; }
	}

	public class GraphicRaycaster : UIBehaviour { }
}
