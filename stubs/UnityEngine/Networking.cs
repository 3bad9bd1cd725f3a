// Stand-in for Unity's networking and asset-bundle loading (UnityWebRequest, DownloadHandler(AssetBundle), WWW, AssetBundle; Unity engine, not available here): no address is contacted, every request answers as a failed network request (but those for the push service and the data-collection service, which their in-process stand-ins Velrilix.Library.Web.PushServiceStandIn and DataCollectionStandIn answer) and no bundle exists, so the callers' error paths run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		public string text { get; internal set; } = "";
		public void Dispose() { }
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		public static AssetBundle GetContent(UnityWebRequest www) { return null; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UnityWebRequest : IDisposable
	{
		bool m_Sent;
		string m_Url;
		string m_Body;
		long m_ResponseCode;

		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
		public bool isNetworkError { get { return m_Sent && m_ResponseCode == 0; } }
		public bool isHttpError { get { return m_ResponseCode >= 400; } }
		public long responseCode { get { return m_ResponseCode; } }

		public static UnityWebRequest Put(string uri, string bodyData) { return new UnityWebRequest { method = "PUT", m_Url = uri, m_Body = bodyData }; }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return new UnityWebRequest { method = "GET", downloadHandler = new DownloadHandlerAssetBundle() }; }

		// Nothing is sent, so the headers go nowhere.
		public void SetRequestHeader(string name, string value) { }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			m_Sent = true;
			string text;
			if (Velrilix.Library.Web.PushServiceStandIn.Answer(method, m_Url, m_Body, out m_ResponseCode, out text)) downloadHandler.text = text;
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			op.Complete();
			return op;
		}

		public void Dispose() { }
	}
}

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; }
	}

	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			Debug.LogError("Unable to open archive file: " + path);
			return null;
		}

		public T LoadAsset<T>(string name) where T : Object { return null; }

		public void Unload(bool unloadAllLoadedObjects) { }

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.Complete();
			return r;
		}
	}

	// A request that has failed, as there is no network here; but for a post to the data-collection service, which its
	// in-process stand-in answers. Either is done on the next frame, as a request never comes back in the frame it is made.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Text;
		readonly int m_Frame = Time.frameCount;
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Velrilix.Library.Web.DataCollectionStandIn.Answer(url, postData, out m_Text); }
		public string error { get { return m_Text == null ? "Cannot connect to destination host" : null; } }
		public string text { get { return m_Text ?? ""; } }
		public override bool keepWaiting { get { return Time.frameCount == m_Frame; } }
		public void Dispose() { }
	}

	// Android's Java bridge, as on a platform without Java: calls do nothing and return nothing, but the push library's
	// fetchToken, which answers the device's push token (made on this machine, one a run).
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		static readonly string s_PushToken = Guid.NewGuid().ToString("N");
		public T Call<T>(string methodName, params object[] args) { return methodName == "fetchToken" ? (T)(object)s_PushToken : default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
