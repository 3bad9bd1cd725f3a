using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FreshStartSignsInAGuestAndReachesTheLobby()
	{
		Play.ToLobby();
		Assert.Equal(AuthenticationStore.AuthenticationStatus.Authenticated, AuthenticationStore.AuthStatus);
		Assert.False(string.IsNullOrEmpty(AuthenticationStore.UserId));
		Assert.Equal(1, Millionaire.Instance.User.Level);
	}

	// The data-collection events of a first start (the install, the session) are sent on and leave the queue kept in the prefs.
	[Fact]
	public void TheTrackedEventsOfAFirstStartLeaveTheQueue()
	{
		Play.ToLobby();
		Assert.NotEmpty(PlayerPrefs.GetString("SELRONEX_PII_EVENT_STORE"));

		Play.Frames(31 * 60);

		Assert.Empty(PlayerPrefs.GetString("SELRONEX_PII_EVENT_STORE"));
	}
}
