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
}
