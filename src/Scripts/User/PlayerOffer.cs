/*
 * Holds one offer activation for the player: the offer reference, expiry, activation count and
 * trigger. It is serialized as JSON with one-letter keys and saved through PlayerOfferStore.
 * Timing state is derived by comparing the expiry with SystemTime.Now, while activation limits,
 * cool down and start time come from the offer's group.
 */
using System;

using UkenServices.LitJson;

namespace Model
{
    public class PlayerOffer
    {
        [JsonAlias("o", false)]
        public string OfferReference { get; private set; }
        [JsonAlias("e", false)]
        public string ExpiresAtString { get; private set; }
        [JsonAlias("a", false)]
        public int TimesActivated { get; private set; }
        [JsonAlias("t", false)]
        public string Trigger { get; private set; }

        [JsonIgnore]
        public TimeSpan TimeRemaining { get { return ExpiresAt < SystemTime.Now ? TimeSpan.Zero : ExpiresAt - SystemTime.Now; } }
        [JsonIgnore]
        public Offer Offer { get { return OfferStore.Get(OfferReference); } }
        [JsonIgnore]
        public bool Active { get { return ExpiresAt > SystemTime.Now; } }
        [JsonIgnore]
        public bool Expired { get { return !Active; } }
        [JsonIgnore]
        public OfferGroup OfferGroup {
            get {
                Offer o = Offer;
                return o == null ? null : OfferGroupStore.Get(o.GroupReference);
            }
        }
        [JsonIgnore]
        public DateTime StartsAt {
            // Example: an expiry of 12:00 with a 90-minute group duration gives 10:30; an unset
            // expiry gives default(DateTime).
            get { return ExpiresAt == default(DateTime) ? default(DateTime) : ExpiresAt - new TimeSpan(0, OfferGroup.DurationMinutes, 0); }
        }

        [JsonIgnore]
        public DateTime ExpiresAt {
            get {
                // Parses the stored string once and caches the result; the setter keeps the string
                // and the cache in step.
                if (expiresAt == default(DateTime) && !string.IsNullOrEmpty(ExpiresAtString)) {
                    expiresAt = Gilbert.UTCDateFromString(ExpiresAtString);
                }
                return expiresAt;
            }
            set {
                ExpiresAtString = Gilbert.StringFromDate(value);
                expiresAt = value;
            }
        }

        [JsonIgnore]
        public bool WithinActivationLimit {
            get {
                OfferGroup group = OfferGroup;
                if (group == null) { return false; }

                int maxActivations = group.MaxActivations;
                // With no group the result is false. Zero means unlimited; with a limit of 3, an
                // offer already activated 3 times is over the limit.
                return (maxActivations == 0 || TimesActivated < maxActivations);
            }
        }

        [JsonIgnore]
        public bool PastCoolDown { get { return OfferGroup != null && SystemTime.Now - ExpiresAt >= new TimeSpan(0, OfferGroup.CoolDownMinutes, 0); } }

        private DateTime expiresAt;

        public PlayerOffer() { }

        public PlayerOffer(string offerReference, OfferGroup.Trigger trigger, DateTime expiry)
        {
            ActivateForOffer(offerReference, trigger, expiry);
        }

        public PlayerOffer(DeprecatedPlayerOffer deprecatedOffer)
        {
            OfferReference = deprecatedOffer.OfferReference;
            // Only the string is copied; ExpiresAt parses it on first read.
            ExpiresAtString = deprecatedOffer.ExpiresAtString;
            TimesActivated = deprecatedOffer.TimesActivated;
            Trigger = deprecatedOffer.Trigger;
        }

        public static PlayerOffer DeserializedFrom(string json)
        {
            return JsonMapper.ToObject<PlayerOffer>(json);
        }

        public void Activate(string offerReference, OfferGroup.Trigger trigger, DateTime expiry)
        {
            ActivateForOffer(offerReference, trigger, expiry);
            Write();
        }

        public void End()
        {
            // Moving the expiry to now makes the offer inactive and starts its cool down.
            ExpiresAt = SystemTime.Now;
            Write();
        }

        public string Serialized()
        {
            return JsonMapper.ToJson(this);
        }

        private void Write()
        {
            PlayerOfferStore.Write(this);
        }

        private void ActivateForOffer(string offerReference, OfferGroup.Trigger trigger, DateTime expiry)
        {
            OfferReference = offerReference;
            // Every activation, including the one done in the constructor, adds one toward the
            // group's MaxActivations.
            ++TimesActivated;
            // Stored as the Underscore() form of the trigger's enum name.
            Trigger = trigger.ToString().Underscore();
            ExpiresAt = expiry;
        }
    }
}
