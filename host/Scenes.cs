using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// What the Unity project's scenes and the Millionaire prefab hold: the host and the tests register them through here.
public static class Scenes
{
	static Action<string> s_Loaded;
	static readonly List<GameObject> s_Roots = new List<GameObject>();
	static readonly List<GameObject> s_Modals = new List<GameObject>();
	static GameObject s_Box;
	static GameObject s_RewardCard;
	static GameObject s_CardInfo;
	static GameObject s_ExpertMenuItem;
	static GameObject s_GiftBoxCell;

	// Registers the prefab, the assets and every scene; loaded (if given) hears each scene's name as it loads.
	public static void Register(Action<string> loaded = null)
	{
		s_Loaded = loaded;
		GameObject millionaire = new GameObject("Millionaire");
		millionaire.SetActive(false);
		millionaire.AddComponent<Millionaire>();
		// the icons of items, kept with the game across scenes
		millionaire.AddComponent<ItemIconHelper>();
		Resources.RegisterPrefab("Prefabs/Millionaire", millionaire);
		Resources.RegisterPrefab("BuildSettings", BuildSettingsAsset());

		// an expert's card: its portrait (one layer) in a frame
		GameObject expertItem = Prefab<View.ExpertItem>("ExpertItem");
		Set(expertItem, "images", new List<Image> { Child<Image>(expertItem.transform, "ImgPortrait") });
		GameObject expertMenuItem = Prefab<ExpertMenuItem>("ExpertMenuItem");
		Set(expertMenuItem, "expertInstantiator.prefab", expertItem);
		s_ExpertMenuItem = expertMenuItem;
		// a reward card (an expert's shows the expert), and a card drawn from a box: the card, and its animator beside the script that
		// passes on its clips' events (intro ends: 0, reveal ends: 1)
		s_RewardCard = Prefab<View.RewardCard>("RewardCard");
		Set(s_RewardCard, "expertInstantiator.prefab", expertItem);
		s_CardInfo = Prefab<RewardCardInfo>("RewardCardInfo");
		Set(s_CardInfo, "rewardCard.expertInstantiator.prefab", expertItem);
		AnimationEventCallBack cardEvents = (AnimationEventCallBack)Get(s_CardInfo.GetComponent<RewardCardInfo>(), "cardAnimatorCallBack");
		Animator cardAnimator = cardEvents.gameObject.AddComponent<Animator>();
		cardAnimator.runtimeAnimatorController = Clips(("CardIntro", 0.5f, "AnimationEvent", 0), ("CardReveal", 0.5f, "AnimationEvent", 1));
		Set(s_CardInfo.GetComponent<RewardCardInfo>(), "cardAnimator", cardAnimator);
		GameObject useExpertItem = Prefab<View.UseExpertModalItem>("UseExpertModalItem");
		Set(useExpertItem, "expertInstantiator.prefab", expertMenuItem);

		s_Modals.Clear();
		foreach (Type type in typeof(GenericModal).Assembly.GetTypes())
			if (typeof(GenericModal).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters) s_Modals.Add(Modal(type));
		// a themed event's info is the collection event's info modal under a prefab name of its own
		s_Modals.Add(Modal(typeof(CollectionEventInfoModal), "ThemedEventInfoModal"));
		Set(s_Modals.Find(m => m.GetComponent<UseExpertModal>()), "expertList.prefab", useExpertItem);
		Set(s_Modals.Find(m => m.GetComponent<ExpertAnswerModal>()), "expertInstantiator.prefab", expertMenuItem);
		Set(s_Modals.Find(m => m.GetComponent<ExpertModal>()), "expertFrameInstantiator.prefab", expertMenuItem);
		// the friend expert lifeline: a friend's card (up to five stars for the question's subject), and the panels shown when no friend
		// can be called
		GameObject friendExpertItem = Prefab<View.UseFriendExpertModalItem>("UseFriendExpertModalItem");
		List<GameObject> stars = new List<GameObject>();
		for (int star = 1; star <= 5; star++) stars.Add(Child<Image>(friendExpertItem.transform, "Star" + star).gameObject);
		Set(friendExpertItem, "filledStars", stars);
		GameObject friendExperts = s_Modals.Find(m => m.GetComponent<UseFriendExpertModal>());
		Set(friendExperts, "expertList.prefab", friendExpertItem);
		Hide(friendExperts.GetComponent<UseFriendExpertModal>(), "connectPanel", "invitePanel");
		// the VIP offer: its perks in two rows
		GameObject vipUpsell = s_Modals.Find(m => m.GetComponent<VipUpsellModal>());
		Set(vipUpsell, "benefitsRows", new List<Utilities.MultiPrefabInstantiator> { Child<Utilities.MultiPrefabInstantiator>(vipUpsell.transform, "Row1"), Child<Utilities.MultiPrefabInstantiator>(vipUpsell.transform, "Row2") });
		// the offers modal: its panels in a row
		object offers = Get(s_Modals.Find(m => m.GetComponent<LTOModal>()).GetComponent<LTOModal>(), "panelCarousel");
		Set(offers, "carouselLayoutGroup", ((Transform)Get(offers, "carouselTransform")).gameObject.AddComponent<HorizontalLayoutGroup>());
		// the daily calendar: a week of days
		GameObject calendar = s_Modals.Find(m => m.GetComponent<DailyCalendarModal>());
		List<DailyCalendarItem> days = new List<DailyCalendarItem>();
		for (int day = 1; day <= 7; day++) days.Add(Child<DailyCalendarItem>(calendar.transform, "Day" + day));
		Set(calendar, "calendarItems", days);
		// the level up modal: its continue button and the gem that flies to the top bar
		GameObject levelUp = s_Modals.Find(m => m.GetComponent<LevelUpModal>());
		Set(levelUp, "continueButtons", new[] { Child<JButton>(levelUp.transform, "ContinueButton") });
		Set(levelUp, "gemIcons", new[] { (RectTransform)Child<Image>(levelUp.transform, "GemIcon").transform });
		Set(levelUp, "watchAdButtonsInstantiators", new[] { Child<Utilities.PrefabInstantiator>(levelUp.transform, "WatchAdButton") });
		// a guided step's modal: its tap-anywhere button on a canvas of its own, above what the step highlights; its popup holds the host's
		// picture, name and words (the tap-anywhere note is placed apart)
		GameObject ftue = s_Modals.Find(m => m.GetComponent<FTUEModal>());
		((JButton)Get(ftue.GetComponent<FTUEModal>(), "fullScreenButton")).gameObject.AddComponent<Canvas>();
		Nest(ftue, "panel", "description", "descriptionLayoutElement", "nameText", "expertInstantiator", "gameHostInstantiator");
		// the audience's votes: a bar and a percentage per answer
		GameObject audience = s_Modals.Find(m => m.GetComponent<AskAudienceModal>());
		List<Slider> bars = new List<Slider>();
		List<Image> barImages = new List<Image>();
		List<Text> percentages = new List<Text>();
		foreach (string answer in new[] { "A", "B", "C", "D" })
		{
			bars.Add(Child<Slider>(audience.transform, "Bar" + answer));
			barImages.Add(Child<Image>(bars[bars.Count - 1], "Fill"));
			percentages.Add(Child<Text>(audience.transform, "Percentage" + answer));
		}
		Set(audience, "barSliders", bars);
		Set(audience, "barImages", barImages);
		Set(audience, "percentageText", percentages);
		GameObject loadingComponents = Prefab<LoadingComponents>("LoadingComponents");
		GameObject navigationBarCell = Prefab<NavigationBarCell>("NavigationBarCell");
		GameObject freeCoins = Prefab<View.FreeCoins>("FreeCoins");
		// a gift box: its art, and its animator, whose drop and open clips end telling the box's script
		s_Box = Prefab("Box", typeof(Box), typeof(GiftBoxAnimator), typeof(Animator));
		s_Box.GetComponent<Animator>().runtimeAnimatorController = Clips(("DropTrigger", 0.5f, "AnimationFinished", 0), ("OpenTrigger", 0.5f, "AnimationFinished", 0));
		Set(s_Box.GetComponent<GiftBoxAnimator>(), "boxAnimator", s_Box.GetComponent<Animator>());
		Set(freeCoins, "boxInstantiator.prefab", s_Box);
		// the gift box grind's banner (on the home screen and in its info modal): its box
		GameObject grindBanner = Prefab<View.GiftBoxGrindBanner>("GiftBoxGrindBanner");
		Set(grindBanner, "boxInstantiator.prefab", s_Box);
		Set(s_Modals.Find(m => m.GetComponent<GiftBoxGrindInfoModal>()), "giftBoxGrindBannerInstantiator.prefab", grindBanner);
		// the offer to upgrade a box won: the two boxes, and the animator (on the script that passes on its clip's event) that drops the
		// better box in and ends telling it
		GameObject upgrade = s_Modals.Find(m => m.GetComponent<GiftboxUpgradeModal>());
		Set(upgrade, "curGiftboxInstantiator.prefab", s_Box);
		Set(upgrade, "upgradeGiftboxInstantiator.prefab", s_Box);
		Component upgradeEvents = (Component)Get(upgrade.GetComponent<GiftboxUpgradeModal>(), "contentAnimator");
		Animator upgradeAnimator = upgradeEvents.gameObject.AddComponent<Animator>();
		upgradeAnimator.runtimeAnimatorController = Clips(("DropAndSlide", 0.5f, "AnimationComplete", 0));
		Set(upgradeEvents, "contentAnimator", upgradeAnimator);
		GameObject outOfCurrency = s_Modals.Find(m => m.GetComponent<OutOfCurrencyModal>());
		Set(outOfCurrency, "freeGiftBoxPanelInstantiator.prefab", freeCoins);
		// the out of currency modal's sections: the time until the free box, the currency's icon, the free box
		Nest(outOfCurrency, "timerContainer", "replenishText", "replenishItemTimer");
		Nest(outOfCurrency, "iconContainer", "iconInstantiator");
		Nest(outOfCurrency, "freeGiftBoxContainer", "freeGiftBoxPanelInstantiator");
		// an expert's modal: the upgrade's coins in the cost section, the cooldown's timer, rush (its gems on it) and ad buttons in the timer section
		GameObject expertModal = s_Modals.Find(m => m.GetComponent<ExpertModal>());
		Nest(expertModal, "costSectionContentContainer", "upgradeSoftCurrencyCostText");
		Nest(expertModal, "timerSection", "timer", "rushButton", "watchAdButton");
		Nest(expertModal, "rushButton", "rushCostText");
		// a gift box cell: the time to unlock on its locked panel, the gems to rush on its complete panel
		s_GiftBoxCell = Prefab<View.GiftBoxCell>("GiftBoxCell");
		Nest(s_GiftBoxCell, "lockedPanel", "timeText");
		Nest(s_GiftBoxCell, "completePanel", "completeCostText");
		// the icons of gift boxes and experts are a box and an expert's card (other items' art is absent)
		PrefabDictionary icons = (PrefabDictionary)Get(millionaire.GetComponent<ItemIconHelper>(), "itemIconsDictionary");
		Entry(icons, "box", s_Box);
		Entry(icons, "expert", expertMenuItem);
		// an event's points: the event's icon
		Entry(icons, "eventicon", Prefab("EventIcon", typeof(Image)));
		GameObject home = Panel<HomeView>("Home", "lobby.tab.home", "home_tab");
		Set(home, "freeGiftBoxPanelInstantiator.prefab", freeCoins);
		Set(home, "giftboxGrindBannerInstantiator.prefab", grindBanner);
		Set(home, "giftBoxCellContainer.cellInstantiator.prefab", s_GiftBoxCell);
		// the stage mastery count in its section
		Nest(home, "stageMasterySection", "stageMasteryText");
		Fill((PrefabDictionary)Get(home.GetComponent<HomeView>(), "subViewInstantiator.prefabDictionary"), LeaderboardView(), StageView(expertMenuItem), EventView(), MailboxView(), AdTheatreView(), StageUnlockView());
		GameObject customization = Panel<CustomizationView>("Customization", "lobby.tab.customization", "customization_tab");
		Tabs(Get(customization.GetComponent<CustomizationView>(), "cosmeticItemPanels"), 0, navigationBarCell,
			Panel<CosmeticItemsPanel>("Accessory", "customizationpanel.accessory", "customize_accessory_tab"),
			Panel<CosmeticItemsPanel>("Frame", "customizationpanel.frame", "customize_frame_tab"),
			Panel<CosmeticItemsPanel>("Pattern", "customizationpanel.pattern", "customize_pattern_tab"));
		GameObject experts = Panel<ExpertView>("Experts", "lobby.tab.experts", "experts_tab");
		Set(experts, "expertSectionPrefab.expertListInstantiator.prefab", expertMenuItem);
		Set(experts, "expertSectionPrefab.legendaryExpertInstantiator.prefab", expertMenuItem);
		GameObject[] lobbyPanels =
		{
			StorePanel(),
			experts,
			home,
			Panel<GachaView>("Gacha", "lobby.tab.gacha", "gacha_tab"),
			customization,
			Panel<LobbyEventView>("Events", "lobby.tab.events", "events_tab"),
		};

		Scene("Splash", () =>
		{
			// the view is made before the controller, so that it has started when the controller's Start shows a state
			GameObject view = new GameObject("SplashView");
			view.SetActive(false);
			SplashView splashView = view.AddComponent<SplashView>();
			Set(splashView, "loadingComponentsInstantiator.prefab", loadingComponents);
			SplashController splash = Canvas<SplashController>();
			Object.DestroyImmediate(((Component)Get(splash, "splashView")).gameObject);
			view.transform.SetParent(splash.transform, false);
			view.SetActive(true);
			Set(splash, "splashView", splashView);
			GameObject sony = Root("SonyDataCollection");
			sony.AddComponent<Sony.EventStore>();
			sony.AddComponent<Sony.DataCollection>();
		});
		Scene("Lobby", () =>
		{
			LobbyController lobby = Canvas<LobbyController>();
			Tabs(Get(lobby, "lobbyPanels"), 2, navigationBarCell, lobbyPanels);
			Hide(lobby, "miniStoreController.view");
			// rewards granted outside a box (goals, the calendar, the console) show the same cards as a box
			Set(lobby, "obtainRewardsView.rewardCardInfoInstantiator.prefab", s_CardInfo);
			TopBar();
		});
		Scene("Game", () =>
		{
			GameController game = Canvas<GameController>();
			List<ProgressController> progress = (List<ProgressController>)Get(game, "progressControllers");
			progress.Add(Child<PvPProgressController>(game, "PvPProgressController"));
			progress.Add(Child<TargetBlasterProgressController>(game, "TargetBlasterProgressController"));
			object question = Get(game, "questionController.view");
			Lifelines(question, "powerup_fifty_fifty", "powerup_audience", "powerup_question_swap", "powerup_expert", "powerup_friend_expert");
			foreach (string answer in new[] { "answerA", "answerB", "answerC", "answerD" }) Set(question, answer + ".expertInstantiator.prefab", expertMenuItem);
			// an answer's percentage (the audience's, or the cheat's mark): its picture and text in it, shown and hidden with it
			foreach (string answer in new[] { "answerA", "answerB", "answerC", "answerD" }) Nest(Get(question, answer), "percentage", "percentageImage", "percentageText");
			Lifelines(Get(progress[0], "view"), "powerup_milestone_maker");
			// the game shows one sub view at a time
			Hide(game, "matchmakingController.view", "questionController.view", "miniStoreController.view");
			Hide(progress[0], "view.phaseResultPanel", "view.tapToContinueButton");
			// the opponent's name in the opponent's part of the ladder
			Nest(progress[0], "view.opponentContainer", "view.opponentNameText");
			// a phase's result: the box won and the close button on its panel
			Nest(progress[0], "view.phaseResultPanel", "view.phaseResultRewardInstantiator", "view.phaseResultCloseButton");
			progress.ForEach(controller => Hide(controller, "view"));
			TopBar();
		});
		Scene("Results", () =>
		{
			ResultsController results = Canvas<ResultsController>();
			Hide(results, "miniStoreController.view");
			Set(results, "view.giftBoxCells.cellInstantiator.prefab", s_GiftBoxCell);
			// each reward won in its part of the rewards' layout: the box, the coins, the XP and the event's points (with their ad buttons);
			// the cost of another game on its button
			object view = Get(results, "view");
			Nest(view, "rewardsLayout.rewardBoxInstantiatorContainer", "rewardBoxInstantiator");
			Nest(view, "rewardsLayout.softCurrencyContainer", "softCurrencyText", "coinsAdButton");
			Nest(view, "rewardsLayout.xpContainer", "xpText", "xpAdButton");
			Nest(view, "rewardsLayout.eventPointsContainer", "eventPointsText", "eventPointsAdButton");
			Nest(view, "playAgainButton", "playAgainCostText");
			Set(results, "obtainRewardsView.rewardCardInfoInstantiator.prefab", s_CardInfo);
			TopBar();
		});
		Action loader = () => Set(Canvas<LoaderView>(), "loadingComponentsInstantiator.prefab", loadingComponents);
		Scene("Loader", loader);
		Scene("InterstitialAd", () => Canvas<InterstitialAdView>());
		Scene("PvPLoader", loader);
		Scene("ForceUpdate", () => Canvas<ForceUpdateController>());
		Scene("ForceRestart", () => Canvas<ForceRestartView>());
	}

