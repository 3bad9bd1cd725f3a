/*
 * Loads scenes asynchronously through an optional transition scene, with cleanup in between.
 * SceneLoadInProgress blocks overlapping requests from the start of FadeInToNextLevel until the
 * destination scene finishes loading. Its coroutines run in order: transition scene, then cleanup
 * of events, assets and FTUE state, then the destination scene. The interstitial-ad path inserts a
 * delay and the ad before loading the destination.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Velrilix.Library.Analog.Enums;
using VelrilixServices;

public class LevelManager : SingletonMonoBehaviour<LevelManager>
{
	public enum TransitionScene
	{
		Loader,
		InterstitialAd,
		PvPLoader,
		Splash
	}

	private AsyncOperation currentLoadSceneAsyncOperation;

	public bool SceneLoadInProgress
	{
		get;
		private set;
	}

	public float CurrentSceneLoadProgress
	{
		get
		{
			// Reports the destination load's progress while that operation exists. Otherwise it
			// gives 1 when idle and 0 while the transition and cleanup are still running.
			return (this.currentLoadSceneAsyncOperation != null) ? this.currentLoadSceneAsyncOperation.progress : ((!this.SceneLoadInProgress) ? 1f : 0f);
		}
	}

	public void FadeInToNextLevel(string destinationScene, TransitionScene transitionScene = TransitionScene.Loader)
	{
		if (!this.SceneLoadInProgress)
		{
			this.SceneLoadInProgress = true;
			EventManager.ClearUnAwoken();
			// An InterstitialAd transition without a ready, eligible ad falls back to the Loader
			// scene.
			if (transitionScene == TransitionScene.InterstitialAd && Ads.InterstitialAdIsReady && Ads.EligibleForInterstitialAd)
			{
				base.StartCoroutine(this.DoTransitionWithAd(destinationScene, 3f));
			}
			else
			{
				if (transitionScene == TransitionScene.InterstitialAd)
				{
					transitionScene = TransitionScene.Loader;
				}
				base.StartCoroutine(this.DoTransition(transitionScene, destinationScene));
			}
		}
	}

	private IEnumerator DoTransition(TransitionScene transitionScene, string destinationScene)
	{
		MillionaireLogger.Instance.LoadStart(destinationScene);
		// Splash uses no intermediate scene and goes straight to cleanup.
		if (transitionScene != TransitionScene.Splash)
		{
			yield return base.StartCoroutine(this.LoadTransitionScene(transitionScene));
		}
		yield return base.StartCoroutine(this.CleanupCurrentScene(destinationScene));
		yield return base.StartCoroutine(this.LoadDestinationScene(destinationScene));
		MillionaireLogger.Instance.LoadEnd(destinationScene);
	}

	private IEnumerator DoTransitionWithAd(string destinationScene, float timeBeforeAd)
	{
		yield return base.StartCoroutine(this.LoadTransitionScene(TransitionScene.InterstitialAd));
		yield return base.StartCoroutine(this.CleanupCurrentScene(destinationScene));
		// Waits timeBeforeAd seconds (3 from FadeInToNextLevel) in the transition scene before
		// requesting the ad.
		yield return new WaitForSeconds(timeBeforeAd);
		MillionaireLogger.Instance.InterstitialAdRequest();
		Ads.ShowInterstitialAdIfPossible(delegate(bool success)
		{
			MillionaireLogger.Instance.InterstitialAdResponse(success ? AdStatus.Ready : AdStatus.Failed);
			// The destination loads whether the ad succeeded or failed; only the logged status
			// differs.
			base.StartCoroutine(this.AfterInterstitialAd(destinationScene));
		});
	}

	private IEnumerator LoadTransitionScene(TransitionScene transitionScene)
	{
		// The scene name is the enum member's name, so each TransitionScene value needs a scene of
		// that exact name.
		AsyncOperation loadLoadingScene = SceneManager.LoadSceneAsync(transitionScene.ToString());
		loadLoadingScene.allowSceneActivation = false;
		// Activation is held back until the end of the frame, then allowed.
		yield return new WaitForEndOfFrame();
		loadLoadingScene.allowSceneActivation = true;
		yield return loadLoadingScene;
	}

	private IEnumerator AfterInterstitialAd(string destinationScene)
	{
		MillionaireLogger.Instance.LoadStart(destinationScene);
		yield return base.StartCoroutine(this.LoadDestinationScene(destinationScene));
		MillionaireLogger.Instance.LoadEnd(destinationScene);
	}

	private IEnumerator CleanupCurrentScene(string destinationScene)
	{
		EventManager.ClearAllOnSceneLoad();
		AsyncOperation unloading = Resources.UnloadUnusedAssets();
		yield return unloading;
		GC.Collect();
		FTUEManager.ClearCallbacks();
		if (FTUEManager.ActiveFTUE != null)
		{
			// An FTUE still active when leaving a scene is logged as an exception and aborted,
			// because its callbacks were just cleared.
			Log.Exception("FTUE", FTUEManager.ActiveFTUE.Reference + " was active during scene transition to " + destinationScene);
			FTUEManager.Abort();
		}
	}

	private IEnumerator LoadDestinationScene(string destinationScene)
	{
		// A debug PlayerPrefs flag set to 1 skips this load once and deletes itself.
		if (PlayerPrefs.GetInt("Debug_DontLoadNextScene") == 1)
		{
			PlayerPrefs.DeleteKey("Debug_DontLoadNextScene");
			yield break;
		}
		yield return this.currentLoadSceneAsyncOperation = SceneManager.LoadSceneAsync(destinationScene);
		this.SceneLoadInProgress = false;
		this.currentLoadSceneAsyncOperation = null;
	}
}
