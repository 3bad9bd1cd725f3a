// Stand-in for UnityEngine.UI.Text (Unity UI, not available here): keeps its string; a change marks the mesh dirty (no font is rendered).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (value == null) value = "";
				if (m_Text == value) return;
				m_Text = value;
				SetVerticesDirty();
			}
		}
	}
}