	// A child object of a scene object, holding a component of the scene.
	static T Child<T>(Component parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.AddComponent<T>();
	}

	// A view's power-up buttons, one per power-up.
	static void Lifelines(object view, params string[] powerUps)
	{
		List<View.PowerUpButton> buttons = (List<View.PowerUpButton>)Get(view, "powerUpButtons");
		foreach (string powerUp in powerUps)
		{
			View.PowerUpButton button = Child<View.PowerUpButton>((Component)view, powerUp);
			Set(button, "powerupReference", powerUp);
			buttons.Add(button);
		}
	}

	// The currency bar over a scene, on its own canvas.
	static void TopBar()
	{
		TopBar bar = Canvas<TopBar>();
		Set(bar, "topBarCanvas", bar.GetComponent<Canvas>());
	}

	static void Scene(string name, Action build)
	{
		SceneManager.RegisterScene(name, () =>
		{
			if (s_Loaded != null) s_Loaded(name);
			s_Roots.Clear();
			build();
			// the scene's data is in place: its objects wake
			foreach (GameObject root in s_Roots) root.SetActive(true);
		});
	}

	// A NavigationPanelController's tabs: the panel prefabs in order, the one shown first, the prefab of a cell of its bar.
	static void Tabs(object controller, int initialIndex, GameObject cell, params GameObject[] panels)
	{
		Set(controller, "initialPanelIndex", initialIndex);
		Fill((PrefabDictionary)Get(controller, "panelPrefabs"), panels);
		Set(controller, "navigationBar.navBarCellPrefab", cell);
	}

