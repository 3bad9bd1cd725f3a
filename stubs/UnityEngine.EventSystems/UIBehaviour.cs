// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI, not available here): base of the UI components, with the lifecycle methods they override.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }

		// Unity calls this when the RectTransform's size changes; nothing lays out here, so only overrides run it.
		protected virtual void OnRectTransformDimensionsChange() { }
	}
}
