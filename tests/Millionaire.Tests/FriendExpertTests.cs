using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The friend expert lifeline ("phone a friend"): the player's Facebook friends who play the game answer for them; without
// Facebook or a friend to call, the lifeline offers to connect or invite.
public class FriendExpertTests
{
	const string FriendFacebookId = "100000000000002";

	// A friend plays on another device (signed in with Facebook), then the player starts over on this one as a guest who
	// has that friend on Facebook, may call friends, and has the level the lifeline asks.
	static void WithAFriendWhoPlays()
	{
		SplashView splash = PlatformUi.ToSignInButtons();
		FB.LocalPlayerId = FriendFacebookId;
		FB.LocalPlayerName = "Ann Friend";
		PlatformUi.Click(splash, "facebookButton");
		Play.UntilLobby();
		PlatformUi.Command("ABAssign extra_life_lifeline Control");
		GamePlay.StartFromLobby();
		GamePlay.Answer(false);
		GamePlay.Continue();

		Forget();
		FB.Friends = new Dictionary<string, string> { { FriendFacebookId, "Ann Friend" } };
		PlatformUi.Command("DeleteLocalData");
		Play.UntilLobby();
		PlatformUi.Command("ABAssign phone_friend_expert");
		PlatformUi.Command("XPLevel 2");
	}

	// The Facebook player and friends of the stand-in's settings again, and none of this session's friends or prompts.
	static void Forget()
	{
		FB.LogOut();
		FB.LocalPlayerId = "100000000000001";
		FB.LocalPlayerName = "Local Player";
		FB.Friends = new Dictionary<string, string>();
		FriendManager.Reset();
		StandAloneAuthHelper.PhoneFriendFBModalQueued = false;
	}

	static View.PowerUpButton Lifeline { get { return GamePlay.PowerUpButton(GamePlay.QuestionScreen, "powerup_friend_expert"); } }

	static UseFriendExpertModal CallAFriend()
	{
		GamePlay.UsePowerUp("powerup_friend_expert");
		Play.Frames(30);
		return PlatformUi.Shown<UseFriendExpertModal>();
	}

	[Fact]
	public void AFriendWhoPlaysIsCalledAndPointsAtTheRightAnswer()
	{
		try
		{
			WithAFriendWhoPlays();
			PlatformUi.FacebookFromSettings();
			GamePlay.CloseModals();
			GamePlay.StartFromLobby();
			Assert.Equal("1", ((Text)Scenes.Get(Lifeline, "quantityText")).text);

			View.UseFriendExpertModalItem friend = Assert.Single(CallAFriend().GetComponentsInChildren<View.UseFriendExpertModalItem>());
			Assert.Equal("Ann", ((Text)Scenes.Get(friend, "friendName")).text);
			GamePlay.Click(Scenes.Get(friend, "useButton"));
			Play.Frames(30);

			// a friend's first answer is right, and they can't be called again before they play again
			Assert.True(PlatformUi.Shown<ExpertAnswerModal>().gameObject.activeInHierarchy);
			object rightAnswer = Scenes.Get(GamePlay.QuestionScreen, "answer" + "ABCD"[GamePlay.Question.CorrectAnswerIndex]);
			Assert.NotNull(((Utilities.PrefabInstantiator)Scenes.Get(rightAnswer, "avatarInstantiator")).InstantiatedObject);
			Assert.Contains("powerup_friend_expert", GamePlay.Question.UsedPowerUps);
			Assert.Equal(FriendExpertManager.FriendExpertState.UnTagged, FriendExpertManager.FriendExperts.Values.Single().State);
			Assert.Equal("0", ((Text)Scenes.Get(Lifeline, "quantityText")).text);
		}
		finally { Forget(); }
	}

