// Stand-in for UnityEngine.UI.Slider (Unity UI, not available here): a value kept within [0, maxValue].
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		float m_MaxValue = 1f;
		float m_Value;

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public virtual float value { get { return m_Value; } set { Set(value); } }

		void Set(float input) { m_Value = Mathf.Clamp(input, 0f, m_MaxValue); }
	}
}
