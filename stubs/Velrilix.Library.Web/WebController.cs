// Stand-in for Velrilix.Library.Web.WebController (the maker's web library, not available here): sends each WebRequest
// to the game's server, here the in-process ServerStandIn (no address is ever contacted), and hands the answer to
// the request's callback on a later engine frame, as a network answer would come. The access token and user id that
// sign-in sets go with every request.
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;
using Velrilix.Core;

namespace Velrilix.Library.Web
{
	public static class WebController
	{
		private static string host = "http://localhost";

		public static string AccessToken { get; set; }
		public static string UserId { get; set; }

		// Set by the game for a server that demands a newer client or reports the account in use on another device;
		// the stand-in server asks neither, so they are kept but not called.
		public static Action OnForceUpdate;
		public static Action OnDeviceMutexViolation;

		public static void Initialize(string host)
		{
			if (!string.IsNullOrEmpty(host))
			{
				WebController.host = host.Contains("://") ? host : "http://" + host;
			}
		}

		public static void SendRequest(WebRequest request)
		{
			var wire = ToWire(request);
			LaterFrame.Run(() =>
			{
				ServerStandIn.Handle(wire);
				bool success = wire.StatusCode >= 200 && wire.StatusCode < 300;
				if (request.onComplete != null)
				{
					request.onComplete(new WebResponse(success, wire.ResponseText ?? string.Empty), request);
				}
			});
		}

		private static VelrilixRequest ToWire(WebRequest request)
		{
			bool read = request.sendType == VelrilixRequestType.GET || request.sendType == VelrilixRequestType.Manifest;
			string endpoint = request.endpointUrl ?? string.Empty;
			string url = endpoint.Contains("://") ? endpoint : host.TrimEnd('/') + "/" + endpoint.TrimStart('/');

			var headers = new Dictionary<string, string>();
			foreach (var header in request.m_headers)
			{
				headers[header.Key] = Convert.ToString(header.Value);
			}
			if (!string.IsNullOrEmpty(AccessToken))
			{
				headers["Authorization"] = "Bearer " + AccessToken;
			}
			if (!string.IsNullOrEmpty(UserId))
			{
				headers["X-User-Id"] = UserId;
			}

			return new VelrilixRequest(read ? "GET" : "POST", url, headers, JsonMapper.ToJson(request.m_parameters));
		}
	}
}
