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
		Tab<StoreView>();
		StoreMenuItemBase item = Object.FindObjectsOfType<StoreMenuItemBase>().First(i => Field<Model.Purchase>(i, "purchase").Reference == purchase);
		Click(Field<JButton>(item, "buyButton"));
		PurchaseConfirmationModal modal = TopModal<PurchaseConfirmationModal>();
		Assert.NotNull(modal);
		Click(Field<JButton>(modal, "purchaseButton"));
	}

	[Fact]
	public void BuyingGemsWithRealMoneyIsCancelledAndGrantsNothing()
	{
		Play.ToLobby();
		long gems = User.ItemCount("hard_currency");

		Buy("gems_medium");
		Play.Until(() => TopModal<ConfirmationModal>() != null, 5f, "the failed purchase's message");

		ConfirmationModal message = TopModal<ConfirmationModal>();
		Assert.Equal("The purchase could not be completed.", Field<Text>(message, "description").text);
		Assert.DoesNotContain(Modals, m => m.ModalObj is PurchaseConfirmationModal);
		Assert.Equal(gems, User.ItemCount("hard_currency"));
		Assert.Equal(0, PlayerStats.GetUserInstance().TotalSpent);
		Assert.False(Ads.InterstitialAdsDisabled);
	}

	[Fact]
	public void APaidPurchaseGrantsItsGemsAndEndsInterstitials()
	{
		Play.ToLobby();
		long gems = User.ItemCount("hard_currency");

		StoreStandIn.PayNextPurchaseForTest();
		Buy("gems_medium");
		Play.Until(() => !Modals.Any(m => m.ModalObj is PurchaseConfirmationModal), 10f, "the purchase to end");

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

		Assert.Equal(gems - 10, User.ItemCount("hard_currency"));
		Assert.Equal(coins + 1000, User.ItemCount("soft_currency"));
		Assert.Equal(0, PlayerStats.GetUserInstance().TotalSpent);
	}

	[Fact]
	public void CoinsCostingMoreGemsThanThePlayerHasOpenTheOutOfGemsModal()
	{
		Play.ToLobby();
		long gems = User.ItemCount("hard_currency"), coins = User.ItemCount("soft_currency");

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
		Reenter();
		GameObject button = Field<Utilities.PrefabInstantiator>(Object.FindObjectOfType<HomeView>(), "rewardedAdButtonInstantiator").InstantiatedObject;
		return button == null || !button.activeInHierarchy ? null : button.GetComponent<RewardedAdButton>();
	}

	[Fact]
	public void ARewardedAdForFreeCoinsGrantsTheCoins()
	{
		Play.ToLobby();
		RewardedAdButton button = FreeCoinsAdButton();
		long coins = User.ItemCount("soft_currency");

		Click(Field<JButton>(button, "actionButton"));

		Assert.Equal(coins + 50, User.ItemCount("soft_currency"));
		ItemClaimModal claim = TopModal<ItemClaimModal>();
		Assert.NotNull(claim);
	}

	[Fact]
	public void FreeCoinAdsStopAtThePeriodsLimit()
	{
		Play.ToLobby();
		RewardedAdButton button = FreeCoinsAdButton();
		long coins = User.ItemCount("soft_currency");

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
		Play.Until(() => PlayerStats.GetUserInstance().TotalSpent > 0, 10f, "the purchase");

		Assert.Null(FreeCoinsAdButton());
	}

	[Fact]
	public void WithNoAdToShowTheFreeCoinsButtonGrantsNothing()
	{
		MoPubBase.NoFill = true;
		try
		{
			Play.ToLobby();
			RewardedAdButton button = FreeCoinsAdButton();
			long coins = User.ItemCount("soft_currency");

			Click(Field<JButton>(button, "actionButton"));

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
		Command("MiniStoreOpenHardCurrency");
		MiniStoreView view = Object.FindObjectOfType<MiniStoreView>();
		Assert.NotNull(view);

		Assert.Equal(new[] { "gems_small", "gems_medium", "gems_large" },
			Object.FindObjectsOfType<StoreMenuItemListStyle>().Select(item => Field<Model.Purchase>(item, "purchase").Reference).ToArray());
		Assert.True(Field<MiniStoreController>(Current, "miniStoreController").Showing);

		Click(Field<JButton>(view, "closeButton"));
		Assert.False(view.gameObject.activeSelf);
		Assert.False(Field<MiniStoreController>(Current, "miniStoreController").Showing);
	}
}
