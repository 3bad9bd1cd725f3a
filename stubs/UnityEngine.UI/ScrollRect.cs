// Stand-in for UnityEngine.UI.ScrollRect (Unity UI, not available here): content, scroll directions, a normalized scroll position kept as state (nothing is laid out or dragged) and the velocity that StopMovement zeroes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }

		// (0, 1) is the top left, where a freshly filled list starts.
		public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; velocity = Vector2.zero; } }

		public virtual void StopMovement() { velocity = Vector2.zero; }
	}
}
