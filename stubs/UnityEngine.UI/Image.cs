// Stand-in for UnityEngine.UI.Image (Unity UI, not available here): keeps its sprite, image type, fill amount and aspect flag; changes mark the mesh dirty.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

		Sprite m_Sprite;
		Type m_Type;
		float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if ((object)m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
		}

		public Type type { get { return m_Type; } set { if (m_Type == value) return; m_Type = value; SetVerticesDirty(); } }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); }
		}

		public bool preserveAspect { get; set; }
	}
}
