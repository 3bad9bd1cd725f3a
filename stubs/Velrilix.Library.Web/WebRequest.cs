// Stand-in for Velrilix.Library.Web's request types (the maker's web library, not available here): a WebRequest is a
// call to a route of the game's server with its parameters (sent as a JSON body) and headers, and the callback that
// gets its WebResponse.
using System;
using System.Collections.Generic;

namespace Velrilix.Library.Web
{
	// How a request is sent: GET and Manifest read (HTTP GET); Normal, Sequential and Async send data (HTTP POST).
	public enum VelrilixRequestType
	{
		Normal,
		GET,
		Manifest,
		Sequential,
		Async
	}

	public class WebRequest
	{
		public readonly string endpointUrl;
		public Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		public Dictionary<string, object> m_headers = new Dictionary<string, object>();
		public VelrilixRequestType sendType = VelrilixRequestType.Normal;

		internal readonly Action<WebResponse, WebRequest> onComplete;

		public WebRequest(string endpoint, Action<WebResponse, WebRequest> onComplete)
		{
			endpointUrl = endpoint;
			this.onComplete = onComplete;
		}
	}

	public class WebResponse
	{
		public readonly bool Success;
		public readonly string ResponseText;

		internal WebResponse(bool success, string responseText)
		{
			Success = success;
			ResponseText = responseText;
		}
	}

	// One request as it goes over the wire: method, address, headers and body; then the status, headers and text of
	// its answer (no answer at all when off-line: StatusCode 0 and no "STATUS" header).
	public class VelrilixRequest
	{
		public readonly string Method;
		public readonly string Url;
		public readonly Dictionary<string, string> Headers;
		public readonly string Body;

		public int StatusCode { get; internal set; }
		public string ResponseText { get; internal set; }
		public readonly Dictionary<string, string> ResponseHeaders = new Dictionary<string, string>();

		internal VelrilixRequest(string method, string url, Dictionary<string, string> headers, string body)
		{
			Method = method;
			Url = url;
			Headers = headers;
			Body = body;
		}
	}
}