	// A lobby tab: its panel prefab with the name, title and logging name the prefab's data gives it.
	static GameObject Panel<T>(string name, string titleKey, string uiEventName) where T : NavigationPanel
	{
		GameObject prefab = Prefab<T>(name);
		T panel = prefab.GetComponent<T>();
		Set(panel, "panelName", name);
		Set(panel, "panelNameTranslationKey", titleKey);
		Set(panel, "uiEventName", uiEventName);
		// hidden until its tab is selected
		prefab.SetActive(false);
		return prefab;
	}

	// The home screen's leaderboards: two tabs, the weekly coins leaderboard and the player's league.
	static GameObject LeaderboardView()
	{
		GameObject prefab = Prefab<View.LeaderboardView>("LeaderboardView");
		Type dataType = typeof(View.LeaderboardView).GetNestedType("LeaderboardData", BindingFlags.NonPublic);
		Array leaderboards = Array.CreateInstance(dataType, 2);
		string[] references = { "weekly_coins", "league_weekly" };
		View.LeaderboardView.LeaderboardType[] types = { View.LeaderboardView.LeaderboardType.Default, View.LeaderboardView.LeaderboardType.League };
		for (int i = 0; i < references.Length; i++)
		{
			object data = Activator.CreateInstance(dataType);
			Set(data, "Reference", references[i]);
			Set(data, "Type", types[i]);
			Set(data, "Button", Child<View.TabButton>(prefab.transform, types[i] + "Tab"));
			leaderboards.SetValue(data, i);
		}
		Set(prefab, "leaderboards", leaderboards);
		return prefab;
	}

