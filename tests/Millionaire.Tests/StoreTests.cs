/*
 * Drives the lobby's store as the player does and checks the currencies, TotalSpent, the ad flags
 * and which modals are open afterwards. Each test starts with a first session from Play.ToLobby,
 * or through a helper that calls it. Buy taps a store item and then its confirmation. A purchase
 * for money fails with a message unless StoreStandIn.PayNextPurchaseForTest is called just before
 * it. FreeCoinsAdButton, VipOffer and StarterPack reach a given lobby state through console
 * commands and Reenter before a test reads the view that state shows.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static LobbyPlay;

public class StoreTests
{
	// In the lobby's store tab, taps the item that sells the purchase, then the buy button of the confirmation modal.
	static void Buy(string purchase)
	{
		// The store tab is opened first so its item views are in the scene; First throws if no
		// item sells that purchase reference, which fails the test.
		Tab<StoreView>();
		StoreMenuItemBase item = Object.FindObjectsOfType<StoreMenuItemBase>().First(i => Field<Model.Purchase>(i, "purchase").Reference == purchase);
		Click(Field<JButton>(item, "buyButton"));
		Click(Field<JButton>(Opened<PurchaseConfirmationModal>(), "purchaseButton"));
	}

	[Fact]
	public void BuyingGemsWithRealMoneyIsCancelledAndGrantsNothing()
	{
		Play.ToLobby();
		// The count before the purchase, so the test checks that nothing was added, whatever a
		// first start grants.
		long gems = User.ItemCount("hard_currency");

		Buy("gems_medium");
		// Without PayNextPurchaseForTest this purchase fails, so the test waits, within a limit of
		// 5, for the failure's confirmation modal.
		Play.Until(() => TopModal<ConfirmationModal>() != null, 5f, "the failed purchase's message");

		ConfirmationModal message = TopModal<ConfirmationModal>();
		Assert.Equal("The purchase could not be completed.", Field<Text>(message, "description").text);
		// A failed purchase closes the purchase confirmation, adds no gems, leaves TotalSpent at 0
		// and keeps interstitials on.
		Assert.DoesNotContain(Modals, m => m.ModalObj is PurchaseConfirmationModal);
		Assert.Equal(gems, User.ItemCount("hard_currency"));
		Assert.Equal(0, PlayerStats.GetUserInstance().TotalSpent);
		Assert.False(Ads.InterstitialAdsDisabled);
	}

	[Fact]
	public void APaidPurchaseGrantsItsGemsAndEndsInterstitials()
	{
		Play.ToLobby();
		Command("ABAssign vip Control");
		long gems = User.ItemCount("hard_currency");

		// Only the next purchase is paid, so this is called right before Buy.
		StoreStandIn.PayNextPurchaseForTest();
		Buy("gems_medium");
		// The purchase has ended once no PurchaseConfirmationModal is among the open modals.
		Play.Until(() => !Modals.Any(m => m.ModalObj is PurchaseConfirmationModal), 10f, "the purchase to end");

		// gems_medium grants 60 gems and adds 499 to TotalSpent; a paid purchase also sets
		// InterstitialAdsDisabled and leaves no message open.
		Assert.Equal(gems + 60, User.ItemCount("hard_currency"));
		Assert.Equal(499, PlayerStats.GetUserInstance().TotalSpent);
		Assert.True(Ads.InterstitialAdsDisabled);
		Assert.Null(TopModal<ConfirmationModal>());
	}

	[Fact]
	public void CoinsBoughtWithGemsCostTheGemsAndGrantTheCoins()
	{
		Play.ToLobby();
		long gems = User.ItemCount("hard_currency"), coins = User.ItemCount("soft_currency");

		Buy("coins_small");
		Play.Until(() => !Modals.Any(m => m.ModalObj is PurchaseConfirmationModal), 10f, "the purchase to end");

		// coins_small costs 10 gems and grants 1000 coins; paid in gems, it adds nothing to
		// TotalSpent.
		Assert.Equal(gems - 10, User.ItemCount("hard_currency"));
		Assert.Equal(coins + 1000, User.ItemCount("soft_currency"));
		Assert.Equal(0, PlayerStats.GetUserInstance().TotalSpent);
		// the top bar shows them
		Play.Frames(180);
		// The 180 frames give the top bar time to show the new amounts, which are compared with
		// TextFormatter.Cash of the expected counts, not with raw numbers.
		TopBar bar = Object.FindObjectOfType<TopBar>();
		Assert.Equal(TextFormatter.Cash(coins + 1000), Field<Text>(bar, "softText").text);
		Assert.Equal(TextFormatter.Cash(gems - 10), Field<Text>(bar, "hardText").text);
	}

	[Fact]
	public void TheTopBarsGemsButtonOpensTheStoreAtItsGems()
	{
		Play.ToLobby();
		TopBar bar = Object.FindObjectOfType<TopBar>();
		// Checked before the tap, so the bar is known to show the current gems.
		Assert.Equal(TextFormatter.Cash(User.ItemCount("hard_currency")), Field<Text>(bar, "hardText").text);

		Click(Field<JButton>(bar, "hardStoreButton"));
		Play.Frames(10);

		LobbyPanelController panels = Field<LobbyPanelController>(Current, "lobbyPanels");
		Assert.IsType<StoreView>(panels.ActivePanel);
		// A normalizedPosition.y of 0.5, to 3 decimals, is the gems section, the same position the
		// out-of-gems modal leads to.
		Assert.Equal(0.5f, Field<ScrollRect>(panels.ActivePanel, "scrollRect").normalizedPosition.y, 3);
	}

	[Fact]
	public void CoinsCostingMoreGemsThanThePlayerHasOpenTheOutOfGemsModal()
	{
		Play.ToLobby();
		long gems = User.ItemCount("hard_currency"), coins = User.ItemCount("soft_currency");

		// coins_large costs more gems than a first start holds, so the purchase stops at the
		// out-of-gems modal and neither currency changes.
		Buy("coins_large");
		Play.Frames(10);

		Assert.NotNull(TopModal<OutOfCurrencyModal>());
		Assert.Equal(gems, User.ItemCount("hard_currency"));
		Assert.Equal(coins, User.ItemCount("soft_currency"));
	}

	// The free coins ad button of the lobby's home screen, shown to players from their fourth visit on (after three games).
	static RewardedAdButton FreeCoinsAdButton()
	{
		Command("PlayerStatsSetGameCount 3");
		// ad_theatre is put in Control because the theatre takes this button's place, as the ad
		// theatre test asserts.
		Command("ABAssign ad_theatre Control");
		Command("ABAssign giftbox_grind Control");
		// The home view is read only after Reenter, once the game count and the groups are set.
		Reenter();
		GameObject button = Field<Utilities.PrefabInstantiator>(Object.FindObjectOfType<HomeView>(), "rewardedAdButtonInstantiator").InstantiatedObject;
		// Null when no button was made or it is hidden; the paying-player test relies on this to
		// see that no ad is offered.
		return button == null || !button.activeInHierarchy ? null : button.GetComponent<RewardedAdButton>();
	}

	[Fact]
	public void ARewardedAdForFreeCoinsGrantsTheCoins()
	{
		Play.ToLobby();
		RewardedAdButton button = FreeCoinsAdButton();
		long coins = User.ItemCount("soft_currency");

		Click(Field<JButton>(button, "actionButton"));

		// One tap grants 50 coins at once and opens the item claim modal.
		Assert.Equal(coins + 50, User.ItemCount("soft_currency"));
		Assert.NotNull(TopModal<ItemClaimModal>());
	}

	[Fact]
	public void FreeCoinAdsStopAtThePeriodsLimit()
	{
		Play.ToLobby();
		RewardedAdButton button = FreeCoinsAdButton();
		long coins = User.ItemCount("soft_currency");

		// Four taps but three rewards: 3 × 50 = 150 coins, so the period allows three ads, and
		// after the third the cooldown clock shows.
		for (int i = 0; i < 4; i++) Click(Field<JButton>(button, "actionButton"));

		Assert.Equal(coins + 3 * 50, User.ItemCount("soft_currency"));
		Assert.True(Field<View.SimpleClock>(button, "adCooldownTimer").gameObject.activeSelf);
	}

	[Fact]
	public void APayingPlayerIsOfferedNoFreeCoinAds()
	{
		Play.ToLobby();
		StoreStandIn.PayNextPurchaseForTest();
		Buy("gems_small");
		// Any TotalSpent above 0 means the paid purchase went through.
		Play.Until(() => PlayerStats.GetUserInstance().TotalSpent > 0, 10f, "the purchase");

		Assert.Null(FreeCoinsAdButton());
	}

	[Fact]
	public void WithNoAdToShowTheFreeCoinsButtonGrantsNothing()
	{
		// NoFill is static and outlives this test, so the finally block resets it even when an
		// assertion fails.
		MoPubBase.NoFill = true;
		try
		{
			Play.ToLobby();
			RewardedAdButton button = FreeCoinsAdButton();
			long coins = User.ItemCount("soft_currency");

			Click(Field<JButton>(button, "actionButton"));

			// With no ad filled, the coins stay the same, no claim modal opens, and the button's
			// tooltip gives the reason.
			Assert.Equal(coins, User.ItemCount("soft_currency"));
			Assert.Null(TopModal<ItemClaimModal>());
			Assert.Equal("No videos available right now.", Field<Text>(Field<Tooltip>(button, "tooltip"), "tooltipText").text);
		}
		finally { MoPubBase.NoFill = false; }
	}

	[Fact]
	public void TheOutOfGemsModalTakesThePlayerToTheStoresGems()
	{
		Play.ToLobby();
		Buy("coins_large");
		OutOfCurrencyModal outOfGems = TopModal<OutOfCurrencyModal>();

		// The single tap both closes the out-of-gems modal and opens the store tab.
		Click(Field<JButton>(outOfGems, "storeButton"));

		LobbyPanelController panels = Field<LobbyPanelController>(Current, "lobbyPanels");
		Assert.IsType<StoreView>(panels.ActivePanel);
		Assert.DoesNotContain(Modals, m => m.ModalObj is OutOfCurrencyModal);
		// the gems come second of the three sections, halfway down
		Assert.Equal(0.5f, Field<ScrollRect>(panels.ActivePanel, "scrollRect").normalizedPosition.y, 3);
	}

	[Fact]
	public void TheMiniStoreListsACurrencysPurchasesUntilClosed()
	{
		Play.ToLobby();
		// The command opens the mini store for hard currency, so only the gem purchases are
		// listed.
		Command("MiniStoreOpenHardCurrency");
		MiniStoreView view = Object.FindObjectOfType<MiniStoreView>();
		Assert.NotNull(view);

		// Exactly these three references, in this order, are expected from the list items found.
		Assert.Equal(new[] { "gems_small", "gems_medium", "gems_large" },
			Object.FindObjectsOfType<StoreMenuItemListStyle>().Select(item => Field<Model.Purchase>(item, "purchase").Reference).ToArray());
		Assert.True(Field<MiniStoreController>(Current, "miniStoreController").Showing);

		Click(Field<JButton>(view, "closeButton"));
		// Closing hides the view's object and also clears the controller's Showing flag.
		Assert.False(view.gameObject.activeSelf);
		Assert.False(Field<MiniStoreController>(Current, "miniStoreController").Showing);
	}

	// A first start; the VIP banner of the store's offers section, where VIP is on sale: its upsell modal.
	static VipUpsellModal VipOffer()
	{
		Play.ToLobby();
		// Unlike the other assignments, no group is given; Reenter then rebuilds the lobby so the
		// store shows the VIP banner.
		Command("ABAssign vip");
		Reenter();
		Tab<StoreView>();
		Click(Field<JButton>(Object.FindObjectOfType<StoreSectionContentOffer>(), "vipBanner"));
		return Opened<VipUpsellModal>();
	}

	[Fact]
	public void VipBoughtWithRealMoneyIsCancelledAndGrantsNothing()
	{
		VipUpsellModal offer = VipOffer();

		Click(Field<JButton>(offer, "buyButton"));
		// Unpaid, the VIP purchase fails: a "Sorry!" confirmation replaces the upsell modal.
		Play.Until(() => TopModal<ConfirmationModal>() != null, 5f, "the failed purchase's message");

		Assert.Equal("Sorry!", Field<Text>(TopModal<ConfirmationModal>(), "title").text);
		Assert.DoesNotContain(Modals, m => m.ModalObj is VipUpsellModal);
		Assert.False(VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking());
		// Interstitials stay possible, unless the player's level is below
		// Ads.InterstitialAdMinLevel, so this holds at any level a first start has.
		Assert.True(Ads.EligibleForInterstitialAd || User.Level < Ads.InterstitialAdMinLevel);
		Assert.False(VIPBenefitsHelper.EligibleForRemoveAds);
	}

	[Fact]
	public void APaidVipPurchaseMakesThePlayerAVipWithItsPerks()
	{
		VipUpsellModal offer = VipOffer();

		StoreStandIn.PayNextPurchaseForTest();
		Click(Field<JButton>(offer, "buyButton"));
		Play.Until(() => TopModal<ConfirmationModal>() != null, 5f, "the VIP's welcome");

		Assert.Equal("Welcome, VIP!", Field<Text>(TopModal<ConfirmationModal>(), "title").text);
		Assert.True(VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking());
		// VIP ends between 29.9 and 30 days from SystemTime.Now; the remove-ads benefit applies
		// and the money pot's interval is 120 minutes.
		Assert.InRange((Model.PlayerVIPTracker.Instance.VipEndTime - SystemTime.Now).TotalDays, 29.9, 30);
		Assert.True(VIPBenefitsHelper.EligibleForRemoveAds);
		Assert.Equal(120, Model.MoneyPot.IntervalInMinutes);
		// back in the store, VIP is no longer on sale
		Click(Field<JButton[]>(TopModal<ConfirmationModal>(), "closeButtons")[0]);
		// Leaving the store tab and coming back makes the banner be read from a fresh visit after
		// VIP began.
		Tab<HomeView>();
		Tab<StoreView>();
		Assert.False(Field<JButton>(Object.FindObjectOfType<StoreSectionContentOffer>(), "vipBanner").gameObject.activeSelf);
	}

	[Fact]
	public void FromTheAdsLevelOnAGamesEndShowsAnInterstitialAdBeforeTheResults()
	{
		Play.ToLobby();
		Command("XPLevel 4");
		// After XPLevel 4 the player is exactly at the first level that gets interstitials.
		Assert.Equal(Ads.InterstitialAdMinLevel, User.Level);

		// a game past its versus phase (won at the fifth question), lost at the seventh
		GamePlay.StartFromLobby();
		GamePlay.ClimbTo(6);
		GamePlay.Answer(false);
		// The flag is ORed on every frame because the InterstitialAd scene passes before the
		// Results, and a single check at the end would miss it.
		bool interstitial = false;
		Play.Until(() =>
		{
			interstitial |= Play.Scene == "InterstitialAd";
			// Modals that open in the Game scene are closed so the game's end can go on to the
			// Results.
			if (Play.Scene == "Game" && GamePlay.Current != null) GamePlay.CloseModals();
			return Play.Scene == "Results";
		}, 30f, "the Results");

		Assert.True(interstitial);
	}

	// A first start; with offers on, coming into the lobby (with no modal open) shows the new offer: the starter pack's panel.
	static LTOPanel StarterPack()
	{
		Play.ToLobby();
		// The LTO modal opens by itself on entering the lobby, and its panel must hold the starter
		// pack.
		Assert.NotNull(TopModal<LTOModal>());
		LTOPanel panel = Object.FindObjectOfType<LTOPanel>();
		Assert.Equal("starter_pack", Field<Model.PlayerOffer>(panel, "playerOffer").OfferReference);
		return panel;
	}

	[Fact]
	public void TheOfferShownOnEnteringTheLobbyIsCancelledWhenBoughtAndStaysOn()
	{
		LTOPanel panel = StarterPack();
		long gems = User.ItemCount("hard_currency");

		Click(Field<JButton>(panel, "buyButton"));
		Play.Until(() => TopModal<ConfirmationModal>() != null, 5f, "the failed purchase's message");

		// An unpaid offer grants nothing and stays active, so after both modals close, the home
		// view's LTO button is still shown.
		Assert.Equal(gems, User.ItemCount("hard_currency"));
		Assert.True(OfferManager.HasActiveOffer);
		Click(Field<JButton[]>(TopModal<ConfirmationModal>(), "closeButtons")[0]);
		Click(Field<JButton[]>(TopModal<LTOModal>(), "closeButtons")[0]);
		Assert.True(Field<JButton>(Object.FindObjectOfType<HomeView>(), "lTOButton").gameObject.activeSelf);
	}

	[Fact]
	public void APaidOfferGrantsItsGemsAndEnds()
	{
		LTOPanel panel = StarterPack();
		long gems = User.ItemCount("hard_currency");

		StoreStandIn.PayNextPurchaseForTest();
		Click(Field<JButton>(panel, "buyButton"));
		// The test waits for the gems to arrive rather than for a modal; the starter pack grants
		// 60.
		Play.Until(() => User.ItemCount("hard_currency") > gems, 5f, "the offer's gems");

		Assert.Equal(gems + 60, User.ItemCount("hard_currency"));
		Assert.False(OfferManager.HasActiveOffer);
		// The 10 frames let the home view hide its LTO button once the offer has ended.
		Play.Frames(10);
		Assert.False(Field<JButton>(Object.FindObjectOfType<HomeView>(), "lTOButton").gameObject.activeSelf);
	}

	[Fact]
	public void TheAdTheatresVideosFillItsGoalsWhoseRewardsAreClaimed()
	{
		Play.ToLobby();
		// ad_theatre with no group, giftbox_grind in Control and level 9 bring in the theatre;
		// ForceCloseModals then clears the modals that open on re-entering.
		Command("ABAssign ad_theatre");
		Command("ABAssign giftbox_grind Control");
		Command("XPLevel 9");
		Reenter();
		Command("ForceCloseModals");
		GameObject theatreButton = Field<Utilities.PrefabInstantiator>(Object.FindObjectOfType<HomeView>(), "adTheatreButtonInstantiator").InstantiatedObject;
		Assert.False(Object.FindObjectOfType<RewardedAdButton>(), "the theatre takes the free coins ad's place");

		Click(theatreButton.GetComponent<JButton>());
		// The goal is found by its "Coins" description, and its claim button stays hidden until a
		// video fills the goal.
		AdTheatreGoalEntry coinsGoal = Object.FindObjectsOfType<AdTheatreGoalEntry>().First(e => Field<JText>(e, "description").TextComponent.text == "Coins");
		Assert.False(Field<JButton>(coinsGoal, "claimRewardButton").gameObject.activeSelf);
		long coins = User.ItemCount("soft_currency");
		Click(Field<JButton>(coinsGoal, "watchAdButton"));
		Play.Until(() => Field<JButton>(coinsGoal, "claimRewardButton").gameObject.activeInHierarchy, 5f, "the goal's claim button");
		// One watched video counts as progress 1 on the first active goal of the theatre's
		// placement.
		Assert.Equal(1, GoalPlacementStore.AdTheatreMetaPlacement.AssociatedPlayerGoals.WhereActive.First().Progress);
		Click(Field<JButton>(coinsGoal, "claimRewardButton"));

		// Claiming grants 150 coins, and the list drops to two entries once the claimed goal is
		// removed.
		Assert.Equal(coins + 150, User.ItemCount("soft_currency"));
		Play.Until(() => Object.FindObjectsOfType<AdTheatreGoalEntry>().Length == 2, 10f, "the claimed goal to go");
	}
}
