// Stand-in for SwrveUnity's SwrveComponent, SwrveSDK, SwrveConfig and SwrveLog (Swrve's engagement SDK for Unity, not available here):
// nothing is sent anywhere and no campaign is ever shown; events, user updates and purchases are kept, in order, in SwrveSDK.Calls.
using System.Collections.Generic;
using System.Linq;
using SwrveUnity.Messaging;
using UnityEngine;

namespace SwrveUnity
{
	public class SwrveConfig
	{
		public string UserId;
		public bool PushNotificationEnabled;
	}

	public static class SwrveLog
	{
		public enum LogLevel
		{
			Verbose,
			Disabled
		}

		public static LogLevel Level = LogLevel.Verbose;
	}

	public class SwrveSDK
	{
		public static readonly List<string> Calls = new List<string>();

		public ISwrveCustomButtonListener GlobalCustomButtonListener;
		public ISwrveMessageListener GlobalMessageListener;

		public void NamedEvent(string name, Dictionary<string, string> payload = null)
		{
			Calls.Add("NamedEvent(" + name + Pairs(payload) + ")");
		}

		public void UserUpdate(Dictionary<string, string> attributes)
		{
			Calls.Add("UserUpdate(" + Pairs(attributes).TrimStart(',', ' ') + ")");
		}

		public void Iap(int quantity, string productId, double productPrice, string currency)
		{
			Calls.Add("Iap(" + quantity + ", " + productId + ", " + productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + currency + ")");
		}

		static string Pairs(Dictionary<string, string> pairs)
		{
			return pairs == null ? "" : string.Concat(pairs.Select(p => ", " + p.Key + "=" + p.Value));
		}
	}

	public class SwrveComponent : MonoBehaviour
	{
		public SwrveSDK SDK { get; private set; } = new SwrveSDK();

		public void Init(int appId, string apiKey, SwrveConfig config)
		{
			// No Swrve account is reached: the SDK only keeps what it is given.
		}
	}
}