	// The home screen's stage carousel: its items laid out in a row; the stage's experts as expert cards.
	static GameObject StageView(GameObject expertMenuItem)
	{
		GameObject prefab = Prefab<StageView>("StageView");
		foreach (string instantiator in new[] { "legendaryExpertInstantiator", "collectExpertsView.expertMenuItemInstantiator", "collectExpertsView.legendaryExpertInstantiator" })
			Set(prefab, instantiator + ".prefab", expertMenuItem);
		object carousel = Get(prefab.GetComponent<StageView>(), "stageCarousel");
		Set(carousel, "carouselLayoutGroup", ((Transform)Get(carousel, "carouselTransform")).gameObject.AddComponent<HorizontalLayoutGroup>());
		// it grows in as it shows a stage (an opened stage's unlock waits for it)
		((List<TweenAnimationItem>)Get(prefab.GetComponent<StageView>(), "animator.enterItemList")).Add(new TweenAnimationItem(prefab, TweenAnimator.AnimationTypes.ScaleUp, LeanTweenType.linear, null, 0.5f, 0f, null, Vector3.zero, Vector3.one));
		// the cost to play on the play button; the reward, its box, the event's points and the legendary expert in the info section; the
		// unlock level (and reward) in the locked sections; the mastery stars' button and progress in their section
		Nest(prefab, "playButton", "costCurrencyText");
		Nest(prefab, "stageInfoSection", "currencyRewardText", "boxInstantiator", "eventPointsRewardSection", "expertSection");
		Nest(prefab, "eventPointsRewardSection", "eventPointRewardText", "eventPointsIcon");
		Nest(prefab, "expertSection", "legendaryExpertInstantiator", "unlockedExpertCount");
		Nest(prefab, "lockedSectionsContainer", "lockedSectionNoReward", "lockedSectionWithReward");
		Nest(prefab, "lockedSectionNoReward", "lockedLevelTextNoReward");
		Nest(prefab, "lockedSectionWithReward", "lockedLevelTextWithReward", "lockedSectionStageRewardDisplay");
		Nest(prefab, "stageMasteryView.starsSection", "stageMasteryView.popupButton", "stageMasteryView.progressBar", "stageMasteryView.popup");
		Nest(prefab, "stageMasteryView.popup", "stageMasteryView.popupText");
		// the popups over it: the stage's experts (the legendary expert's card opens it) and the mastery stars' note
		StageView view = prefab.GetComponent<StageView>();
		Set(view, "popups", new List<GameObject> { ((Component)Get(view, "collectExpertsView")).gameObject, (GameObject)Get(view, "stageMasteryView.popup") });
		return prefab;
	}

