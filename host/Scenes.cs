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

	// Registers the prefab, the assets and every scene; loaded (if given) hears each scene's name as it loads.
	public static void Register(Action<string> loaded = null)
	{
		s_Loaded = loaded;
		GameObject millionaire = new GameObject("Millionaire");
		millionaire.SetActive(false);
		millionaire.AddComponent<Millionaire>();
		Resources.RegisterPrefab("Prefabs/Millionaire", millionaire);
		Resources.RegisterPrefab("BuildSettings", BuildSettingsAsset());

		// an expert's card: its portrait (one layer) in a frame
		GameObject expertItem = Prefab<View.ExpertItem>("ExpertItem");
		Link(expertItem, "images", new List<Image> { Child<Image>(expertItem.transform, "ImgPortrait") });
		GameObject expertMenuItem = Prefab<ExpertMenuItem>("ExpertMenuItem");
		Link(expertMenuItem, "expertInstantiator.prefab", expertItem);
		GameObject useExpertItem = Prefab<View.UseExpertModalItem>("UseExpertModalItem");
		Link(useExpertItem, "expertInstantiator.prefab", expertMenuItem);

		s_Modals.Clear();
		foreach (Type type in typeof(GenericModal).Assembly.GetTypes())
			if (typeof(GenericModal).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters) s_Modals.Add(Modal(type));
		Link(s_Modals.Find(m => m.GetComponent<UseExpertModal>()), "expertList.prefab", useExpertItem);
		Link(s_Modals.Find(m => m.GetComponent<ExpertAnswerModal>()), "expertInstantiator.prefab", expertMenuItem);
		GameObject loadingComponents = Prefab<LoadingComponents>("LoadingComponents");
		GameObject navigationBarCell = Prefab<NavigationBarCell>("NavigationBarCell");
		GameObject freeCoins = Prefab<View.FreeCoins>("FreeCoins");
		Link(freeCoins, "boxInstantiator.prefab", Prefab("Box", typeof(Box), typeof(GiftBoxAnimator)));
		GameObject home = Panel<HomeView>("Home", "lobby.tab.home", "home_tab");
		Link(home, "freeGiftBoxPanelInstantiator.prefab", freeCoins);
		Fill((PrefabDictionary)Get(Get(home.GetComponent<HomeView>(), "subViewInstantiator"), "prefabDictionary"), LeaderboardView());
		GameObject customization = Panel<CustomizationView>("Customization", "lobby.tab.customization", "customization_tab");
		Tabs(Get(customization.GetComponent<CustomizationView>(), "cosmeticItemPanels"), 0, navigationBarCell,
			Panel<CosmeticItemsPanel>("Accessory", "customizationpanel.accessory", "customize_accessory_tab"),
			Panel<CosmeticItemsPanel>("Frame", "customizationpanel.frame", "customize_frame_tab"),
			Panel<CosmeticItemsPanel>("Pattern", "customizationpanel.pattern", "customize_pattern_tab"));
		GameObject experts = Panel<ExpertView>("Experts", "lobby.tab.experts", "experts_tab");
		Link(experts, "expertSectionPrefab.expertListInstantiator.prefab", expertMenuItem);
		Link(experts, "expertSectionPrefab.legendaryExpertInstantiator.prefab", expertMenuItem);
		GameObject[] lobbyPanels =
		{
			Panel<StoreView>("Store", "lobby.tab.store", "store_tab"),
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
			Set(Get(splashView, "loadingComponentsInstantiator"), "prefab", loadingComponents);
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
			TopBar();
		});
		Scene("Game", () =>
		{
			GameController game = Canvas<GameController>();
			List<ProgressController> progress = (List<ProgressController>)Get(game, "progressControllers");
			progress.Add(Child<PvPProgressController>(game, "PvPProgressController"));
			progress.Add(Child<TargetBlasterProgressController>(game, "TargetBlasterProgressController"));
			object question = Get(Get(game, "questionController"), "view");
			Lifelines(question, "powerup_fifty_fifty", "powerup_audience", "powerup_question_swap", "powerup_expert");
			foreach (string answer in new[] { "answerA", "answerB", "answerC", "answerD" }) Link(question, answer + ".expertInstantiator.prefab", expertMenuItem);
			Lifelines(Get(progress[0], "view"), "powerup_milestone_maker");
			// the game shows one sub view at a time
			Hide(game, "matchmakingController.view", "questionController.view", "miniStoreController.view");
			Hide(progress[0], "view.phaseResultPanel", "view.tapToContinueButton");
			progress.ForEach(controller => Hide(controller, "view"));
			TopBar();
		});
		Scene("Results", () =>
		{
			Hide(Canvas<ResultsController>(), "miniStoreController.view");
			TopBar();
		});
		Scene("Loader", () => Set(Get(Canvas<LoaderView>(), "loadingComponentsInstantiator"), "prefab", loadingComponents));
		Scene("InterstitialAd", () => Canvas<InterstitialAdView>());
		Scene("PvPLoader", () => Set(Get(Canvas<LoaderView>(), "loadingComponentsInstantiator"), "prefab", loadingComponents));
		Scene("ForceUpdate", () => Canvas<ForceUpdateController>());
		Scene("ForceRestart", () => Canvas<ForceRestartView>());
	}

	// A child object of a scene object, holding a component of the scene.
	static T Child<T>(Component parent, string name) where T : Component
	{
		return Child<T>(parent.transform, name);
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent, false);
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
		Set(Get(controller, "navigationBar"), "navBarCellPrefab", cell);
	}

	// A lobby tab: its panel prefab with the name, title and logging name the prefab's data gives it.
	static GameObject Panel<T>(string name, string titleKey, string uiEventName) where T : NavigationPanel
	{
		GameObject prefab = Prefab<T>(name);
		T panel = prefab.GetComponent<T>();
		Set(panel, "panelName", name);
		Set(panel, "panelNameTranslationKey", titleKey);
		Set(panel, "uiEventName", uiEventName);
		return prefab;
	}

	// The home screen's leaderboards: one tab, the weekly coins leaderboard.
	static GameObject LeaderboardView()
	{
		GameObject prefab = Prefab<View.LeaderboardView>("LeaderboardView");
		GameObject tab = new GameObject("WeeklyTab");
		tab.transform.SetParent(prefab.transform, false);
		Type dataType = typeof(View.LeaderboardView).GetNestedType("LeaderboardData", BindingFlags.NonPublic);
		object data = Activator.CreateInstance(dataType);
		Set(data, "Reference", "weekly_coins");
		Set(data, "Type", View.LeaderboardView.LeaderboardType.Default);
		Set(data, "Button", tab.AddComponent<View.TabButton>());
		Array leaderboards = Array.CreateInstance(dataType, 1);
		leaderboards.SetValue(data, 0);
		Link(prefab, "leaderboards", leaderboards);
		return prefab;
	}

	// A PrefabDictionary's entries, keyed by the prefabs' names.
	static void Fill(PrefabDictionary dictionary, params GameObject[] prefabs)
	{
		IList entries = (IList)Get(dictionary, "entries");
		Type entryType = typeof(PrefabDictionary).GetNestedType("Entry", BindingFlags.NonPublic);
		foreach (GameObject prefab in prefabs)
		{
			object entry = Activator.CreateInstance(entryType, true);
			Set(entry, "Key", prefab.name);
			Set(entry, "Prefab", prefab);
			entries.Add(entry);
		}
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
			AnalogEndpoint = "http://localhost/analog",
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

	// Sets the serialized field at the end of a path of fields ("a.b.c") from a component of a prefab or scene object.
	static void Link(object owner, string path, object value)
	{
		if (owner is GameObject go) owner = go.GetComponents<MonoBehaviour>()[0];
		string[] fields = path.Split('.');
		for (int i = 0; i < fields.Length - 1; i++) owner = Get(owner, fields[i]);
		Set(owner, fields[fields.Length - 1], value);
	}

	// Objects of a scene that start hidden (the code shows them), by their paths of fields.
	static void Hide(object owner, params string[] paths)
	{
		foreach (string path in paths)
		{
			object target = owner;
			foreach (string field in path.Split('.')) target = Get(target, field);
			(target as GameObject ?? ((Component)target).gameObject).SetActive(false);
		}
	}

	// A serialized field's value, as the scene data holds it.
	static object Get(object target, string field)
	{
		return Field(target, field).GetValue(target);
	}

	// A serialized private field, as the scene or asset data sets it.
	static void Set(object target, string field, object value)
	{
		Field(target, field).SetValue(target, value);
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
			object modals = controller.GetType().GetProperty("BaseModalsHandler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
			Fill((PrefabDictionary)Get(Get(modals, "modalInstantiator"), "prefabDictionary"), s_Modals.ToArray());
		}
		return controller;
	}

	// A modal's prefab: the modal and its close button.
	static GameObject Modal(Type type)
	{
		GameObject prefab = Prefab(type.ToString(), type);
		Link(prefab.GetComponent(type), "closeButtons", new[] { Child<JButton>(prefab.transform, "CloseButton") });
		return prefab;
	}
}
