/*
 * Collects analytics fields for one event as key/value pairs and copies them onto a BaseEvent
 * through Populate. Callers chain the Set methods, each writing one fixed key and returning the
 * same instance, and setting a key again overwrites its earlier value. String setters pass values
 * through SanitizeStringParam first, so text that parses as a date/time or a boolean is stored
 * with a prefix, while numeric and bool setters store the boxed value unchanged. The copy
 * constructor and Clone give the copy its own dictionary.
 */
using System;
using System.Collections.Generic;
using Velrilix.Library.Analog.Events.Base;
using UnityEngine;

public class EventData : ICloneable {

    /// <summary>
    /// Values are boxed int, long, float, double or bool, or strings that may be null, and they are
    /// handed to AddEventData exactly as stored.
    /// </summary>
    private Dictionary<string, object> eventData = new Dictionary<string, object>();

    /// <summary>
    /// Building a new dictionary from the other instance's entries means later Set or Remove calls
    /// on either copy leave the other untouched; a null argument throws NullReferenceException.
    /// </summary>
    public EventData(EventData otherData) {
        eventData = new Dictionary<string, object>(otherData.eventData);
    }

    public EventData() {}

    /// <summary>
    /// Calls AddEventData once per stored pair, in Dictionary enumeration order rather than the
    /// order the setters ran; an empty instance adds nothing.
    /// </summary>
    public void Populate(BaseEvent analogEvent) {
        foreach (KeyValuePair<string, object> pair in eventData) {
            analogEvent.AddEventData(pair.Key, pair.Value);
        }
    }

    public bool Contains(string key) {
        return eventData.ContainsKey(key);
    }

    /// <summary>
    /// Indexing throws KeyNotFoundException when the key is absent, so check Contains first or use
    /// SafeGetString. A value from a numeric or bool setter, such as quantity, comes back as null
    /// from the as cast.
    /// </summary>
    public string GetString(string key) {
        return eventData[key] as string;
    }

    /// <summary>
    /// Returns null both for a missing key and for a key holding a null or non-string value, so the
    /// result cannot tell these cases apart.
    /// </summary>
    public string SafeGetString(string key) {
        if (!Contains(key)) {
            return null;
        }
        return GetString(key);
    }

    /// <summary>
    /// Removing a key that is not present does nothing, and returning the instance lets removal
    /// chain with the setters.
    /// </summary>
    public EventData Remove(string key) {
        eventData.Remove(key);

        return this;
    }

    /// <summary>
    /// Stores a real bool without sanitizing, unlike string setters such as SetNewUser, where a
    /// value parsing as a boolean becomes _True or _False.
    /// </summary>
    public EventData SetCorrect(bool val) {
        eventData["correct"] = val;

        return this;
    }

    public EventData SetPlayerAverageRtp(double val) {
        eventData["player_average_rtp"] = val;

        return this;
    }

    public EventData SetPlayerAverageScore(double val) {
        eventData["player_average_score"] = val;

        return this;
    }

    /// <summary>
    /// The question number is kept as a double, so a reader gets a boxed double rather than an int.
    /// </summary>
    public EventData SetQuestionNumber(double val) {
        eventData["question_number"] = val;

        return this;
    }

