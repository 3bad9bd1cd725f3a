// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro, not available here): a UI text graphic that keeps its string.
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : MaskableGraphic
	{
		string m_Text = "";

		public string text { get { return m_Text; } set { if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
	}
}
