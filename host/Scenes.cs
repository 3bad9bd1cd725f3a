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

	// Registers the prefab, the assets and every scene; loaded (if given) hears each scene's name as it loads.
	public static void Register(Action<string> loaded = null)
	{
		s_Loaded = loaded;
		GameObject millionaire = new GameObject("Millionaire");
		millionaire.SetActive(false);
		millionaire.AddComponent<Millionaire>();
		Resources.RegisterPrefab("Prefabs/Millionaire", millionaire);
		Resources.RegisterPrefab("BuildSettings", BuildSettingsAsset());

		GameObject loadingComponents = Prefab<LoadingComponents>("LoadingComponents");
		GameObject[] lobbyPanels =
		{
			Panel<StoreView>("Store", "lobby.tab.store", "store_tab"),
			Panel<ExpertView>("Experts", "lobby.tab.experts", "experts_tab"),
			Panel<HomeView>("Home", "lobby.tab.home", "home_tab"),
			Panel<GachaView>("Gacha", "lobby.tab.gacha", "gacha_tab"),
			Panel<CustomizationView>("Customization", "lobby.tab.customization", "customization_tab"),
			Panel<LobbyEventView>("Events", "lobby.tab.events", "events_tab"),
		};

		Scene("Splash", () =>
		{
			// the view is made before the controller, so that it has started when the controller's Start shows a state
			GameObject view = new GameObject("SplashView");
			SplashView splashView = view.AddComponent<SplashView>();
			Set(Get(splashView, "loadingComponentsInstantiator"), "prefab", loadingComponents);
			SplashController splash = Canvas<SplashController>();
			Object.DestroyImmediate(((Component)Get(splash, "splashView")).gameObject);
			view.transform.SetParent(splash.transform, false);
			Set(splash, "splashView", splashView);
			GameObject sony = new GameObject("SonyDataCollection");
			sony.AddComponent<Sony.EventStore>();
			sony.AddComponent<Sony.DataCollection>();
		});
		Scene("Lobby", () =>
		{
			LobbyController lobby = Canvas<LobbyController>();
			object panels = Get(lobby, "lobbyPanels");
			Set(panels, "initialPanelIndex", 2);
			Fill((PrefabDictionary)Get(panels, "panelPrefabs"), lobbyPanels);
			TopBar();
		});
		Scene("Game", () =>
		{
			Canvas<GameController>();
			TopBar();
		});
		Scene("Results", () =>
		{
			Canvas<ResultsController>();
			TopBar();
		});
		Scene("Loader", () => Set(Get(Canvas<LoaderView>(), "loadingComponentsInstantiator"), "prefab", loadingComponents));
		Scene("InterstitialAd", () => Canvas<InterstitialAdView>());
		Scene("PvPLoader", () => Set(Get(Canvas<LoaderView>(), "loadingComponentsInstantiator"), "prefab", loadingComponents));
		Scene("ForceUpdate", () => Canvas<ForceUpdateController>());
		Scene("ForceRestart", () => Canvas<ForceRestartView>());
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
		GameObject prefab = new GameObject(name);
		prefab.SetActive(false);
		prefab.AddComponent<T>();
		Resources.RegisterPrefab("Prefabs/Host/" + name, prefab);
		return prefab;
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

	// A scene's root (inactive until the scene's data is set): a canvas scaled to the device, holding a controller whose views are its children.
	static T Canvas<T>() where T : MonoBehaviour
	{
		GameObject root = new GameObject(typeof(T).Name);
		root.SetActive(false);
		s_Roots.Add(root);
		root.AddComponent<Canvas>();
		root.AddComponent<CanvasScaler>();
		root.AddComponent<CanvasMatchScaleUpdater>();
		return root.AddComponent<T>();
	}
}
