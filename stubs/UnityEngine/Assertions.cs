// Stand-in for UnityEngine.Assertions (Unity engine, not available here): a failed assertion is logged, as Unity does by default.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsFalse(bool condition) { if (condition) Debug.LogAssertion("Assertion failed. Value was True"); }
	}
}
