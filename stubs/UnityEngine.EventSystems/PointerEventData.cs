// Stand-in for UnityEngine.EventSystems' pointer events (Unity UI, not available here): the event data and the drag handler interfaces; no input exists, so a caller (test) builds the data and calls the handler.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class PointerEventData
	{
		public Vector2 position { get; set; }
	}
}
