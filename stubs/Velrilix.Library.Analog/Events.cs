// Stand-in for Velrilix.Library.Analog.Events (the maker's Analog analytics library, not available here): the
// analytics events the game logs, each a plain record of what it was made with.
using System;
using Velrilix.Library.Analog.Enums;
using Velrilix.Library.Analog.Events.Base;

namespace Velrilix.Library.Analog.Events
{
	public class GenericEvent : BaseEvent
	{
		public GenericEvent(string category, string name) : base(category, name) { }
	}

	public class ApplicationInstall : BaseEvent
	{
		public ApplicationInstall() : base("application", "install") { }
	}

	public class ApplicationOpen : BaseEvent
	{
		public ApplicationOpen() : base("application", "open") { }
	}

	public class ApplicationUpdateUserId : BaseEvent
	{
		public ApplicationUpdateUserId(bool newUser) : base("application", "update_user_id")
		{
			AddEventData("new_user", newUser);
		}
	}

	public class AppCrashSignal : BaseEvent
	{
		public AppCrashSignal(DateTime time, string stackTrace) : base("application", "crash")
		{
			AddEventData("crash_time", time.ToString("o"));
			AddEventData("stack_trace", stackTrace);
		}
	}

	public class EventLoadStart : BaseEvent
	{
		public EventLoadStart(string name) : base("load", "load_start")
		{
			AddEventData("load_name", name);
		}
	}

	public class EventLoadEnd : BaseEvent
	{
		public EventLoadEnd(string name) : base("load", "load_end")
		{
			AddEventData("load_name", name);
		}
	}

	public class ABJoin : BaseEvent
	{
		public ABJoin(string testName, string groupName) : base("application", "join_experiment")
		{
			AddEventData("experiment_name", testName);
			AddEventData("experiment_group", groupName);
		}
	}

	public class AdRequest : BaseEvent
	{
		public AdRequest(AdType type, string network, string advertisingId) : base("ad", "ad_request")
		{
			AddEventData("ad_type", type.ToString());
			AddEventData("network", network);
			AddEventData("advertising_id", advertisingId);
		}
	}

	public class AdResponse : BaseEvent
	{
		public AdResponse(AdType type, string network, AdStatus status, string advertisingId) : base("ad", "ad_response")
		{
			AddEventData("ad_type", type.ToString());
			AddEventData("network", network);
			AddEventData("status", status.ToString());
			AddEventData("advertising_id", advertisingId);
		}
	}

	public class MatchStart : BaseEvent
	{
		public MatchStart(Guid matchId) : base("match", "match_start")
		{
			AddEventData("match_id", matchId.ToString());
		}
	}

	public class MatchEnd : BaseEvent
	{
		public MatchEnd(Guid matchId) : base("match", "match_end")
		{
			AddEventData("match_id", matchId.ToString());
		}
	}

	public class MatchAction : BaseEvent
	{
		public MatchAction(Guid matchId, string action) : base("match", action)
		{
			AddEventData("match_id", matchId.ToString());
		}
	}

	public class IAPRequest : BaseEvent
	{
		public IAPRequest(string transactionId, string productName, string productId, double usdPrice) : base("iap", "iap_request")
		{
			AddEventData("velrilix_transaction_id", transactionId);
			AddEventData("product_name", productName);
			AddEventData("product_id", productId);
			AddEventData("usd_price", usdPrice);
		}
	}

	public class IAPResponse : BaseEvent
	{
		public enum Status
		{
			Success,
			Cancel,
			Invalid,
			Fail
		}

		public IAPResponse(string transactionId, string productName, string productId, double usdPrice, Status status) : base("iap", "iap_response")
		{
			AddEventData("velrilix_transaction_id", transactionId);
			AddEventData("product_name", productName);
			AddEventData("product_id", productId);
			AddEventData("usd_price", usdPrice);
			AddEventData("status", status.ToString());
		}

		public void SetLocalCurrency(string currency)
		{
			AddEventData("local_currency", currency);
		}

		public void SetLocalPrice(double price)
		{
			AddEventData("local_price", price);
		}

		public void SetTransactionId(string transactionId)
		{
			AddEventData("transaction_id", transactionId);
		}
	}

	public class ItemTransaction : BaseEvent
	{
		public ItemTransaction(string eventName, string itemReference, long delta, long originalQuantity) : base("transaction", eventName)
		{
			AddEventData("item", itemReference);
			AddEventData("delta", delta);
			AddEventData("original_quantity", originalQuantity);
		}
	}

	public class CurrencyTransaction : BaseEvent
	{
		public CurrencyTransaction(string eventName, long delta, Currency currency) : base("transaction", eventName)
		{
			AddEventData("currency", currency.ToString().ToLowerInvariant());
			AddEventData("delta", delta);
		}
	}
}
