/*
 * InitializeAdsServiceIfNecessary subscribes to the ad SDK's events once and preloads a rewarded
 * video. The Prepare methods request a load only when none is pending or ready, using the
 * requested flags. A Show method either calls its callback at once with false, or stores the
 * callback and starts the ad. The SDK event handlers later clear the stored callback, record and
 * log the outcome, and preload the next rewarded video. A stored callback also marks an ad as
 * showing, so a second show fails until the first one closes.
 */
using System;
using Model;
using UnityEngine.Events;
using Utilities;
using Velrilix.Library.Analog.Enums;

/*
 * The game's ads, through MoPub: one rewarded video unit and one interstitial unit (named by the settings).
 * A rewarded ad is shown for a placement (AdPlacement) the player is eligible for: the placement is enabled, the
 * player has reached its level, has not spent money if it is spend restricted, and has not watched its most ads
 * this period (nor those of the global placement it counts for). An interstitial is shown between scenes to players
 * past the minimum level, unless a purchase or VIP removed them.
 */
public static class Ads
{
	private const string INTERSTITIALS_DISABLED_KEY = "interstitial_ads_disabled";

	/// <summary>
	/// Set before the event subscriptions so they are added only once; until it is set, nothing is
	/// requested, ready or shown.
	/// </summary>
	private static bool initialized;
	/// <summary>
	/// True from a rewarded load request until the SDK reports it loaded or failed, so a second
	/// load is not requested meanwhile.
	/// </summary>
	private static bool rewardedRequested;
	private static bool interstitialRequested;

	/// <summary>
	/// The placement and logging details of the rewarded ad on screen, read when it closes.
	/// </summary>
	private static AdPlacement showingPlacement;
	private static AdLoggingDetails showingDetails;
	/// <summary>
	/// Non-null only while a rewarded ad is showing; ShowRewardedAdIfPossible refuses to start
	/// another while it is set.
	/// </summary>
	private static UnityAction<bool> onRewardedAdComplete;
	/// <summary>
	/// Reset before each show and set by the reward event, so an ad closed before its reward counts
	/// as not watched.
	/// </summary>
	private static bool rewardReceived;
	private static UnityAction<bool> onInterstitialComplete;

	public static int InterstitialAdMinLevel
	{
		get { return SettingsStore.GetInt("ad_min_level"); }
	}

	public static bool InterstitialAdsDisabled
	{
		// False until the user data has loaded and the key has been stored.
		get { return UserDataStore.Loaded && UserDataStore.Exists(INTERSTITIALS_DISABLED_KEY) && UserDataStore.GetBool(INTERSTITIALS_DISABLED_KEY); }
		set { UserDataStore.Set(INTERSTITIALS_DISABLED_KEY, value); }
	}

	public static bool RewardedAdIsReady
	{
		get { return initialized && MoPubAndroid.HasRewardedVideo(RewardedAdUnit); }
	}

	public static bool InterstitialAdIsReady
	{
		get { return initialized && MoPubAndroid.IsInterstitialReady(InterstitialAdUnit); }
	}

	public static bool EligibleForInterstitialAd
	{
		get
		{
			return !InterstitialAdsDisabled && !VIPBenefitsHelper.EligibleForRemoveAds
				&& Millionaire.Instance.User != null && Millionaire.Instance.User.Level >= InterstitialAdMinLevel;
		}
	}

	private static string RewardedAdUnit
	{
		get { return SettingsStore.GetString("rewarded_ad_unit_android"); }
	}

	private static string InterstitialAdUnit
	{
		get { return SettingsStore.GetString("interstitial_ad_unit_android"); }
	}

