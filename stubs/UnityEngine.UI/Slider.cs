// Stand-in for UnityEngine.UI.Slider (Unity UI, not available here): a value kept within [0, maxValue].
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		float m_MinValue;
		float m_MaxValue = 1f;
		float m_Value;

		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
		public virtual float value { get { return m_Value; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
		}
	}
}
