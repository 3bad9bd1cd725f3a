/*
 * Maps rows of the player_offers model, with JSON field aliases, onto a PlayerData object. Offer
 * and OfferGroup are excluded from JSON and are looked up from their stores on every access.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
	[SQLiteModelName("player_offers")]
	public class DeprecatedPlayerOffer: PlayerData
	{
		DateTime expiresAt;

		public DeprecatedPlayerOffer()
		{
		}

		[JsonAlias("offer_reference")]
		public string OfferReference { get; private set; }

		[JsonAlias("expires_at")]
		public string ExpiresAtString { get; private set; }

		[JsonAlias("times_activated")]
		public int TimesActivated { get; private set; }

		[JsonAlias("trigger")]
		public string Trigger { get; private set; }

		[JsonIgnore]
		public Offer Offer { get { return OfferStore.Get(OfferReference); } }
		
		[JsonIgnore]
		public OfferGroup OfferGroup { get { return OfferGroupStore.Get(Reference); } }
	}
}
