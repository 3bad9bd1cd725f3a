using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static LobbyPlay;

// What the shipped reference data brings a new player with no console command: the A/B tests' groups that bring a part of the
// game in, the gift box grind's box and the VIP benefits' targeted messages.
public class ShippedDataTests
{
	// The server assigns no test: the shipped settings put a first start in the groups of the offers and of VIP.
	[Fact]
	public void ANewPlayerIsShownTheOfferOnEnteringTheLobbyAndVipInTheStore()
	{
		Play.ToLobby();
		Assert.NotNull(TopModal<LTOModal>());
		GamePlay.CloseModals();

		Tab<StoreView>();
		Assert.True(Field<JButton>(Object.FindObjectOfType<StoreSectionContentOffer>(), "vipBanner").gameObject.activeInHierarchy);
	}

	[Fact]
	public void AFullGiftBoxGrindIsCollectedAsTheGrindBox()
	{
		Play.ToLobby();
		Assert.True(Model.GiftBoxGrind.GrindInProgress);
		Command("GiftboxGrindProgress stage_01 10");
		long coins = User.ItemCount("soft_currency"), gems = User.ItemCount("hard_currency");

		Command("GiftboxGrindCollect");
		Assert.Equal("grind", Field<string>(Field<BoxOpenView>(Current, "boxOpenView"), "giftBoxReference"));
		OpenBox();

		// its cards hold coins or gems; the next grind waits for its cooldown
		Assert.True(User.ItemCount("soft_currency") > coins || User.ItemCount("hard_currency") > gems);
		Assert.Equal(0, Model.GiftBoxGrind.ProgressMade);
		Assert.False(Model.GiftBoxGrind.GrindInProgress);
	}

	[Fact]
	public void AVipBenefitsTargetedMessageShowsItsTextsAndPrice()
	{
		Play.ToLobby();
		GamePlay.CloseModals();

		Command("VIPShowTargetedMessage BonusCoinsFromShop");
		Play.Frames(30);

		VipTargetedMessageModal message = Opened<VipTargetedMessageModal>();
		Assert.Equal("More coins with VIP", Field<Text>(message, "titleText").text);
		Assert.Equal("VIPs get 50% more coins from every coin purchase.", Field<Text>(message, "descriptionText").text);
		Assert.Equal("$9.99", Field<JButton>(message, "buyButton").Label.text);
	}
}
