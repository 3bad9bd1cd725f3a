/*
 * Reports the Play Store as the store type and builds market links from the app identifier.
 */
using UnityEngine;

public static class AppStore
{
	public enum AppStoreType { APP_STORE, PLAY_STORE, NONE }

	public static AppStoreType Type { get { return AppStoreType.PLAY_STORE; } }

	public static string Url(string campaignName)
	{
		return "market://details?id=" + Application.identifier;
	}

	/// <summary>
	/// These three are computed once, when the class is first initialized, from the identifier at
	/// that moment.
	/// </summary>
	public static readonly string ForceUpdateUrl = Url("millionaire_force_update");
	public static readonly string ReviewLobbyUrl = Url("millionaire_review_lobby");
	public static readonly string ReviewResultsUrl = Url("millionaire_review_results");
}