	public static void InitializeAdsServiceIfNecessary()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		// A load that succeeds or fails only clears the pending flag and tells listeners; a failed
		// load is not retried here.
		MoPubManager.OnRewardedVideoLoadedEvent += adUnitId => OnRewardedAdLoadResult();
		MoPubManager.OnRewardedVideoFailedEvent += (adUnitId, error) => OnRewardedAdLoadResult();
		MoPubManager.OnRewardedVideoFailedToPlayEvent += (adUnitId, error) => OnRewardedAdClosed(false);
		MoPubManager.OnRewardedVideoReceivedRewardEvent += (adUnitId, label, amount) => rewardReceived = true;
		MoPubManager.OnRewardedVideoClosedEvent += adUnitId => OnRewardedAdClosed(rewardReceived);
		MoPubManager.OnInterstitialLoadedEvent += adUnitId => interstitialRequested = false;
		MoPubManager.OnInterstitialFailedEvent += (adUnitId, error) => OnInterstitialDone(false);
		MoPubManager.OnInterstitialDismissedEvent += adUnitId => OnInterstitialDone(true);

		PrepareRewardedAdIfNecessary();
	}

	public static void PrepareRewardedAdIfNecessary()
	{
		if (!initialized || rewardedRequested || RewardedAdIsReady)
		{
			return;
		}
		rewardedRequested = true;
		MoPubAndroid.RequestRewardedVideo(RewardedAdUnit);
	}

	public static void PrepareInterstitialAdIfNecessary()
	{
		if (!initialized || interstitialRequested || InterstitialAdIsReady || !EligibleForInterstitialAd)
		{
			return;
		}
		interstitialRequested = true;
		MoPubAndroid.RequestInterstitialAd(InterstitialAdUnit);
	}

	public static bool EligibleForRewardedAd(AdPlacement placement)
	{
		// A placement with a per-period cap (MaxAdsPerPeriod above 0) needs the server time before
		// it can be offered; an uncapped one does not.
		return placement != null && placement.Enabled
			&& (placement.MaxAdsPerPeriod <= 0 || SystemTime.HasServerTime)
			&& !RewardedAdIsRestrictedBySpending(placement)
			&& !IsBelowMinRewardedAdLevel(placement)
			&& !HasReachedMaxAdsPerPeriod(placement);
	}

	public static bool RewardedAdIsRestrictedBySpending(AdPlacement placement)
	{
		// Any spending at all blocks a spend restricted placement.
		return placement.SpendRestricted && PlayerStats.GetUserInstance().TotalSpent > 0;
	}

	public static bool IsBelowMinRewardedAdLevel(AdPlacement placement)
	{
		return Millionaire.Instance.User == null || Millionaire.Instance.User.Level < placement.UnlockLevel;
	}

	public static bool HasReachedMaxAdsPerPeriod(AdPlacement placement)
	{
		AdPlacement global = GlobalPlacementFor(placement);
		return AdTracker.HasReachedMaxAdsPerPeriod(placement) || (global != null && AdTracker.HasReachedMaxAdsPerPeriod(global));
	}

	// Until the placement may be watched again (the global placement's wait too, when that one is used up).
	public static TimeSpan TimeRemaining(AdPlacement placement)
	{
		// Takes the longer wait of the two. If the placement is capped for 30 more minutes and the
		// global placement for 2 hours, the result is 2 hours. An uncapped placement whose global
		// placement is not capped gives zero.
		TimeSpan remaining = AdTracker.HasReachedMaxAdsPerPeriod(placement) ? AdTracker.TimeRemaining(placement) : TimeSpan.Zero;
		AdPlacement global = GlobalPlacementFor(placement);
		if (global != null && AdTracker.HasReachedMaxAdsPerPeriod(global) && AdTracker.TimeRemaining(global) > remaining)
		{
			remaining = AdTracker.TimeRemaining(global);
		}
		return remaining;
	}

	public static void ShowRewardedAdIfPossible(string placementReference, AdLoggingDetails details, UnityAction<bool> onComplete)
	{
		AdPlacement placement = AdPlacementStore.Get(placementReference);
		MillionaireLogger.Instance.RewardedAdRequest(placementReference, details);

		// When an ad is already showing, none is loaded or the player is not eligible, the request
		// is logged as failed and the caller hears false at once.
		if (onRewardedAdComplete != null || !RewardedAdIsReady || !EligibleForRewardedAd(placement))
		{
			MillionaireLogger.Instance.RewardedAdResponse(AdStatus.Failed, placementReference, details);
			if (onComplete != null)
			{
				onComplete(false);
			}
			return;
		}

		showingPlacement = placement;
		showingDetails = details;
		// An empty callback keeps the field non-null, so the busy check holds even when the caller
		// gave no callback.
		onRewardedAdComplete = onComplete ?? (watched => { });
		rewardReceived = false;
		MoPubAndroid.ShowRewardedVideo(RewardedAdUnit);
	}

	public static void ShowInterstitialAdIfPossible(UnityAction<bool> onComplete)
	{
		if (onInterstitialComplete != null || !InterstitialAdIsReady || !EligibleForInterstitialAd)
		{
			if (onComplete != null)
			{
				onComplete(false);
			}
			return;
		}

		onInterstitialComplete = onComplete ?? (shown => { });
		MoPubAndroid.ShowInterstitialAd(InterstitialAdUnit);
	}

	// The coins of a watched rewarded ad, scaled with the player's stage like the store's coins when the settings say so.
	public static GrantedRewards GrantRewardedAdSoftCurrency(string location)
	{
		User user = Millionaire.Instance.User;
		int amount = SettingsStore.GetInt("rewarded_ad_amount_soft_currency");
		if (SettingsStore.GetBool("rewarded_ad_scaling_soft_currency"))
		{
			amount = Purchase.ScaleAndRoundSoftCurrency(amount, Purchase.GetBaseSoftCurrencyScale(user));
		}

		var transactionData = new TransactionData("ads_rewarded_receive", location);
		transactionData.Data.SetLocation(location);
		return user.Grant(new ItemAmountWithData("soft_currency", amount), transactionData);
	}

	private static AdPlacement GlobalPlacementFor(AdPlacement placement)
	{
		return placement.CountForGlobal ? AdPlacementStore.Get(AdPlacement.GLOBAL) : null;
	}

	private static void OnRewardedAdLoadResult()
	{
		rewardedRequested = false;
		EventManager.Trigger(EventKeys.RewardedAdStatusChanged);
	}

	private static void OnRewardedAdClosed(bool watched)
	{
		// The callback is taken and cleared before anything else, so a second closed or failed
		// event for the same ad is ignored, and the callback may itself start another ad.
		UnityAction<bool> onComplete = onRewardedAdComplete;
		if (onComplete == null)
		{
			return;
		}
		onRewardedAdComplete = null;

		if (watched)
		{
			// A watch counts for the placement and, when it has one, for the global placement too,
			// which makes the global cap span placements.
			AdTracker.RecordAdWatched(showingPlacement);
			AdPlacement global = GlobalPlacementFor(showingPlacement);
			if (global != null)
			{
				AdTracker.RecordAdWatched(global);
			}
			if (showingPlacement.CountForRewardedAdGoal)
			{
				PlayerGoalHelper.AddProgressForAllApplicablePlayerGoals(Goal.FulfillmentType.WatchRewardedAd);
			}
		}
		// Watched ads are logged as Ready, the rest as Failed.
		MillionaireLogger.Instance.RewardedAdResponse(watched ? AdStatus.Ready : AdStatus.Failed, showingPlacement.Reference, showingDetails);

		onComplete(watched);
		PrepareRewardedAdIfNecessary();
		EventManager.Trigger(EventKeys.RewardedAdStatusChanged);
	}

	private static void OnInterstitialDone(bool shown)
	{
		// The shown or failed interstitial is spent, so the next Prepare call may request a new
		// one; the callback is cleared before it runs.
		interstitialRequested = false;
		UnityAction<bool> onComplete = onInterstitialComplete;
		onInterstitialComplete = null;
		if (onComplete != null)
		{
			onComplete(shown);
		}
	}
}
