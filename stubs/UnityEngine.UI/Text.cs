// Stand-in for UnityEngine.UI.Text (Unity UI, not available here): keeps its string, font size and alignment; preferredWidth is an estimate from the longest line (no font is rendered).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";
		int m_FontSize = 14;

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

		public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }

		public TextAnchor alignment { get; set; }

		// About half an em per character, as for a typical proportional font.
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in m_Text.Split('\n')) if (line.Length > longest) longest = line.Length;
				return longest * m_FontSize * 0.5f;
			}
		}
	}
}