	// The home screen's note of a stage the player's level opened: it grows in, then a tap closes it.
	static GameObject StageUnlockView()
	{
		GameObject prefab = Prefab<View.StageUnlock>("StageUnlock");
		TweenAnimator animator = (TweenAnimator)Get(prefab.GetComponent<View.StageUnlock>(), "animator");
		((List<TweenAnimationItem>)Get(animator, "enterItemList")).Add(new TweenAnimationItem(prefab, TweenAnimator.AnimationTypes.ScaleUp, LeanTweenType.linear, null, 0.5f, 0f, null, Vector3.zero, Vector3.one));
		return prefab;
	}

	// The lobby's store: the offers section shows the offers' banners, the currency sections the purchases of their currency.
	static GameObject StorePanel()
	{
		GameObject prefab = Panel<StoreView>("Store", "lobby.tab.store", "store_tab");
		StoreView store = prefab.GetComponent<StoreView>();
		Set(store, "offerSection.storeSectionContent", Child<StoreSectionContentOffer>((Component)Get(store, "offerSection"), "Offers"));
		foreach (string section in new[] { "hardCurrencySection", "softCurrencySection" })
			Set(store, section + ".storeSectionContent", Child<StoreSectionContentCurrency>((Component)Get(store, section), "Purchases"));
		return prefab;
	}

