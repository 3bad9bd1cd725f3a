// Stand-in for UnityEngine.Debug (Unity engine, not available here): every log call writes one line to standard output.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class Debug
	{
		/// <summary>
		/// Each entry is one prefixed line without the stack trace Unity's log adds.
		/// </summary>
		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " | "));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogAssertion(object message) { Write("Assertion: ", message); }
	}
}
