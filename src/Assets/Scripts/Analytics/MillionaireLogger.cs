/*
 * Collects gameplay, ad, purchase, UI, goal, A/B test and client-metric events in one Unity
 * singleton and forwards them to the AnalogAnalytics pipeline, with a few also reported directly
 * to Firebase Analytics. Most public methods build an event object plus an optional EventData bag
 * of fields and hand both to the private Send, which refreshes a shared context snapshot of player
 * inventory and account state before dispatch. MatchStart creates the match GUID that later match
 * actions, interstitial ad events, stage-mastery events and goal progress reuse, so it has to run
 * before them for those events to carry the right match id. Start logs the app open, hooks crash
 * and authentication listeners and requests the advertising id. The nested GoalsLogger sends goal
 * events back through the singleton instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Velrilix.Library.Analog;
using Velrilix.Library.Analog.Enums;
using Velrilix.Library.Analog.Events;
using Velrilix.Library.Analog.Events.Base;
using Velrilix.Library.Web;
using Commands;
using Firebase.Analytics;
//using NativeSharingManager = Utilities.NativeSharingManager;

public class MillionaireLogger : VelrilixServices.SingletonMonoBehaviour<MillionaireLogger> {

	/// <summary>
	/// Advertising id filled asynchronously by SetupAdIds. Until the Adjust callback runs it stays
	/// null, and every ad request and response event passes that null to its constructor.
	/// </summary>
	private static string adid;

	/// <summary>
	/// Goal logging exposed only through the interface, so callers cannot reach the private
	/// implementation; it is readonly and assigned once in the constructor.
	/// </summary>
	public readonly IGoalsLogging Goals;

	/// <summary>
	/// Component that delivers authentication events to the handlers registered in Start; an
	/// existing one on the GameObject is reused rather than duplicated.
	/// </summary>
	private EventListeningBehaviour eventListener;

	/// <summary>
	/// Replaced by each MatchStart. Match actions, interstitial ad events, stage-mastery data, goal
	/// progress and Transaction's match_id fill-in all read it, so they stay tied to the most
	/// recent match until the next MatchStart.
	/// </summary>
	private Guid matchIdentifier;

	/// <summary>
	/// Formatted once in Start and then sent unchanged as load_timestamp in every context update,
	/// so all events of a session share one load time.
	/// </summary>
	private string loadTimeStamp;

	/// <summary>
	/// Only the goals logger is created here; all other setup happens in Start.
	/// </summary>
	public MillionaireLogger() {
		Goals = new GoalsLogger();
	}

	/// <summary>
	/// String form of the current match GUID, read by the goals logger and the FTUE free-continue
	/// event.
	/// </summary>
	public string MatchId {
		get {
			return matchIdentifier.ToString();
		}
	}

	/// <summary>
	/// When true, Send returns before doing anything, so no context update or dispatch happens.
	/// Firebase calls made directly by MatchEnd, LevelUp, OfferStarted, AbTestChanges,
	/// CurrencyTransaction and OnAuthSuccess bypass Send and are not affected.
	/// </summary>
	public bool UnitTestMode {
		get;
		set;
	}

	/// <summary>
	/// Asks the Adjust SDK for the advertising id. The result arrives later in the callback, which
	/// stores it in the static field read by all ad events. Start calls this once.
	/// </summary>
	public static void SetupAdIds () {
		com.adjust.sdk.Adjust.getGoogleAdId ((val) => {
			adid = val;
		});
	}

	/// <summary>
	/// Wraps one key/value pair in a new dictionary; with a single Add there is no duplicate-key
	/// case.
	/// </summary>
	public static Dictionary<string, object> Parameter(string key, object value) {
		Dictionary<string, object> dict = new Dictionary<string, object>();

		dict.Add(key, value);

		return dict;
	}

	public void ApplicationInstall () {
		// Sends the install event once per device. The PlayerPrefs flag is set before sending, so
		// later calls skip the event even if that first send did nothing, for example in unit-test
		// mode.
		if(!PlayerPrefs.HasKey("installed")) {
			PlayerPrefs.SetInt("installed", 1);
			Send(new Velrilix.Library.Analog.Events.ApplicationInstall(), null);
		}
	}

	public void UpdateUserId (bool newUser) {
		// newUser is passed straight into the update-user-id event; no EventData is attached.
		Send(new Velrilix.Library.Analog.Events.ApplicationUpdateUserId (newUser), null);
	}

	public void LoadStart(string name) {
		// LoadStart and LoadEnd send matching events keyed by the same name argument.
		Send(new Velrilix.Library.Analog.Events.EventLoadStart(name), null);
	}

	public void LoadEnd(string name) {
		Send(new Velrilix.Library.Analog.Events.EventLoadEnd(name), null);
	}

	//-----------------------------------------------------------------------
	//  Facebook
	//-----------------------------------------------------------------------

	public void FacebookFriendCount(int friendCount) {
		// The friend count travels as the amount field of a generic event.
		GenericEvent analyticsEvent = new GenericEvent("facebook_connect", "facebook_friends");
		EventData data = new EventData()
			.SetAmount(friendCount);
		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  Ads
	//-----------------------------------------------------------------------


	public void InterstitialAdRequest() {
		// Interstitials have no placement argument, so the current match id is sent as the
		// placement. InterstitialAdResponse does the same, so a request and its response in one
		// match carry the same value.
		Velrilix.Library.Analog.Events.AdRequest analyticsEvent = new Velrilix.Library.Analog.Events.AdRequest(AdType.Interstitial, "mopub", adid);
		Send(analyticsEvent, new EventData().SetPlacement(matchIdentifier.ToString()));
	}
	/// <summary>
	/// Gift box reference and box id are optional and are only set when non-null.
	/// RewardedAdResponse builds the same fields, so the request and response for one ad carry
	/// matching data.
	/// </summary>
	public void RewardedAdRequest(string placement, AdLoggingDetails details) {
		Velrilix.Library.Analog.Events.AdRequest analyticsEvent = new Velrilix.Library.Analog.Events.AdRequest(AdType.Rewarded, "mopub", adid);
		var data = new EventData()
			.SetPlacement(placement)
			.SetLocation(details.Location);

		if (details.BoxReference != null) {
			data.SetGiftbox(details.BoxReference);
		}

		if (details.BoxId != null) {
			data.SetBoxId(details.BoxId);
		}

		Send(analyticsEvent, data);
	}
	
	public void InterstitialAdResponse(AdStatus status) {
		// Status comes from the caller; the advertising id is whatever SetupAdIds has stored so
		// far.
		Velrilix.Library.Analog.Events.AdResponse analyticsEvent = new Velrilix.Library.Analog.Events.AdResponse(AdType.Interstitial, "mopub", status, adid);
		Send(analyticsEvent, new EventData().SetPlacement(matchIdentifier.ToString()));
	}
	
	public void RewardedAdResponse(AdStatus status, string placement, AdLoggingDetails details) {
		Velrilix.Library.Analog.Events.AdResponse analyticsEvent = new Velrilix.Library.Analog.Events.AdResponse(AdType.Rewarded, "mopub", status, adid);
		var data = new EventData()
			.SetPlacement(placement)
			.SetLocation(details.Location);

		if (details.BoxReference != null) {
			data.SetGiftbox(details.BoxReference);
		}

		if (details.BoxId != null) {
			data.SetBoxId(details.BoxId);
		}

		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  League
	//-----------------------------------------------------------------------

	public void TeamPlacement(int teamIndex, IEvent evnt) {
		// Team index goes in the placement field as a string. evnt is dereferenced without a check
		// here, so callers must pass a non-null event.
		GenericEvent analyticsEvent = new GenericEvent("application", "team_placement");
		EventData data = new EventData()
			.SetPlacement(teamIndex.ToString())
			.SetSource(evnt.GetLoggingReference())
			.SetEventClass(evnt.GetLoggingClass());
		Send(analyticsEvent, data);
	}
	
	//-----------------------------------------------------------------------
	//  Match
	//-----------------------------------------------------------------------
	
	public void MatchStart(Model.Stage stage, string location, IEvent evnt, float averageScore, float rtp,
		int totalQuestions, Game.ThemedStageBet bet, float winRate = -1) {

		// A new GUID per match. MatchEnd and all MatchAction events that follow reuse it until the
		// next MatchStart, so MatchStart must be called first for them to be grouped correctly.
		matchIdentifier = Guid.NewGuid();

		Velrilix.Library.Analog.Events.MatchStart analyticsEvent = new Velrilix.Library.Analog.Events.MatchStart(matchIdentifier);
		EventData data = new EventData()
			.SetStage (stage.Reference)
			.SetLocation (location) 
			.SetPlayerAverageScore(averageScore)
			.SetPlayerAverageRtp (rtp)
			.SetQuantity (totalQuestions);
		// Event fields are optional; a null evnt simply leaves them out.
		if (evnt != null) {
			data.SetEventReference(evnt.GetLoggingReference())
				.SetEventClass(evnt.GetLoggingClass());
		}
		// The bet index is zero-based and logged one-based as rank, and the multiplier is cast to
		// int for tier. For example Index 2 with Multiplier 2.5 gives rank 3 and tier 2.
		if (bet != null) {
			data.SetRank(bet.Index + 1)
				.SetTier((int)bet.Multiplier);
		}
		// winRate defaults to -1 as a not-supplied marker; any negative value leaves the field
		// out.
		if (winRate >= 0) {
			data.SetPlayerWinRate(winRate);
		}
		Send(analyticsEvent, data);

	}

	public void MatchEnd(Model.Stage stage, int questionNumber, int tier, IEvent evnt, float averageScore, float rtp, int totalQuestions,
		string round, int won = -1, int rank = -1, float winRate = -1) {

		// Reuses the match id from the last MatchStart instead of creating one.
		Velrilix.Library.Analog.Events.MatchEnd analyticsEvent = new Velrilix.Library.Analog.Events.MatchEnd(matchIdentifier);
		EventData data = new EventData()
			.SetStage (stage.Reference)
			.SetQuestionNumber(questionNumber)
			.SetTier (tier)
			.SetPlayerAverageScore(averageScore)
			.SetPlayerAverageRtp(rtp)
			.SetQuantity (totalQuestions)
			.SetRoundReference (round);
		if (evnt != null) {
			data.SetEventReference(evnt.GetLoggingReference())
				.SetEventClass(evnt.GetLoggingClass());
		}
		// won, winRate and rank all default to -1 meaning not supplied; only values of zero or
		// more are written.
		if (won >= 0) {
			data.SetPlayerWon(won);
		}
		if (winRate >= 0) {
			data.SetPlayerWinRate(winRate);
		}
		if (rank >= 0) {
			data.SetRank(rank);
		}
		Send(analyticsEvent, data);

		// Also reported to Firebase as a post-score event, with the stage reference as level and
		// the reached tier cast to long as score.
		FirebaseAnalytics.LogEvent (
			FirebaseAnalytics.EventPostScore, 
			new Parameter (FirebaseAnalytics.ParameterLevel, stage.Reference), 
			new Parameter (FirebaseAnalytics.ParameterScore, (long)tier));

	}

	public void MatchPowerUpUsed(int index, Model.Question question, Model.PowerUp powerUp, bool stock, bool free, int totalQuestions, string round) {
		// Stock becomes a three-way string: FREE when the power-up was free, whatever stock says;
		// otherwise TRUE or FALSE from stock. For example free=false with stock=true gives TRUE.
		string stockString = "FREE";
		if (!free) {
			stockString = stock ? "TRUE" : "FALSE";
		}
		// Every MatchAction carries the current match id plus an action name. Question index goes
		// in tier, and themed questions are marked t, all others f.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "use_powerup");
		EventData data = new EventData()
			.SetQuestion (question.Reference)
			.SetSubject(question.SubjectString)
			.SetName (powerUp.Reference)
			.SetStock (stockString)
			.SetTier (index)
			.SetType (question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions)
			.SetRoundReference (round);
		Send(analyticsEvent, data);
	}

	public void MatchUseExpert(int index, Model.Question question, Model.PlayerExpert expert, string responseType, string emotion, int totalQuestions, string round) {
		// Expert level is the total star count for the expert's current level. Rarity is read from
		// the ItemStore entry without a null check, so the expert reference must be a known item.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "use_expert");
		EventData data = new EventData()
			.SetQuestion (question.Reference)
			.SetSubject(question.SubjectString)
			.SetName (expert.Reference)
			.SetExpertLevel (expert.GetTotalStars(expert.Level))
			.SetExpertRarity ((int)ItemStore.Get(expert.Reference).Rarity)
			.SetTier (index)
			.SetStatus (emotion)
			.SetExpertAnswer (responseType)
			.SetType (question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions)
			.SetRoundReference (round);
		Send(analyticsEvent, data);
	}

	public void MatchUseFriendExpert(int questionIndex, Model.Question question, string loggingRoundReference, string fbId, int starLevel, string responseType, string emotion, int totalQuestions) {
		// A friend's expert has no PlayerExpert, so it is identified by the friend's Facebook id
		// and a star level passed in by the caller.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "use_friend_expert");
		EventData data = new EventData()
			.SetQuestion (question.Reference)
			.SetSubject(question.SubjectString)
			.SetFacebookId (fbId)
			.SetExpertLevel(starLevel)
			.SetRoundReference (loggingRoundReference)
			.SetTier (questionIndex)
			.SetStatus (emotion)
			.SetExpertAnswer (responseType)
			.SetType (question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions);
		Send (analyticsEvent, data);
	}

	public void MatchAnswerQuestion(int index, Model.Question question, Model.Answer answer, int totalQuestions, string round, string uiAnswerText) {
		// Both the stored answer text and the text shown in the UI are logged, along with
		// correctness; question difficulty goes in rank.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "answer_question");
		EventData data = new EventData()
			.SetQuestion(question.Reference)
			.SetSubject(question.SubjectString)
			.SetCorrect(answer.Correct)
			.SetAnswerText(answer.Text)
			.SetAnswerTextUI(uiAnswerText)
			.SetTier(index)
			.SetRank(question.Difficulty)
			.SetType(question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions)
			.SetRoundReference (round);
		Send(analyticsEvent, data);
	}

	public void MatchAskFriends(int index, Model.Question question, NativeSharingManager.Result result, int totalQuestions) {
		// The share result supplies status, platform as source and location.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "use_ask_friend");
		EventData data = new EventData()
			.SetQuestion(question.Reference)
			.SetSubject(question.SubjectString)
			.SetStatus(result.Message)
			.SetSource(result.Platform)
			.SetLocation(result.Location)
			.SetTier(index)
			.SetType(question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions);
		Send(analyticsEvent, data);
	}
	
	public void MatchTimeout(int index, Model.Question question, int totalQuestions, string round) {
		// Same fields as MatchWalk except for the action name; question difficulty goes in rank.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "timeout");
		EventData data = new EventData()
			.SetQuestion(question.Reference)
			.SetSubject(question.SubjectString)
			.SetTier(index)
			.SetRank(question.Difficulty)
			.SetType(question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions)
			.SetRoundReference (round);
		Send(analyticsEvent, data);
	}

	public void MatchWalk(int index, Model.Question question, int totalQuestions, string round) {
		// Logs the player walking away at the given question index.
		Velrilix.Library.Analog.Events.MatchAction analyticsEvent = new Velrilix.Library.Analog.Events.MatchAction(matchIdentifier, "walk");
		EventData data = new EventData()
			.SetQuestion(question.Reference)
			.SetSubject(question.SubjectString)
			.SetTier(index)
			.SetRank(question.Difficulty)
			.SetType(question.IsThemed ? "t" : "f")
			.SetQuantity(totalQuestions)
			.SetRoundReference (round);
		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  Inventory
	//-----------------------------------------------------------------------
	
	public void Transaction (string itemReference, long delta, long originalQuantity, TransactionData data) {

		// When the caller put a match_id key in the data but left it null, it is filled with the
		// current match id; an existing non-null value is kept.
		if(data.Data.Contains("match_id") && data.Data.GetString("match_id") == null) {
			data.Data.SetMatchId(matchIdentifier.ToString());
		}

		string eventName = data.EventName;
		// A negative delta on a bare convert_to_ event that has an output_item gets that output
		// appended to its name, and the field is removed from the data. For example convert_to_
		// with output_item soft_currency becomes convert_to_soft_currency.
		if (delta < 0 && eventName == "convert_to_" && data.Data.Contains("output_item")) {
			eventName += data.Data.GetString("output_item");
			data.Data.Remove("output_item");
		} else if (eventName == "convert_to_") {
			Model.Item item = ItemStore.Get(itemReference);
			switch (item == null ? Model.Item.Types.Currency : item.Type) {
				case Model.Item.Types.GiftBox:
					eventName += "giftbox";
					break;
				case Model.Item.Types.Expert:
					eventName += "expert";
					break;
				case Model.Item.Types.PowerUp:
					eventName += "lifeline";
					break;
				case Model.Item.Types.Cosmetic:
					eventName += "customization";
					break;
				default:
					eventName += itemReference;
					break;
			}
		}

		// The two currencies go to CurrencyTransaction, which parses the reference into the
		// currency enum; every other reference goes through ItemTransaction.
		if(itemReference == "hard_currency" || itemReference == "soft_currency") {
			CurrencyTransaction(eventName, itemReference, delta, data.Source, data.Data);
		} else {
			ItemTransaction(eventName, itemReference, delta, originalQuantity, data.Source, data.Data);
		}
	}

	//-----------------------------------------------------------------------
	//  FTUE
	//-----------------------------------------------------------------------

	private int ftueUseExpertCount = 0;
	/// <summary>
	/// Counts of how often the lifeline and expert FTUE prompts appeared, together with the counter
	/// above. They exist only in memory, so they restart at zero on each launch.
	/// </summary>
	private int ftueUseLifelineCount = 0;
	public void LevelUp(int newLevel) {
		// The DataCollection tracker receives newLevel - 1 as FTUE progress, so reaching level 3
		// reports 2, while Firebase gets the new level unchanged.
		Sony.DataCollection.TrackFtueProgress(newLevel - 1);
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp, FirebaseAnalytics.ParameterLevel, newLevel);
	}

	public void FTUEModalAppear(string reference, int parameter) {
		// A _v2 suffix is stripped before building the event name and matching the cases below.
		// For example ftue_question_lifelines_v2 becomes ftue_question_lifelines and increments
		// the lifeline counter.
		if (reference.EndsWith("_v2")) {
			reference = reference.Remove(reference.Length - 3);
		}

		GenericEvent analyticsEvent = new GenericEvent("ftue", reference + "_modal_appear");
		EventData data = new EventData();

		// Only the lifeline and expert prompts attach a running count and the question number;
		// every other prompt sends an empty EventData.
		switch(reference) {
			case "ftue_question_lifelines":
				ftueUseLifelineCount++;
				data.SetQuantity(ftueUseLifelineCount)
					.SetQuestionNumber(parameter);
				break;
			case "ftue_question_use_expert":
				ftueUseExpertCount++;
				data.SetQuantity(ftueUseExpertCount)
					.SetQuestionNumber(parameter);
				break;
		}
		Send(analyticsEvent, data);
	}

	public void FTUEButtonClick(string reference) {
		GenericEvent analyticsEvent = new GenericEvent("ftue", reference + "_button_pressed");
		Send(analyticsEvent, null);
	}

	public void FTUEIncorrectFreeContinue(int timesUsedThisQuestion, int timesUsedThisGame) {
		GenericEvent analyticsEvent = new GenericEvent("ftue", "ftue_question_incorrect_free_continue");
		// The count for this question is sent as a string in stock and the count for the whole
		// game as quantity, together with the current match id.
		EventData data = new EventData()
			.SetMatchId(MatchId)
			.SetStock(timesUsedThisQuestion.ToString())
			.SetQuantity(timesUsedThisGame);
		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  Purchase
	//-----------------------------------------------------------------------

	public void BeginPurchase(PurchaseDetails details) {

		// Product identity and USD price go into the request event, and local price, provider
		// transaction id, logging name, segment and location travel in EventData. PurchaseResponse
		// instead sets the local price fields on the event itself.
		var analyticsEvent = new Velrilix.Library.Analog.Events.IAPRequest(
			details.VelrilixTransactionId,
			details.ProductName,
			details.ProductId,
			details.USAPrice);

		EventData data = new EventData()
			.SetLocalCurrency(details.LocalCurrency)
			.SetLocalPrice(details.LocalPrice)
			.SetTransactionId(details.ProviderTransactionId)
			.SetName(details.LoggingName)
			.SetTier(details.SegmentId)
			.SetLocation(details.LoggingLocation);
		Send(analyticsEvent, data);
	}

	public void CancelPurchase(PurchaseDetails details) {
		// Cancel, success and invalid all funnel through PurchaseResponse with a different status.
		PurchaseResponse(details, Velrilix.Library.Analog.Events.IAPResponse.Status.Cancel);
	}

	public void PurchaseSuccess(PurchaseDetails details) {
		PurchaseResponse(details, Velrilix.Library.Analog.Events.IAPResponse.Status.Success);
		// After the response event, the purchase is also sent to the DataCollection tracker with
		// the local price cast to float.
		Sony.DataCollection.TrackInAppPurchase(details.ProductId, (float)details.LocalPrice, details.LocalCurrency);
	}

	public void InvalidPurchase(PurchaseDetails details) {
		// The status is Invalid when the receipt passed the client-side check and Fail when it did
		// not.
		IAPResponse.Status status = details.ValidOnClient ?
			Velrilix.Library.Analog.Events.IAPResponse.Status.Invalid :
			Velrilix.Library.Analog.Events.IAPResponse.Status.Fail;
		PurchaseResponse(details, status);
	}

	public void LogIapLifeCycle(string transactionId, string eventName, string extraData)
	{
		// The caller chooses the event name; extraData is logged in the status field next to the
		// transaction id.
		GenericEvent analyticsEvent = new GenericEvent("iap_lifecycle", eventName);
		EventData data = new EventData()
			.SetTransactionId(transactionId)
			.SetStatus(extraData);
		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  Acheivement
	//-----------------------------------------------------------------------

	public void AchievementComplete(string reference, int completedTierIndex) {
		GenericEvent analyticsEvent = new GenericEvent("achievement", "achievement_complete");
		// Achievement tiers are zero-based; AchievementEvent logs them one-based as rank.
		EventData data = AchievementEvent(reference, completedTierIndex);
		Send(analyticsEvent, data);
	}

	public void AchievementProgress(string reference, int curTierIndex, int amountProgressed, int initialProgress) {
		GenericEvent analyticsEvent = new GenericEvent("achievement", "achievement_progress");
		// Quantity is the amount gained in this step, and the amount before the event is the
		// progress held before it.
		EventData data = AchievementEvent(reference, curTierIndex).SetQuantity(amountProgressed).SetAmountBeforeEvent(initialProgress);
		Send(analyticsEvent, data);
	}

	public void AchievementReceive(string reference, int newTierIndex) {
		GenericEvent analyticsEvent = new GenericEvent("achievement", "achievement_receive");
		// Status carries the current time formatted as a date string.
		EventData data = AchievementEvent(reference, newTierIndex).SetStatus(Gilbert.StringFromDate(SystemTime.Now, true));
		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  UI
	//-----------------------------------------------------------------------

	public void OfferStarted(Model.PlayerOffer offer) {
		// One lto_receive event per offer choice, each naming its purchase reference, then one
		// Firebase present-offer event for the whole offer. An offer with no choices sends only
		// the Firebase event.
		foreach(Model.OfferChoice choice in offer.Offer.Choices) {
			GenericEvent analyticsEvent = new GenericEvent("lto", "lto_receive");
			EventData data = new EventData()
				.SetProductName(choice.PurchaseReference)
				.SetName(offer.Offer.GetLoggingReference(choice.PurchaseReference));
			Send(analyticsEvent, data);
		}

		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventPresentOffer, FirebaseAnalytics.ParameterItemId, offer.OfferReference);
	}

	public void LTOModalAppear(Model.PlayerOffer offer, string source, string location) {
		foreach(Model.OfferChoice choice in offer.Offer.Choices) {
			GenericEvent analyticsEvent = new GenericEvent("ui", "lto_modal_appear");
			EventData data = new EventData()
				.SetProductName(choice.PurchaseReference)
				.SetName(offer.Offer.GetLoggingReference(choice.PurchaseReference))
				.SetSource(source);
			// Location is optional; null or empty leaves the field unset.
			if (!string.IsNullOrEmpty(location)) {
				data.SetLocation(location);
			}
			Send(analyticsEvent, data);
		}
	}

	public void LTOModalClick(string offerReference, string purchaseReference, string source, string location) {
		GenericEvent analyticsEvent = new GenericEvent("lto", "lto_modal_click");
		EventData data = new EventData()
			.SetProductName(purchaseReference)
			.SetName(OfferStore.Get(offerReference).GetLoggingReference(purchaseReference))
			.SetSource(source);
		if (!string.IsNullOrEmpty(location)) {
			data.SetLocation(location);
		}
		Send(analyticsEvent, data);
	}

	public void UIEvent(string buttonName, EventData eventData = null) {
		// Generic UI hook; eventData may be null, which Send accepts.
		GenericEvent analyticsEvent = new GenericEvent("ui", buttonName);
		Send(analyticsEvent, eventData);
	}

	public void EventUIEvent(string eventName, IEvent evnt) {
		GenericEvent analyticsEvent = new GenericEvent("ui", eventName);
		// Event reference and class come from the event's logging accessors, so evnt must be
		// non-null.
		EventData data = new EventData()
			.SetEventReference(evnt.GetLoggingReference())
			.SetEventClass(evnt.GetLoggingClass());
		Send(analyticsEvent, data);
	}

	public void CosmeticItemReceivedModalDismiss(string item, string slot, string userAction) {
		GenericEvent analyticsEvent = new GenericEvent("ui", "item_acquired_modal_dismiss");
		// Item name, slot and the user's dismiss action go in name, item and status.
		EventData data = new EventData().SetName(item).SetItem(slot).SetStatus(userAction);
		Send(analyticsEvent, data);
	}

	public void CosmeticItemReceivedModalAppear(string item, string slot) {
		GenericEvent analyticsEvent = new GenericEvent("ui", "item_acquired_modal_appear");
		EventData data = new EventData()
			.SetName(item)
			.SetItem(slot);
		Send(analyticsEvent, data);
	}

	/// <summary>
	/// Location saved by CustomizeMenuAppear and reused by CustomizeMenuDismiss. Appear must run
	/// first, otherwise dismiss logs a null or stale location.
	/// </summary>
	private string customizationViewAppearLocation;
	public void CustomizeMenuDismiss(int changes) {
		GenericEvent analyticsEvent = new GenericEvent("ui", "customize_menu_dismiss");

		EventData data = new EventData()
			.SetLocation(customizationViewAppearLocation)
			.SetQuantity(changes);
		Send(analyticsEvent, data);
	}

	public void CustomizeMenuAppear(string location) {
		// Stored before sending so the matching dismiss event reports the same location.
		customizationViewAppearLocation = location;

		GenericEvent analyticsEvent = new GenericEvent("ui", "customize_menu_appear");

		EventData data = new EventData()
			.SetLocation(location);

		Send(analyticsEvent, data);
	}

	public void MailboxButton(int unseenCount) {
		// Unseen mail count is sent as quantity.
		GenericEvent analyticsEvent = new GenericEvent("button_click", "mail");
		EventData data = new EventData()
			.SetQuantity(unseenCount);
		Send(analyticsEvent, data);
	}

	public void DailyCalendarAppear(string triggerType, int dayNo, string source, string status)
	{
		GenericEvent analyticsEvent = new GenericEvent("ui", "calendar_modal_appear");
		// Trigger type, day number as tier, source and status are all passed straight from the
		// caller.
		var data = new EventData()
			.SetType(triggerType)
			.SetTier(dayNo)
			.SetSource(source)
			.SetStatus(status);
		Send(analyticsEvent, data);
	}

	public void OutOfCurrencyStoreButton(string currency, string context, string contextReference, string boxId) {
		// The event name embeds the currency, for example soft_currency gives
		// not_enough_soft_currency_store_button_click.
		var name = string.Join("_", new [] {"not_enough", currency, "store_button_click"});
		var analyticsEvent = new GenericEvent("ui", name);
		var data = new EventData();

		string location;
		// Each context maps to a fixed location and decides which field holds contextReference.
		// The expert_upgrade case and any unrecognised context share the default branch, so an
		// unknown context is logged as expert_info with an expert reference.
		switch (context) {
		case "not_enough_currency.stage":
		{
			location = "carousel";
			data.SetStageReference(contextReference);
			break;
		}
		case "not_enough_currency.currency_purchase":
		{
			location = "shop";
			data.SetItem(contextReference);
			break;
		}
		case "not_enough_currency.giftbox_quick_complete":
		{
			location = "giftbox_info";
			data.SetGiftbox(contextReference);
			break;
		}
		case "not_enough_currency.giftbox_purchase":
		{
			location = "gacha_shop";
			data.SetGiftbox(contextReference);
			// Only the gift box purchase case sends boxId; all other cases ignore it.
			data.SetBoxId(boxId);
			break;
		}
		case "not_enough_currency.expert_upgrade":
		default:
		{
			location = "expert_info";
			data.SetExpertReference(contextReference);
			break;
		}
		}

		data.SetLocation(location);
		Send(analyticsEvent, data);
	}

	public void OutOfCurrencyAdButton(string stageReference) {
		// Fixed name and location for the ad button shown when energy runs out on the stage
		// carousel.
		string name = "not_enough_energy_ad_button_click";
		var analyticsEvent = new GenericEvent("ui", name);
		var data = new EventData()
			.SetStageReference(stageReference)
			.SetLocation("carousel");
		Send(analyticsEvent, data);
	}

	public void BankRewardedAdButton(int viewNumber)
	{
		var name = "bank_rewarded_button_click";
		var analyticsEvent = new GenericEvent("ui", name);
		// The view number goes in quantity.
		var data = new EventData().SetQuantity(viewNumber);
		Send(analyticsEvent, data);
	}

	public void LogNativeShareResult(NativeSharingManager.Result result) {
		var analyticsEvent = new GenericEvent("ui", "invite_sent");
		// Platform is logged as type here, whereas MatchAskFriends logs it as source.
		var data = new EventData().SetType(result.Platform).SetStatus(result.Message).SetLocation(result.Location);
		Send(analyticsEvent, data);		
	}

	public void ExtraLifeButtonClick(int index, string status, string type) {
		var analyticsEvent = new GenericEvent("ui", "extra_life_button_click");
		// Question index as tier, with caller-supplied status and type.
		var data = new EventData().SetTier(index).SetStatus(status).SetType(type);
		Send(analyticsEvent, data);
	}

	public void ExtraLifeModalAppear(int index) {
		var analyticsEvent = new GenericEvent("ui", "extra_life_modal_appear");
		var data = new EventData().SetTier(index);
		Send(analyticsEvent, data);
	}

	public void ImpulseShopAppear(MiniStoreData miniStoreData) {
		var analyticsEvent = new GenericEvent("ui", "impulse_shop_appear");
		var data = new EventData();

		// Trigger, shown location and currency come from the mini-store data.
		data.SetSource(miniStoreData.LoggingTrigger);
		data.SetLocation(miniStoreData.LoggingLocationShown);
		data.SetType(miniStoreData.Currency);
		
		Send(analyticsEvent, data);
	}

	public void EventEndingModalAppear(IEvent evnt) {
		var analyticsEvent = new GenericEvent("ui", "event_ending_modal_appear");
		var data = new EventData().SetEventReference(evnt.Reference).SetEventClass(evnt.GetLoggingClass());
		Send(analyticsEvent, data);
	}

	public void InactiveEventModalAppear(IEvent evnt, string modalType) {
		var analyticsEvent = new GenericEvent("ui", "inactive_event_modal_appear");
		// The modal type goes in status.
		var data = new EventData().SetEventReference(evnt.Reference).SetEventClass(evnt.GetLoggingClass()).SetStatus(modalType);
		Send(analyticsEvent, data);
	}

	public void ExpertHelp(string source) {
		var analyticsEvent = new GenericEvent("ui", "expert_help");
		// Only the source is logged.
		var data = new EventData().SetSource(source);
		Send(analyticsEvent, data);
	}

	public void LeagueSeasonRollover(string seasonReference, LeaguesHelper.LeagueSeasonRolloverData data) {
		// The sign of the tier delta picks the status: positive is promoted, negative demoted,
		// zero no_change. For example a delta of -1 gives demoted.
		var tierDeltaDescription = data.TierIndexDelta > 0 ? "promoted" :
			data.TierIndexDelta < 0 ? "demoted" : "no_change";

		var analyticsEvent = new GenericEvent("ui", "league_postseason_modal_appear");

		// The previous tier index is logged one-based; ending rank and score are cast to int.
		var eventData = new EventData()
			.SetType(seasonReference)
			.SetTier(data.PrevTier.Index + 1)
			.SetRank((int)data.PrevEndingRank)
			.SetQuantity((int)data.PrevEndingScore)
			.SetStatus(tierDeltaDescription);

		Send(analyticsEvent, eventData);
	}

	public void LeagueTierPlacement(string seasonReference, int tierNumber) {
		var analyticsEvent = new GenericEvent("application", "league_placement");

		var eventData = new EventData()
			.SetType(seasonReference)
			.SetTier(tierNumber);

		Send(analyticsEvent, eventData);
	}

	public void PlayerProfileAppear(string source, string location) {
		var analyticsEvent = new GenericEvent("ui", "profile");

		var eventData = new EventData()
			.SetSource(source)
			.SetLocation(location);

		Send(analyticsEvent, eventData);
	}

	//-----------------------------------------------------------------------
	// Stage Mastery
	//-----------------------------------------------------------------------

	public void StageMasteryProgress(string stage, int tier, int stock, int quantity) {
		var analyticsEvent = new GenericEvent("stage_mastery", "stage_mastery_progress");
		// Stock is sent as a string on top of the shared stage-mastery fields.
		var eventData = StageMasteryData(stage, tier, quantity).SetStock(stock.ToString());
		Send(analyticsEvent, eventData);
	}

	public void StageMasteryComplete(string stage, int tier, int quantity) {
		var analyticsEvent = new GenericEvent("stage_mastery", "stage_mastery_complete");
		// Same fields as progress, without stock.
		var eventData = StageMasteryData(stage, tier, quantity);
		Send(analyticsEvent, eventData);
	}

	public void RateUsPromptAppear(Utilities.RatingPrompt.RatingPromptTrigger trigger) {
		var analyticsEvent = new GenericEvent("ui", "review_modal_appear");

		// Source joins a fixed prefix with the current appearance count, so a count of 2 gives
		// review_popup_2. RatingPromptTriggerToLoggingDescription throws for an unknown trigger
		// type, so no event is sent in that case.
		var eventData = new EventData()
			.SetType(RatingPromptTriggerToLoggingDescription(trigger))
			.SetSource("review_popup_" + RatingPromptTracker.RatingPromptAppearanceCount);

		Send(analyticsEvent, eventData);
	}

	public void RateUsPromptButtonClick(Utilities.RatingPrompt.RatingPromptTrigger trigger, RatingPromptModal.ButtonAction buttonAction) {
		var analyticsEvent = new GenericEvent("ui", "review_modal_button_click");
		
		// Adds the button action as status; an unknown action throws before anything is sent.
		var eventData = new EventData()
			.SetType(RatingPromptTriggerToLoggingDescription(trigger))
			.SetSource("review_popup_" + RatingPromptTracker.RatingPromptAppearanceCount)
			.SetStatus(RatingPromptModalButtonActionToLoggingDescription(buttonAction));
		
		Send(analyticsEvent, eventData);
	}

	public void ReviewScreeningPromptAppear(Utilities.RatingPrompt.RatingPromptTrigger trigger) {
		var analyticsEvent = new GenericEvent("ui", "review_screening_modal_appear");

		// Same type and source scheme as the review prompt, under the screening event name.
		var eventData = new EventData()
			.SetType(RatingPromptTriggerToLoggingDescription(trigger))
			.SetSource("review_popup_" + RatingPromptTracker.RatingPromptAppearanceCount);

		Send(analyticsEvent, eventData);
	}

	public void ReviewScreeningPromptButtonClick(Utilities.RatingPrompt.RatingPromptTrigger trigger, RatingPromptModal.ButtonAction buttonAction) {
		var analyticsEvent = new GenericEvent("ui", "review_screening_modal_button_click");
		
		// Button action mapping is shared with the review prompt.
		var eventData = new EventData()
			.SetType(RatingPromptTriggerToLoggingDescription(trigger))
			.SetSource("review_popup_" + RatingPromptTracker.RatingPromptAppearanceCount)
			.SetStatus(RatingPromptModalButtonActionToLoggingDescription(buttonAction));
		
		Send(analyticsEvent, eventData);
	}

	public void ReviewFeedbackPromptAppear(Utilities.RatingPrompt.RatingPromptTrigger trigger) {
		var analyticsEvent = new GenericEvent("ui", "review_feedback_modal_appear");

		// Same type and source scheme, under the feedback event name.
		var eventData = new EventData()
			.SetType(RatingPromptTriggerToLoggingDescription(trigger))
			.SetSource("review_popup_" + RatingPromptTracker.RatingPromptAppearanceCount);

		Send(analyticsEvent, eventData);
	}

	public void ReviewFeedbackPromptButtonClick(Utilities.RatingPrompt.RatingPromptTrigger trigger, RatingPromptModal.ButtonAction buttonAction) {
		var analyticsEvent = new GenericEvent("ui", "review_feedback_modal_button_click");
		
		// Button action mapping is shared with the other prompt handlers.
		var eventData = new EventData()
			.SetType(RatingPromptTriggerToLoggingDescription(trigger))
			.SetSource("review_popup_" + RatingPromptTracker.RatingPromptAppearanceCount)
			.SetStatus(RatingPromptModalButtonActionToLoggingDescription(buttonAction));
		
		Send(analyticsEvent, eventData);
	}


	public void EventRewardsModal(int teamIndex, int userRank, Model.CollectionEvent evnt) {
		var analyticsEvent = new GenericEvent("ui", "all_rewards_modal_appear");
		// Team index as placement string, user rank and the event's logging class.
		var eventData = new EventData().SetPlacement(teamIndex.ToString()).SetRank(userRank).SetEventClass(evnt.GetLoggingClass());
		Send(analyticsEvent, eventData);
	}

	public void VipModalAppear(string productName, string showReason, string type) {
		var analyticsEvent = new GenericEvent("ui", "vip_modal_appear");
		// Quantity is the number of upsells shown without a purchase, read from the VIP tracker
		// singleton at send time.
		var eventData = new EventData()
			.SetProductName(productName)
			.SetName("subscription")
			.SetSource(showReason)
			.SetType(type)
			.SetQuantity(Model.PlayerVIPTracker.Instance.NumTimesUpsellTriggeredWithoutUserPurchase);
		Send(analyticsEvent, eventData);
	}

	public void VipModalClick(string productName, string showReason, string type) {
		var analyticsEvent = new GenericEvent("ui", "vip_modal_click");
		// Same fields as VipModalAppear, so an appear and a click can be compared.
		var eventData = new EventData()
			.SetProductName(productName)
			.SetName("subscription")
			.SetSource(showReason)
			.SetType(type)
			.SetQuantity(Model.PlayerVIPTracker.Instance.NumTimesUpsellTriggeredWithoutUserPurchase);
		Send(analyticsEvent, eventData);
	}

	public void LanguageModalDismiss(string langKey, bool confirmed) {
		var analyticsEvent = new GenericEvent("ui", "language_modal_dismiss");
		// The language key goes in name and the confirmed flag becomes confirm or cancel.
		var eventData = new EventData().SetName(langKey).SetStatus(confirmed ? "confirm" : "cancel");
		Send(analyticsEvent, eventData);
	}

	public void CollectionEventCompletedModalAppear(Model.CollectionEvent evnt) {
		var analyticsEvent = new GenericEvent("ui", "event_complete_modal_appear");
		// The time field holds the current tier loop one-based, for example loop 0 logs 1.
		var eventData = new EventData().SetEventReference(evnt.GetLoggingReference()).SetEventClass(evnt.GetLoggingClass()).SetTime(evnt.Progress.CurrentTierLoop+1);
		Send(analyticsEvent, eventData);
	}

	public void GiftboxUpgradeModalAppear(string giftboxRef, string boxId) {
		var analyticsEvent = new GenericEvent("ui", "gift_box_upgrade_modal_appear");
		// Gift box reference and box id only.
		var eventData = new EventData().SetGiftbox(giftboxRef).SetBoxId(boxId);
		Send(analyticsEvent, eventData);
	}

	public void GiftBoxBonusCardAppear(string boxReference, string boxSource, string matchId, string boxId,
		string location, string eventEarnedFromClass, string eventEarnedFromReference) {

		// TransactionData is built only for its event name and data bag. A single extra_card gain,
		// with delta 1 and original quantity 0, then goes straight to ItemTransaction, skipping
		// Transaction's match_id fill-in and convert_to_ handling.
		var transaction = new TransactionData ("gift_box_reward_receive", boxSource, null);
		transaction.Data
			.SetGiftbox (boxReference)
			.SetMatchId (matchId)
			.SetBoxId (boxId)
			.SetLocation (location)
			.SetEventClass (eventEarnedFromClass)
			.SetEventReference (eventEarnedFromReference);

		ItemTransaction (transaction.EventName, "extra_card", 1, 0, boxSource, transaction.Data);
	}

	//-----------------------------------------------------------------------
	// Abtests
	//-----------------------------------------------------------------------

	public void AbTestChanges(List<RefdataUpdater.ABAssignmentResponse> newAssignments, List<RefdataUpdater.ABAssignmentResponse> oldAssignments) {
		// Matches assignments by test name. For example old A:x, B:y and new A:z, C:w log exit A/x
		// and join A/z, then join C/w, then exit B/y. Matched old entries are removed from
		// oldAssignments, so only tests missing from the new list reach the exit loop below, and
		// the caller's list is changed.
		foreach (var newAssignment in newAssignments) {
			var oldAssignment = oldAssignments.Find(a => a.TestName == newAssignment.TestName);
			if (oldAssignment == null) {
				Send(new ABJoin(newAssignment.TestName, newAssignment.AssignedGroup), null);
				// The Firebase join is logged directly alongside the Send; exits go only through
				// Send.
				FirebaseAnalytics.LogEvent("ab_join", new Parameter("test_name", newAssignment.TestName), new Parameter("test_group", newAssignment.AssignedGroup));
			} else {
				if (oldAssignment.AssignedGroup != newAssignment.AssignedGroup) {
					// An empty old group means there was no previous membership, so only the join
					// is logged.
					if (!string.IsNullOrEmpty(oldAssignment.AssignedGroup)) {
						ABTestExit(newAssignment.TestName, oldAssignment.AssignedGroup);
					}
					Send(new ABJoin(newAssignment.TestName, newAssignment.AssignedGroup), null);
					FirebaseAnalytics.LogEvent("ab_join", new Parameter("test_name", newAssignment.TestName), new Parameter("test_group", newAssignment.AssignedGroup));
				}
				// Unchanged tests are also removed here, so they get no exit below.
				oldAssignments.Remove(oldAssignment);
			}
		}
		foreach (var oldAssignment in oldAssignments) {
			// Tests no longer assigned are exited with their old group.
			ABTestExit(oldAssignment.TestName, oldAssignment.AssignedGroup);
		}
	}

	//-----------------------------------------------------------------------
	// Client Metrics
	//-----------------------------------------------------------------------

	public void FailedNetworkRequest(WebRequest request, VelrilixRequest velrilixRequest) {
		// Location joins the send type and endpoint URL with a space. Status comes from the STATUS
		// response header, only when a platform request object exists and has that header.
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "platform_request");
		EventData data = new EventData()
			.SetLocation(request.sendType + " " + request.endpointUrl);

		if (velrilixRequest != null && velrilixRequest.ResponseHeaders.ContainsKey("STATUS")) {
			string status = velrilixRequest.ResponseHeaders["STATUS"];
			data.SetStatus(status);
		}

		Send(analyticsEvent, data);
	}

	public void FailedPlayerDataDeserialization(string reference, string issue, bool gotFixed) {
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "json_deserializaion");
		// gotFixed is logged in the correct field, the issue as name and the reference as source.
		EventData data = new EventData()
			.SetSource(reference)
			.SetName(issue)
			.SetCorrect(gotFixed);
		Send(analyticsEvent, data);
	}

	public void SendRemoteData(string inventoryToken) {
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "remote_data_send");
		// The same inventory token is logged on the send, response and apply events.
		EventData data = new EventData().SetInventoryToken(inventoryToken);
		Send(analyticsEvent, data);
	}

	public void SendRemoteDataResponse(bool success, string inventoryToken) {
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "remote_data_send_response");
		// The success flag becomes success or failure in status.
		EventData data = new EventData().SetStatus(success ? "success" : "failure").SetInventoryToken(inventoryToken);
		Send(analyticsEvent, data);
	}

	public void RemoteDataApplied(string inventoryToken) {
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "remote_data_apply");
		EventData data = new EventData().SetInventoryToken(inventoryToken);
		Send(analyticsEvent, data);
	}

	public void InventoryAdjustmentError(RemotePlayerDataManager.InventoryRevision revision, string error) {
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "inventory_adjustment_error");
		// The revision reason goes in rank, and a null id, item or attribute becomes the literal
		// string null. The value's runtime type name and ToString go in type and provider only
		// when the value is non-null.
		EventData data = new EventData().SetRank(revision.Reason)
			.SetTransactionId(revision.Id ?? "null")
			.SetItem(revision.ItemReference ?? "null")
			.SetPlacement(revision.Attribute ?? "null")
			.SetStatus(error);
		if(revision.Value != null) {
			data.SetType(revision.Value.GetType().ToString());
			data.SetProvider(revision.Value.ToString());
		}
		Send(analyticsEvent, data);
	}

	public void InventoryAdjustment(RemotePlayerDataManager.InventoryRevision revision) {
		GenericEvent analyticsEvent = new GenericEvent("client_metric", "inventory_adjustment");
		// Same fields as InventoryAdjustmentError, without the error status.
		EventData data = new EventData()
			.SetRank(revision.Reason)
			.SetTransactionId(revision.Id ?? "null")
			.SetItem(revision.ItemReference ?? "null")
			.SetPlacement(revision.Attribute ?? "null");
		if(revision.Value != null) {
			data.SetType(revision.Value.GetType().ToString());
			data.SetProvider(revision.Value.ToString());
		}
		Send(analyticsEvent, data);
	}

	//-----------------------------------------------------------------------
	//  Logger Private Methods
	//-----------------------------------------------------------------------
	private static string RatingPromptTriggerToLoggingDescription(Utilities.RatingPrompt.RatingPromptTrigger trigger)
	{
		// Maps trigger subclasses to labels by testing types in order. An unmatched type throws
		// ArgumentException, so a new trigger class needs a branch here before any prompt event
		// using it can be sent.
		if (trigger is Utilities.RatingPrompt.ThresholdTierTrigger)
		{
			return "payoutTier";
		}
		else if (trigger is Utilities.RatingPrompt.StageUnlockTrigger)
		{
			return "stageUnlocked";
		}
		else if (trigger is Utilities.RatingPrompt.HighestTierTrigger)
		{
			return "highScore";
		}
		else if (trigger is Utilities.RatingPrompt.GoalCompleteTrigger)
		{
			return "goalComplete";
		}
		else if (trigger is Utilities.RatingPrompt.LevelMilestoneTrigger)
		{
			return "levelUp";
		}
		else if (trigger is Utilities.RatingPrompt.GiftBoxRewardRarityTrigger)
		{
			return "giftBox";
		}
		else if(trigger is Utilities.RatingPrompt.DebugTrigger)
		{
			return "debug";
		}
		else {
			throw new ArgumentException("Unable to log unknown rating prompt trigger: " + trigger.GetType().Name);
		}
	}

	private static string RatingPromptModalButtonActionToLoggingDescription(RatingPromptModal.ButtonAction buttonAction)
	{
		// Accept, Deny and Cancel map to yes, no and cancel; any other value throws
		// ArgumentException.
		switch(buttonAction) 
		{
			case RatingPromptModal.ButtonAction.Accept:
				return "yes";
			case RatingPromptModal.ButtonAction.Deny:
				return "no";
			case RatingPromptModal.ButtonAction.Cancel:
				return "cancel";
			default:
				throw new ArgumentException("Unable to log unknown rating prompt exit action: " + buttonAction);
		}
	}

	private void ABTestExit(string test, string group) {
		// Used by AbTestChanges for both group changes and tests dropped from the assignment list.
		GenericEvent analyticsEvent = new GenericEvent("application", "exit_experiment");
		EventData data = new EventData()
			.SetExperimentName(test)
			.SetExperimentGroup(group);
		Send(analyticsEvent, data);
	}

	/// <summary>
	/// Goal event contract; callers reach it through the Goals field.
	/// </summary>
	public interface IGoalsLogging {

		void Receive (string reference, string startDate, int requirement, string stage, string type, int rank, int dataAmountBeforeEvent);

		void Progress(string reference, string startDate, int requirement, int progress, int initialProgress, string stage, string type, int rank);

		void Complete(string reference, string startDate, int requirement, int gamesPlayed, string stage, string type,
			int rank, int dataAmountBeforeEvent);

		void End(string reference, string startDate, int requirement, int progress, 
			string stage, string type, int rank);

		void Discard(string reference, string startDate, int requirement, int progress, string stage, string type, int rank);
		
	}

	/// <summary>
	/// Has no state of its own and reaches the singleton instance for Send and the match id, so it
	/// works only once that instance exists. Being nested, it may call the private Send.
	/// </summary>
	private class GoalsLogger : IGoalsLogging {
		
		public void Receive (string reference, string startDate, int requirement, string stage, 
			string type, int rank, int dataAmountBeforeEvent) {
			GenericEvent analyticsEvent = new GenericEvent ("goal", "goal_receive");
			// Goal receive adds the amount held before the event on top of the shared fields.
			EventData data = BuildEventData (reference, startDate, requirement, stage, type, rank)
				.SetAmountBeforeEvent (dataAmountBeforeEvent);
			VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Send (analyticsEvent, data);
		}

		public void Progress(string reference, string startDate, int requirement, int progress, int initialProgress,
			string stage, string type, int rank) {
			GenericEvent analyticsEvent = new GenericEvent("goal", "goal_progress");
			// Only goal progress also carries the current match id.
			EventData data = BuildEventData(reference, startDate, requirement, stage, type, rank)
				.SetQuantity(progress)
				.SetAmountBeforeEvent(initialProgress)
				.SetMatchId(VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.MatchId);
			VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Send(analyticsEvent, data);
		}

		public void Complete(string reference, string startDate, int requirement, int gamesPlayed, string stage, string type,
			int rank, int dataAmountBeforeEvent)
		{
			GenericEvent analyticsEvent = new GenericEvent("goal", "goal_complete");
			// For a completion, quantity holds the number of games played.
			EventData data = BuildEventData(reference, startDate, requirement, stage, type, rank)
				.SetQuantity(gamesPlayed)
				.SetAmountBeforeEvent(dataAmountBeforeEvent);
			VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Send(analyticsEvent, data);
		}

		public void End(string reference, string startDate, int requirement, int progress, 
			string stage, string type, int rank) {
			GenericEvent analyticsEvent = new GenericEvent("goal", "goal_end");
			// Goal end and discard both log current progress as quantity.
			EventData data = BuildEventData(reference, startDate, requirement, stage, type, rank).SetQuantity(progress);
			VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Send(analyticsEvent, data);
		}

		public void Discard(string reference, string startDate, int requirement, int progress, string stage, string type, int rank) {
			GenericEvent analyticsEvent = new GenericEvent("goal", "goal_discard");
			EventData data = BuildEventData(reference, startDate, requirement, stage, type, rank).SetQuantity(progress);
			VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.Send(analyticsEvent, data);
		}

		/// <summary>
		/// Shared goal fields: reference as name, start date as status and requirement as tier.
		/// </summary>
		EventData BuildEventData (string reference, string startDate, int requirement, string stage, string type, int rank) {
			return new EventData()
				.SetName (reference)
				.SetStatus (startDate)
				.SetTier (requirement)
				.SetStage (stage)
				.SetType (type)
				.SetRank (rank);
		}

	}

	/// <summary>
	/// The load time is stamped before the first Send so the context update already includes it.
	/// Then the open event is sent, unhandled exceptions are hooked, the ad id is requested and the
	/// authentication listeners are registered.
	/// </summary>
	void Start() {

		loadTimeStamp = Gilbert.StringFromDate(SystemTime.Now, true);

		Send(new Velrilix.Library.Analog.Events.ApplicationOpen(), null);
        System.AppDomain.CurrentDomain.UnhandledException += UnhandledException;
		SetupAdIds ();
		// Reuses an existing listener component on this GameObject or adds one.
		eventListener = gameObject.GetComponent<EventListeningBehaviour>() ?? gameObject.AddComponent<EventListeningBehaviour>();
		eventListener.Listen<IAuthProvider>(UtilitiesEventKeys.AuthSuccess, OnAuthSuccess);
		eventListener.Listen<IAuthProvider>(UtilitiesEventKeys.AuthFail, OnAuthFail);
		eventListener.Listen<IAuthProvider>(UtilitiesEventKeys.UnlinkSuccess, OnUnlinkSuccess);
		eventListener.Listen<IAuthProvider>(UtilitiesEventKeys.UnlinkFail, OnUnlinkFail);
		eventListener.DontDestroyOnLoad();
	}

    private void UnhandledException(object sender, UnhandledExceptionEventArgs e) {
        // Sends a crash signal with the local time and the exception's stack trace.
        Exception ex = (Exception) e.ExceptionObject;
        Send(new Velrilix.Library.Analog.Events.AppCrashSignal(DateTime.Now, ex.StackTrace), null);
    }

	private void OnApplicationFocus(bool focus) {
		// Gaining focus sends an ApplicationOpen as well as focused, and losing focus sends only
		// unfocused, so each return to the app counts as an open.
		string eventName = focus ? "focused" : "unfocused";
		if (focus) {
			Send(new Velrilix.Library.Analog.Events.ApplicationOpen(), null);
		}
		GenericEvent analyticsEvent = new GenericEvent(eventName, "application");
		Send(analyticsEvent, null);
	}

	private void OnApplicationPause(bool pauseStatus) {
		// Pause and resume each send a generic event with no data.
		string eventName = pauseStatus ? "paused" : "unpaused";
		GenericEvent analyticsEvent = new GenericEvent(eventName, "application");
		Send(analyticsEvent, null);
	}

	private void OnApplicationQuit()
	{
		// Quit is logged as a generic application event with no data.
		Send(new GenericEvent("application", "quit"), null);
	}

	EventData ExpertItemTransactionProperties(Model.Item item, EventData dataIn) {
		// Builds a new EventData from the incoming one and adds expert name, rarity and level. An
		// expert the player does not own is logged at level 0, and an item with no expert entry
		// returns the new data unchanged.
		EventData data = new EventData(dataIn);
		Model.Expert expert = ExpertStore.Get (item.Reference);
		if(expert != null) {
			Model.PlayerExpert playerExpert = PlayerExpertStore.Get(expert.Reference);
			data.SetExpertName(expert.Reference)
				.SetExpertRarity((int)item.Rarity)
				.SetExpertLevel(playerExpert == null ? 0 : playerExpert.GetTotalStars(playerExpert.Level));
		}
		return data;
	}

	EventData GiftBoxItemTransactionProperties(Model.Item item, EventData dataIn) {
		// Adds the gift box reference only when the store knows the item.
		EventData data = new EventData(dataIn);
		Model.GiftBox giftBox = GiftBoxStore.Get(item.Reference);
		if(giftBox != null) {
			data.SetGiftbox(giftBox.Reference);
		}
		return data;
	}

	EventData CosmeticItemTransactionProperties(Model.EquippableItem item, EventData dataIn) {
		// Cosmetics are logged by name, while the slot becomes the item reference in
		// ItemTransaction.
		EventData data = new EventData(dataIn);
		data.SetName(item.Reference);
		return data;
	}

	/// <summary>
	/// For themed-room events the ref parameter replaces the caller's item reference with the
	/// collection point reference, overriding the collection_point label set just before the call.
	/// </summary>
	EventData CollectionPointItemTransactionProperties(Model.Item item, EventData dataIn, Model.CollectionEvent collectionEvent, ref string itemReference) {
		EventData data = new EventData(dataIn);
		if (collectionEvent != null) {
			data.SetEventReference(collectionEvent.GetLoggingReference())
				.SetEventClass(collectionEvent.GetLoggingClass());
			if (collectionEvent.Type == Model.CollectionEvent.Types.ThemedRoom) {
				itemReference = collectionEvent.CollectionPointReference;
			}
		}
		return data;
	}

	void ItemTransaction(string eventName, string itemReference, long delta,
		long originalQuantity, string source, EventData eventData) {

		// Replaces specific references with category labels: expert, giftbox, collection_point or
		// the themed room's point, and a cosmetic's slot. Each branch also enriches the data.
		// Unknown items, other types and cosmetics without an equippable entry keep the original
		// reference and data.
		Model.Item item = ItemStore.Get (itemReference);

		if (item != null) {
			if(item.Type == Model.Item.Types.Expert) {
				itemReference = "expert";
				eventData = ExpertItemTransactionProperties(item, eventData);
			} else if(item.Type == Model.Item.Types.GiftBox) {
				itemReference = "giftbox";
				eventData = GiftBoxItemTransactionProperties(item, eventData);
			} else if (item.Type == Model.Item.Types.CollectionPoint) {
				Model.CollectionEvent collectionEvent = item.CollectionEventIfApplicable;
				itemReference = "collection_point";
				eventData = CollectionPointItemTransactionProperties(item, eventData, collectionEvent, ref itemReference);
			} else if (item.Type == Model.Item.Types.Cosmetic) {
				var equippableItem = EquippableItemStore.Get(item.Reference);
				if (equippableItem != null) {
					itemReference = equippableItem.SlotReference;
					eventData = CosmeticItemTransactionProperties(equippableItem, eventData);
				}
			}
		}

		// The event name, final reference, delta and original quantity go into the event, with the
		// source set on the event itself.
		var analyticsEvent = new Velrilix.Library.Analog.Events.ItemTransaction(eventName, itemReference, delta, originalQuantity);
		analyticsEvent.SetSource(source);
		Send(analyticsEvent, eventData);
	}

	void CurrencyTransaction(string eventName, string itemReference, long delta, string source, EventData eventData) {
		// Parses the reference into the currency enum, ignoring case. Enum.Parse throws when no
		// member matches, which is why Transaction routes only the two currency references here.
		var currency = (Velrilix.Library.Analog.Enums.Currency)Enum.Parse(typeof(Velrilix.Library.Analog.Enums.Currency), itemReference, true);
		var analyticsEvent = new Velrilix.Library.Analog.Events.CurrencyTransaction(eventName, delta, currency);
		analyticsEvent.SetSource(source);
		Send(analyticsEvent, eventData);

		// A positive delta is an earn and zero or negative a spend for Firebase, and the value is
		// sent as the signed delta; for example -50 logs a spend of -50.
		string analyticsEventName = delta > 0 ? FirebaseAnalytics.EventEarnVirtualCurrency : FirebaseAnalytics.EventSpendVirtualCurrency;
		FirebaseAnalytics.LogEvent(
			analyticsEventName,
			new Parameter(FirebaseAnalytics.ParameterItemName, eventName),
			new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, itemReference),
			new Parameter(FirebaseAnalytics.ParameterValue, delta));
	}

	void PurchaseResponse(PurchaseDetails details, Velrilix.Library.Analog.Events.IAPResponse.Status status) {

		// Unlike BeginPurchase, the local currency, price and provider transaction id are set on
		// the event itself, and only the logging fields go in EventData.
		var analyticsEvent = new Velrilix.Library.Analog.Events.IAPResponse(
			details.VelrilixTransactionId,
			details.ProductName,
			details.ProductId,
			details.USAPrice,
			status);

		analyticsEvent.SetLocalCurrency(details.LocalCurrency);
		analyticsEvent.SetLocalPrice(details.LocalPrice);
		analyticsEvent.SetTransactionId(details.ProviderTransactionId);
		EventData data = new EventData()
			.SetName(details.LoggingName)
			.SetTier(details.SegmentId)
			.SetLocation(details.LoggingLocation);

		Send(analyticsEvent, data);
	}

	/// <summary>
	/// Converts a zero-based tier index into a one-based rank, so index 0 logs rank 1.
	/// </summary>
	EventData AchievementEvent(string reference, int tierIndex) {
		return new EventData()
			.SetName(reference)
			.SetRank(tierIndex+1);
	}

	/// <summary>
	/// Stage-mastery events always carry the current match id.
	/// </summary>
	EventData StageMasteryData(string stage, int tier, int quantity) {
		return new EventData()
			.SetMatchId(matchIdentifier.ToString())
			.SetStage(stage)
			.SetTier(tier)
			.SetQuantity(quantity);
	}

	//-----------------------------------------------------------------------
	//  Authentication Event Handlers
	//-----------------------------------------------------------------------

	void OnAuthSuccess(IAuthProvider provider) {
		// Unknown provider names return early with nothing logged. A known provider sends a login
		// success event and also a Firebase login event with the auth type as method.
		string authType;
		string authEventName;

		switch(provider.ProviderName) {
			case "facebook":
				authType = "facebook_connect";
				authEventName = "facebook_login_success";
				break;

			case "google_play":
				authType = "googleplay";
				authEventName = "googleplay_login_success";
				break;

			case "game_center":
				authType = "gamecenter";
				authEventName = "gamecenter_login_success";
				break;

			case "guest_auth":
				authType = "guest";
				authEventName = "guest_login_success";
				break;

			default:
				return;
		}

		var analyticsEvent = new GenericEvent (authType, authEventName);
		Send (analyticsEvent, null);

		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin, FirebaseAnalytics.ParameterMethod, authType);
	}

	void OnAuthFail(IAuthProvider provider) {
		GenericEvent analyticsEvent;

		// Same provider names as the success handler; unknown ones log nothing.
		switch(provider.ProviderName) {
			case "facebook":
				analyticsEvent = new GenericEvent("facebook_connect", "facebook_login_fail");
				break;

			case "google_play":
				analyticsEvent = new GenericEvent("googleplay", "googleplay_login_fail");
				break;

			case "game_center":
				analyticsEvent = new GenericEvent("gamecenter", "gamecenter_login_fail");
				break;

			case "guest_auth":
				analyticsEvent = new GenericEvent("guest", "guest_login_fail");
				break;

			default:
				return;
		}

		Send (analyticsEvent, null);
	}

	void OnUnlinkSuccess(IAuthProvider provider) {
		GenericEvent analyticsEvent;

		// There is no guest case here, so a guest unlink falls to the default and logs nothing.
		switch(provider.ProviderName) {
			case "facebook":
				analyticsEvent = new GenericEvent("facebook_connect", "fb_logout_success");
				break;

			case "google_play":
				analyticsEvent = new GenericEvent("googleplay", "googleplay_logout_success");
				break;

			case "game_center":
				analyticsEvent = new GenericEvent("gamecenter", "gamecenter_logout_success");
				break;

			default:
				return;
		}

		Send (analyticsEvent, null);
	}

	void OnUnlinkFail(IAuthProvider provider) {
		GenericEvent analyticsEvent;

		// Mirrors the unlink success handler with failure event names.
		switch(provider.ProviderName) {
			case "facebook":
				analyticsEvent = new GenericEvent("facebook_connect", "fb_logout_failure");
				break;

			case "google_play":
				analyticsEvent = new GenericEvent("googleplay", "googleplay_logout_failure");
				break;

			case "game_center":
				analyticsEvent = new GenericEvent("gamecenter", "gamecenter_logout_failure");
				break;

			default:
				return;
		}

		Send (analyticsEvent, null);
	}

	/// <summary>
	/// Every event leaves through here. In unit-test mode nothing happens. Otherwise the shared
	/// context is refreshed, eventData fills in the event, the offline flag is set and the event is
	/// handed to AnalogAnalytics.
	/// </summary>
	private void Send(BaseEvent analogEvent, EventData eventData) {

		if(UnitTestMode) {
			return;
		}

		// The context is refreshed for every event, so each one sees the inventory and account
		// state at send time.
		UpdateContextData();

		if(eventData != null) {
			eventData.Populate(analogEvent);
		}

		// Events sent before server time is known are flagged offline.
		analogEvent.offline = !SystemTime.HasServerTime;

		AnalogAnalytics.Instance.Send(analogEvent);
	}

	void UpdateContextData () {
		// auth_type uses the most recent credential's provider name, or not authenticated when
		// there is none.
		IAuthProvider recent = AuthenticationStore.GetMostRecentCredential();
		var authType = recent == null ? "not authenticated" : recent.ProviderName;
		// Counts cells holding a gift box, for example 4 cells with 3 references gives 3; when the
		// store is not loaded it reports -1.
		int giftboxAmt = GiftBoxCellStore.Loaded ? GiftBoxCellStore.All().FindAll(giftbox => !string.IsNullOrEmpty(giftbox.GiftBoxReference)).Count : -1;

		// Snapshot of currencies, level, XP, power-up stocks, energy, VIP state, auth, language
		// and user id. Level is 0 without a user, and user_id prefers the saved PlayerPrefs value
		// over AuthenticationStore.UserId.
		AnalogAnalytics.Instance.UpdateEventContext(new Dictionary<string, object>
		{
			{ "hard_currency", PlayerItemStore.GetQuantity ("hard_currency") },
			{ "soft_currency", PlayerItemStore.GetQuantity ("soft_currency") },
			{ "level", Millionaire.Instance.User != null ? Millionaire.Instance.User.Level : 0 },
			{ "xp", PlayerItemStore.GetQuantity ("xp") },
			{ "gift_box", giftboxAmt},
			{ "subscription", VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking() ? "vip" : "none"},
			{ "powerup_fifty_fifty", PlayerItemStore.GetQuantity ("powerup_fifty_fifty") },
			{ "powerup_audience", PlayerItemStore.GetQuantity ("powerup_audience") },
			{ "powerup_ask_friend", PlayerItemStore.GetQuantity ("powerup_ask_friend") },
			{ "question_swap", PlayerItemStore.GetQuantity ("powerup_question_swap") },
			{ "milestone_maker", PlayerItemStore.GetQuantity ("powerup_milestone_maker") },
			{ "ask_expert", PlayerItemStore.GetQuantity ("powerup_expert_item") },
			{ "extra_life", PlayerItemStore.GetQuantity ("powerup_extra_life") },
			{ "energy", EnergyStore.CurrentEnergy },
			{ "auth_type", authType },
			{ "load_timestamp", loadTimeStamp },
			{ "language", LocaleManager.LangKey },
			{ "user_id", PlayerPrefs.GetString ("auth_user_id", AuthenticationStore.UserId) }
		});
	}
}