    public EventData SetQuestion(string val) {
        eventData["question"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetUsdPrice(double val) {
        eventData["usd_price"] = val;

        return this;
    }

    public EventData SetQuantity(int val) {
        eventData["quantity"] = val;

        return this;
    }

    public EventData SetRank(int val) {
        eventData["rank"] = val;

        return this;
    }

    public EventData SetExpertLevel(int val) {
        eventData["expert_level"] = val;

        return this;
    }

    public EventData SetExpertRarity(int val) {
        eventData["expert_rarity"] = val;

        return this;
    }

    public EventData SetTier(int val) {
        eventData["tier"] = val;

        return this;
    }

    public EventData SetStock(string val) {
        eventData["stock"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetBoxId(string val) {
        eventData["box_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetCurrency(string val) {
        eventData["currency"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetItem(string val) {
        eventData["item"] = SanitizeStringParam(val);

        return this;
    }

    /// <summary>
    /// This writes the giftbox key as a sanitized string, while SetGiftBoxVal writes a separate
    /// gift_box key holding an int, so both can be present.
    /// </summary>
    public EventData SetGiftbox(string val) {
        eventData["giftbox"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetLocation(string val) {
        eventData["location"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetSource(string val) {
        eventData["source"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetExpertName(string val) {
        eventData["expert_name"] = SanitizeStringParam(val);

        return this;
    }

    /// <summary>
    /// With no argument this stores null under match_id, because SanitizeStringParam passes null
    /// through; Contains then reports the key while GetString returns null.
    /// </summary>
    public EventData SetMatchId(string val = null) {
        eventData["match_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetTime(int val) {
        eventData["time"] = val;

        return this;
    }

    public EventData SetProductId(string val) {
        eventData["product_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetProductName(string val) {
        eventData["product_name"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetStatus(string val) {
        eventData["status"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetType(string val) {
        eventData["type"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetVelrilixTransactionId(string val) {
        eventData["velrilix_transaction_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetTransactionId(string val) {
        eventData["transaction_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetStage(string val) {
        eventData["stage"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetStageReference(string val) {
        eventData["stage_reference"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetEventRewardTier(string val) {
        eventData["event_reward_tier"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetPointsEarned(int val) {
        eventData["points_earned"] = val;

        return this;
    }

    public EventData SetEventClass(string val) {
        eventData["event_class"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetEventReference(string val) {
        eventData["event_reference"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetAmount(int val) {
        eventData["amount"] = val;

        return this;
    }

    public EventData SetAmountBeforeEvent(int val) {
        eventData["amount_before_event"] = val;

        return this;
    }

    public EventData SetExperimentName(string val) {
        eventData["experiment_name"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetExperimentGroup(string val) {
        eventData["experiment_group"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetLanguage(string val) {
        eventData["language"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetNewUser(string val) {
        eventData["new_user"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetPlacement(string val) {
        eventData["placement"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetProvider(string val) {
        eventData["provider"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetRewardQuantity(int val) {
        eventData["reward_quantity"] = val;

        return this;
    }

    public EventData SetVelrilixAdId(string val) {
        eventData["velrilix_ad_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetAuthType(string val) {
        eventData["auth_type"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetEnergy(int val) {
        eventData["energy"] = val;

        return this;
    }

    public EventData SetGiftBoxVal(int val) {
        eventData["gift_box"] = val;

        return this;
    }

    public EventData SetNewLevel(int val) {
        eventData["new_level"] = val;

        return this;
    }

    public EventData SetOldLevel(int val) {
        eventData["old_level"] = val;

        return this;
    }

    /// <summary>
    /// Win rate is boxed as a float while average RTP and score use double, so consumers must
    /// handle both types.
    /// </summary>
    public EventData SetPlayerWinRate(float val) {
        eventData["player_win_rate"] = val;

        return this;
    }

    public EventData SetPlayerWon(int val) {
        eventData["player_won"] = val;

        return this;
    }

    public EventData SetName(string val) {
        eventData["name"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetExpertAnswer(string val) {
        eventData["expert_answer"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetFacebookId(string val) {
        eventData["facebook_id"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetRoundReference(string val) {
        eventData["round_reference"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetLocalCurrency(string val) {
        eventData["local_currency"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetLocalPrice(double val) {
        eventData["local_price"] = val;

        return this;
    }

    public EventData SetExpertReference(string val) {
        eventData["expert_reference"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetOutputItem(string val) {
        eventData["output_item"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetMailType(string val) {
        eventData["mail_type"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetRewardTier(int val) {
        eventData["reward_tier"] = val;

        return this;
    }

    /// <summary>
    /// Scores are stored as long, unlike most counters here, which are int.
    /// </summary>
    public EventData SetScore(long val) {
        eventData["score"] = val;

        return this;
    }

    public EventData SetOpponentScore(long val) {
        eventData["opponent_score"] = val;

        return this;
    }

    public EventData SetInventoryToken(string val) {
        eventData["inventory_token"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetSubject(string val) {
        eventData["subject"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetAnswerText(string val) {
        eventData["answer_text"] = SanitizeStringParam(val);

        return this;
    }

    public EventData SetAnswerTextUI(string val) {
        eventData["answer_text_ui"] = SanitizeStringParam(val);

        return this;
    }

    /// <summary>
    /// Produces the same independent copy as the copy constructor, but typed as object, so callers
    /// cast it back to EventData.
    /// </summary>
    public object Clone() {
        return new EventData() { eventData = new Dictionary<string, object>(eventData) };
    }

    /// <summary>
    /// Checks run in order: anything DateTime.TryParse accepts under the current culture gets a
    /// time_ prefix, so 10:30 becomes time_10:30. Otherwise anything Boolean.TryParse accepts is
    /// rewritten from the parsed value, and everything else, null included, is returned unchanged.
    /// </summary>
    private string SanitizeStringParam(string str) {
        DateTime dt;
        if (DateTime.TryParse(str, out dt)) {
            return "time_" + str;
        }

        bool b;
        // Only the parsed value is kept, so TRUE is stored as _True and the original casing and
        // surrounding whitespace are lost.
        if (Boolean.TryParse(str, out b)) {
            return "_" + b.ToString();
        }

        return str;
    }
}