	// The home screen's event page, with the panels of the event kinds under the names the events' data give them.
	static GameObject EventView()
	{
		GameObject prefab = Prefab<EventView>("EventView");
		// a collection event's path: one page of the carousel per bucket of reward tiers (one here)
		GameObject collection = Prefab<CollectionEventPanel>("CollectionEventPanel");
		object carousel = Get(collection.GetComponent<CollectionEventPanel>(), "carousel");
		Transform pages = (Transform)Get(carousel, "carouselTransform");
		Utilities.SplinePointGrid path = Child<Utilities.SplinePointGrid>(pages, "Path");
		Set(carousel, "carouselLayoutGroup", pages.gameObject.AddComponent<HorizontalLayoutGroup>());
		Set(carousel, "carouselItems", new List<GameObject> { path.gameObject });
		Set(collection, "grids", new[] { path });
		// a tug of war: the team's players and the rewards by rank
		GameObject tugOfWar = Prefab<TugOfWarEventPanel>("TugOfWarEventPanel");
		Set(tugOfWar, "userSection.prefab", Prefab<TugOfWarUserList>("TugOfWarUserList"));
		// a finigacha event: its machine
		GameObject finigacha = Prefab<FinigachaEventPanel>("FinigachaEventPanel");
		GameObject machine = Prefab<FinigachaMachineView>("FinigachaMachineView");
		Set(finigacha, "finigachaMachineViewInstantiator.prefab", machine);
		// its capsules: the animator, beside the script that passes on its clip's event, whose becoming claimed clip ends telling it
		GameObject capsule = Prefab<FinigachaViewCapsule>("FinigachaViewCapsule");
		Component capsuleEvents = (Component)Get(capsule.GetComponent<FinigachaViewCapsule>(), "animator");
		Animator capsuleAnimator = capsuleEvents.gameObject.AddComponent<Animator>();
		capsuleAnimator.runtimeAnimatorController = Clips(("BecomeClaimedTrigger", 0.5f, "OnBecomeClaimedComplete", 0));
		Set(capsuleEvents, "animator", capsuleAnimator);
		Set(machine, "featuredItemsList.prefab", capsule);
		// a shop event: its items on shelves of three
		GameObject shop = Prefab<ShopEventPanel>("ShopEventPanel");
		Set(shop, "shopItemInstantiator.prefab", Prefab<View.ShopEventItem>("ShopEventItem"));
		Set(shop, "shelfInstantiator.prefab", Prefab("ShopEventShelf"));
		Set(shop, "shopItemLayoutColumns", 3);
		// an expert event: the expert's card and subjects
		GameObject expert = Prefab<ExpertEventPanel>("ExpertEventPanel");
		Set(expert, "expertFrameInstantiator.prefab", s_ExpertMenuItem);
		Set(expert, "subjectSliderInstantiator.prefab", Prefab<View.ExpertSubjectDisplay>("ExpertSubjectDisplay"));
		Set(expert, "cardInstantiator.prefab", Prefab("ExpertEventCard"));
		// a bonus drop event's page: a shop of the boxes it affects
		GameObject bonusDropShop = Prefab<EventPanelMiniGachaView>("bonus_drop_shop");
		Fill((PrefabDictionary)Get(prefab.GetComponent<EventView>(), "eventSpecificPrefabs"), collection, Prefab<CollectionPathNode>("collection_path_node"), Prefab<BasicEventPanel>("BasicEventPanel"), tugOfWar, finigacha, shop, expert,
			Prefab<RivalEventPanel>("RivalEventPanel"), Prefab<ThemedEventPanel>("ThemedEventPanel"), Prefab<BonusDropEventPanel>("BonusDropEventPanel"), bonusDropShop);
		return prefab;
	}

