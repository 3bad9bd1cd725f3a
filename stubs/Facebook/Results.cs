// Stand-in for Facebook.Unity's results (IResult, IGraphResult, ILoginResult and FacebookDelegate; Facebook SDK for Unity, not
// available here): what FB.API and FB.LogInWithReadPermissions hand their callbacks.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	internal class Result : IGraphResult, ILoginResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public Texture2D Texture { get; set; }
	}
}