	[Fact]
	public void AFriendAwayForMoreThanTwoWeeksIsNotOffered()
	{
		try
		{
			WithAFriendWhoPlays();
			PlatformUi.FacebookFromSettings();
			GamePlay.CloseModals();
			PlatformUi.Command("ServerTimeAdjust 360");
			GamePlay.StartFromLobby();

			UseFriendExpertModal modal = CallAFriend();

			Assert.Equal(FriendExpertManager.FriendExpertState.Unavailable, FriendExpertManager.FriendExperts.Values.Single().State);
			Assert.Equal("0", ((Text)Scenes.Get(Lifeline, "quantityText")).text);
			Assert.True(((GameObject)Scenes.Get(modal, "invitePanel")).activeSelf);
			Assert.Empty(modal.GetComponentsInChildren<View.UseFriendExpertModalItem>());
		}
		finally
		{
			PlatformUi.Command("ServerTimeReturn");
			Forget();
		}
	}

	// The console's way in: the fake Facebook friends (among them the local player's own Facebook id), then with no friend
	// expert to call the player answers as their own.
	[Fact]
	public void UseFriendExpertAfterFacebookFakeFriendsCallsThePlayerThemself()
	{
		PlatformUi.ToLobby();
		try
		{
			PlatformUi.FacebookFromSettings();
			GamePlay.CloseModals();
			PlatformUi.Command("FacebookFakeFriends");
			Assert.True(FriendManager.Friends.ContainsKey(AuthenticationStore.UserId));
			GamePlay.StartFromLobby();

			Assert.True(PlatformUi.Command("UseFriendExpert"));
			View.UseFriendExpertModalItem self = Assert.Single(PlatformUi.Shown<UseFriendExpertModal>().GetComponentsInChildren<View.UseFriendExpertModalItem>());
			Assert.Equal(AuthenticationStore.UserId, ((FriendExpertManager.FriendExpertInfo)Scenes.Get(self, "friendExpertInfo")).UserId);
			GamePlay.Click(Scenes.Get(self, "useButton"));
			Play.Frames(30);

			Assert.True(PlatformUi.Shown<ExpertAnswerModal>().gameObject.activeInHierarchy);
			Assert.Contains("powerup_friend_expert", GamePlay.Question.UsedPowerUps);
		}
		finally { Forget(); }
	}

	[Fact]
	public void WithoutFacebookTheLifelineOffersToConnectAndTheLobbyAsksAgain()
	{
		PlatformUi.ToLobby();
		PlatformUi.Command("ABAssign extra_life_lifeline Control");
		PlatformUi.Command("XPLevel 2");
		GamePlay.CloseModals();
		GamePlay.StartFromLobby();

		UseFriendExpertModal modal = CallAFriend();
		Assert.True(((GameObject)Scenes.Get(modal, "connectPanel")).activeSelf);
		Assert.Empty(modal.GetComponentsInChildren<View.UseFriendExpertModalItem>());
		Assert.Empty(GamePlay.Question.UsedPowerUps);
		GamePlay.CloseModals();
		GamePlay.Answer(false);
		GamePlay.Continue();
		GamePlay.ResultsToLobby();
		// the new stage the level opened is shown first, then the guided step after a first game
		Play.Until(() =>
		{
			View.StageUnlock unlock = Object.FindObjectOfType<View.StageUnlock>();
			if (unlock != null && ((JButton)Scenes.Get(unlock, "tapAnywhereButton")).Interactable) GamePlay.Click(Scenes.Get(unlock, "tapAnywhereButton"));
			if (FTUEManager.IsActive()) GamePlay.CloseModals();
			return PlatformUi.OnScreen<FacebookSignInModal>() != null;
		}, 30, "the Facebook sign-in modal");

		FacebookSignInModal signIn = PlatformUi.Shown<FacebookSignInModal>();
		Assert.True(((GameObject)Scenes.Get(signIn, "phoneFriendConnectInfoSection")).activeSelf);
		PlatformUi.Click(signIn, "signInButton");
		Play.Frames(30);
		Assert.True(AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
	}
}
