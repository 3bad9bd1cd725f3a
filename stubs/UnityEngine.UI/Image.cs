// Stand-in for UnityEngine.UI.Image (Unity UI, not available here): keeps its sprite; a change marks the mesh dirty.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if ((object)m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); }
		}
	}
}
