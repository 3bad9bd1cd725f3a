// Stand-in for MoPub's SDK for Unity (MoPubBase, MoPubAndroid, MoPubManager's ad events; not available here): no real ad. A requested
// ad loads at once (MoPubManager.OnRewardedVideoLoadedEvent / OnInterstitialLoadedEvent), or reports no fill when NoFill is set
// (MILLIONAIRE_ADS_NOFILL=1); a shown rewarded ad reports rewarded and closed, so the reward path runs; a shown interstitial
// reports dismissed; loaded ads go when the program ends (Engine.Reset). GDPR: consent stays unknown (no ad asks for it), whether
// or not ForceGdprApplicable was called.
using System;
using System.Collections.Generic;

public static class MoPubManager
{
	public static event Action<string> OnRewardedVideoLoadedEvent;
	public static event Action<string, string> OnRewardedVideoFailedEvent;
	public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
	public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
	public static event Action<string> OnRewardedVideoClosedEvent;
	public static event Action<string> OnInterstitialLoadedEvent;
	public static event Action<string, string> OnInterstitialFailedEvent;
	public static event Action<string> OnInterstitialDismissedEvent;

	internal static void RewardedVideoLoaded(string adUnitId) { if (OnRewardedVideoLoadedEvent != null) OnRewardedVideoLoadedEvent(adUnitId); }
	internal static void RewardedVideoFailed(string adUnitId, string error) { if (OnRewardedVideoFailedEvent != null) OnRewardedVideoFailedEvent(adUnitId, error); }
	internal static void RewardedVideoFailedToPlay(string adUnitId, string error) { if (OnRewardedVideoFailedToPlayEvent != null) OnRewardedVideoFailedToPlayEvent(adUnitId, error); }
	internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) { if (OnRewardedVideoReceivedRewardEvent != null) OnRewardedVideoReceivedRewardEvent(adUnitId, label, amount); }
	internal static void RewardedVideoClosed(string adUnitId) { if (OnRewardedVideoClosedEvent != null) OnRewardedVideoClosedEvent(adUnitId); }
	internal static void InterstitialLoaded(string adUnitId) { if (OnInterstitialLoadedEvent != null) OnInterstitialLoadedEvent(adUnitId); }
	internal static void InterstitialFailed(string adUnitId, string error) { if (OnInterstitialFailedEvent != null) OnInterstitialFailedEvent(adUnitId, error); }
	internal static void InterstitialDismissed(string adUnitId) { if (OnInterstitialDismissedEvent != null) OnInterstitialDismissedEvent(adUnitId); }
}

public class MoPubBase
{
	public static class Consent
	{
		public enum Status
		{
			Unknown
		}
	}

	// Setting of the stand-in (tests set it directly): every ad request reports no fill.
	public static bool NoFill { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_ADS_NOFILL") == "1";

	static readonly HashSet<string> s_LoadedRewarded = new HashSet<string>();
	static readonly HashSet<string> s_LoadedInterstitials = new HashSet<string>();

	// The ads loaded go with the program that loaded them (Engine.Reset ends it).
	static MoPubBase() { UnityEngine.Engine.AddUpdater(null, () => { s_LoadedRewarded.Clear(); s_LoadedInterstitials.Clear(); }); }

	public static Consent.Status CurrentConsentStatus { get; }

	public static void ForceGdprApplicable()
	{
	}

	public static void RequestRewardedVideo(string adUnitId)
	{
		if (NoFill)
		{
			MoPubManager.RewardedVideoFailed(adUnitId, "No fill");
			return;
		}
		s_LoadedRewarded.Add(adUnitId);
		MoPubManager.RewardedVideoLoaded(adUnitId);
	}

	public static bool HasRewardedVideo(string adUnitId)
	{
		return s_LoadedRewarded.Contains(adUnitId);
	}

	public static void ShowRewardedVideo(string adUnitId)
	{
		if (!s_LoadedRewarded.Remove(adUnitId))
		{
			MoPubManager.RewardedVideoFailedToPlay(adUnitId, "No ad loaded");
			return;
		}
		MoPubManager.RewardedVideoReceivedReward(adUnitId, "", 0f);	// the unspecified reward, as for an ad unit that names none
		MoPubManager.RewardedVideoClosed(adUnitId);
	}

	public static void RequestInterstitialAd(string adUnitId)
	{
		if (NoFill)
		{
			MoPubManager.InterstitialFailed(adUnitId, "No fill");
			return;
		}
		s_LoadedInterstitials.Add(adUnitId);
		MoPubManager.InterstitialLoaded(adUnitId);
	}

	public static bool IsInterstitialReady(string adUnitId)
	{
		return s_LoadedInterstitials.Contains(adUnitId);
	}

	public static void ShowInterstitialAd(string adUnitId)
	{
		if (!s_LoadedInterstitials.Remove(adUnitId))
		{
			MoPubManager.InterstitialFailed(adUnitId, "No ad loaded");
			return;
		}
		MoPubManager.InterstitialDismissed(adUnitId);
	}
}

public class MoPubAndroid : MoPubBase
{
}