	// An animator controller: the events that the clips the triggers start send, at their times into the clips.
	static RuntimeAnimatorController Clips(params (string trigger, float time, string function, int parameter)[] events)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		foreach (var e in events) controller.AddEvent(e.trigger, e.time, e.function, e.parameter);
		return controller;
	}

	// The view that opens gift boxes: the box, the card drawn, the summary's cards, and the note on the way to a stage's legendary
	// expert (its animator, on it, counts the stage's experts up mid-clip and ends telling it).
	static void BoxOpenView(object view)
	{
		Set(view, "boxContainer.prefab", s_Box);
		Set(view, "rewardCardInfoInstantiator.prefab", s_CardInfo);
		Set(view, "summaryRewardCardInstantiator.prefab", s_RewardCard);
		Component legendary = (Component)Get(view, "legendaryExpertNotification");
		Set(legendary, "expertInstantiator.prefab", s_ExpertMenuItem);
		Animator animator = legendary.gameObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = Clips(("NotificationPopupTrigger", 0.5f, "TweenOwnedStageExperts", 0), ("NotificationPopupTrigger", 1.5f, "AnimationComplete", 0));
		Set(legendary, "animator", animator);
	}

	// The view that shows an expert unlocked or upgraded: the expert's card, and its animator, on it, whose entering clips end telling it.
	static void ExpertUpgradeView(Component view)
	{
		Set(view, "expertMenuItemInstantiator.prefab", s_ExpertMenuItem);
		Animator animator = view.gameObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = Clips(("EnterTrigger", 1f, "OnDoneAnimationEnter", 0), ("UnlockTrigger", 1f, "OnDoneAnimationEnter", 0),
			("LegendaryEnterTrigger", 1f, "OnDoneAnimationEnter", 0));
		Set(view, "animator", animator);
	}

	// The home screen's mailbox: the prefab of each kind of message.
	static GameObject MailboxView()
	{
		GameObject prefab = Prefab<MailboxView>("MailboxView");
		PrefabDictionary messages = (PrefabDictionary)Get(prefab.GetComponent<MailboxView>(), "scrollList.prefabDictionary");
		Entry(messages, "AdminGrantItemMessage", Prefab<View.ItemGrantMailboxMessage>("AdminGrantItemMessage"));
		Entry(messages, "LeaderboardRewardMessage", Prefab<View.LeaderboardMailboxMessage>("LeaderboardRewardMessage"));
		Entry(messages, "FacebookMessage", Prefab<View.FacebookMailboxMessage>("FacebookMessage"));
		Entry(messages, "TugOfWarResultMessage", Prefab<View.TugOfWarMailboxMessage>("TugOfWarResultMessage"));
		return prefab;
	}

	// The home screen's ad theatre: the view and, beside it, its controller.
	static GameObject AdTheatreView()
	{
		GameObject prefab = Prefab("AdTheatreView", typeof(View.AdTheatreView), typeof(View.AdTheatreViewController));
		Set(prefab.GetComponent<View.AdTheatreViewController>(), "viewInstance", prefab.GetComponent<View.AdTheatreView>());
		return prefab;
	}

	// A PrefabDictionary's entry under a key of its own.
	static void Entry(PrefabDictionary dictionary, string key, GameObject prefab)
	{
		object entry = Activator.CreateInstance(typeof(PrefabDictionary).GetNestedType("Entry", BindingFlags.NonPublic), true);
		Set(entry, "Key", key);
		Set(entry, "Prefab", prefab);
		((IList)Get(dictionary, "entries")).Add(entry);
	}

	// A PrefabDictionary's entries, keyed by the prefabs' names.
	static void Fill(PrefabDictionary dictionary, params GameObject[] prefabs)
	{
		foreach (GameObject prefab in prefabs) Entry(dictionary, prefab.name, prefab);
	}

	// Resources/BuildSettings.asset: one environment, active, whose server is this machine (answered in-process by the server stand-in).
	static BuildSettings BuildSettingsAsset()
	{
		Model.Environment local = new Model.Environment
		{
			Active = true,
			Name = "local",
			Host = "http://localhost",
			Port = 80,
			AdjustEnvironment = com.adjust.sdk.AdjustEnvironment.Sandbox,
			SonyEnvironment = Sony.DataCollection.STAGE.DEV,
			AnalogApiKey = "local",
			AnalogEndpoint = "http://localhost/analog",
			ScrubUrl = "http://localhost/scrub",
		};
		BuildSettings asset = ScriptableObject.CreateInstance<BuildSettings>();
		asset.name = "BuildSettings";
		Set(asset, "environments", new List<Model.Environment> { local });
		return asset;
	}

	// A prefab the scenes refer to (an asset: never awake itself; Instantiate makes live copies).
	static GameObject Prefab<T>(string name) where T : Component
	{
		return Prefab(name, typeof(T));
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = new GameObject(name);
		prefab.SetActive(false);
		foreach (Type component in components) prefab.AddComponent(component);
		Resources.RegisterPrefab("Prefabs/Host/" + name, prefab);
		return prefab;
	}

	// Objects of a prefab that its data holds inside a section (shown and hidden with it), by their paths of fields.
	static void Nest(object owner, string section, params string[] paths)
	{
		if (owner is GameObject go) owner = go.GetComponents<MonoBehaviour>()[0];
		object parent = Get(owner, section);
		foreach (string path in paths)
		{
			object child = Get(owner, path);
			(child as GameObject ?? ((Component)child).gameObject).transform.SetParent((parent as GameObject ?? ((Component)parent).gameObject).transform, false);
		}
	}

	// Objects of a scene that start hidden (the code shows them), by their paths of fields.
	static void Hide(object owner, params string[] paths)
	{
		foreach (string path in paths)
		{
			object target = Get(owner, path);
			(target as GameObject ?? ((Component)target).gameObject).SetActive(false);
		}
	}

	// A serialized field's value, as the scene data holds it, at the end of a path of fields ("a.b.c"); the tests read scene objects with it too.
	public static object Get(object target, string path)
	{
		foreach (string field in path.Split('.')) target = Field(target, field).GetValue(target);
		return target;
	}

	// Sets a serialized private field, as the scene or asset data does, at the end of a path of fields ("a.b.c") from an object
	// or from a prefab's or scene object's component.
	static void Set(object owner, string path, object value)
	{
		if (owner is GameObject go) owner = go.GetComponents<MonoBehaviour>()[0];
		int last = path.LastIndexOf('.');
		if (last >= 0) owner = Get(owner, path.Remove(last));
		Field(owner, path.Substring(last + 1)).SetValue(owner, value);
	}

	static FieldInfo Field(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	// A root object of the scene being built, inactive until the scene's data is set.
	static GameObject Root(string name)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		s_Roots.Add(root);
		return root;
	}

	// A scene's root: a canvas scaled to the device, holding a controller whose views are its children.
	static T Canvas<T>() where T : MonoBehaviour
	{
		GameObject root = Root(typeof(T).Name);
		root.AddComponent<Canvas>();
		root.AddComponent<CanvasScaler>();
		root.AddComponent<CanvasMatchScaleUpdater>();
		T controller = root.AddComponent<T>();
		if (controller is BaseController)
		{
			// overlays and views the controller shows when needed start hidden
			Hide(controller, "fullScreenOverlay", "quitOverlay", "boxOpenView", "expertUpgradeView");
			BoxOpenView(Get(controller, "boxOpenView"));
			ExpertUpgradeView((Component)Get(controller, "expertUpgradeView"));
			object modals = controller.GetType().GetProperty("BaseModalsHandler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
			Fill((PrefabDictionary)Get(modals, "modalInstantiator.prefabDictionary"), s_Modals.ToArray());
		}
		return controller;
	}

	// A modal's prefab: the modal and its close button (its own where it has one; the level up modal and a guided step's have none: the
	// continue button and the tap-anywhere button move them on).
	static GameObject Modal(Type type, string name = null)
	{
		GameObject prefab = Prefab(name ?? type.ToString(), type);
		if (type == typeof(LevelUpModal) || type == typeof(FTUEModal))
		{
			Set(prefab.GetComponent(type), "closeButtons", new JButton[0]);
			return prefab;
		}
		FieldInfo field = type.GetField("closeButton", BindingFlags.Instance | BindingFlags.NonPublic);
		object own = field == null ? null : field.GetValue(prefab.GetComponent(type));
		JButton close = own as JButton ?? (own is GameObject button ? button.AddComponent<JButton>() : Child<JButton>(prefab.transform, "CloseButton"));
		Set(prefab.GetComponent(type), "closeButtons", new[] { close });
		return prefab;
	}
}
