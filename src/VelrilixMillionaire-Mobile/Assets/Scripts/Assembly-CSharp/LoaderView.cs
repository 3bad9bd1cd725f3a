/*
 * Drives the loading screen. On Start it builds the loading components and progress bar, fills the
 * bar's cycling captions from settings and translations, and shows the app version. Each frame it
 * polls the level manager's scene load progress and pushes it to the bar only when the value has
 * risen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class LoaderView : MonoBehaviour {
  [SerializeField] private PrefabInstantiator loadingComponentsInstantiator;
  [SerializeField] private Text appVersionId;
  private LoadingComponents loadingComponents;
  private float lastKnownLoadProgress;

  private void Start () {
    InitializeLoadingComponents();
    appVersionId.text = string.Format(TranslationStore.Get("splash.version_id"), Application.version);
  }

  private void Update () {
    float sceneLoadProgress = LevelManager.Instance.CurrentSceneLoadProgress;

    // Equal or lower readings are skipped, so the bar never moves backward and is not redrawn
    // every frame.
    if (sceneLoadProgress <= lastKnownLoadProgress) {
      return;
    }

    UpdateSceneLoadProgress(sceneLoadProgress);
  }

  private void UpdateSceneLoadProgress(float sceneLoadProgress) {
    // Multiplying by 1000 matches the maximum of 1000 given in InitializeProgressBar, so a reading
    // of 0.42 fills 420 of 1000.
    loadingComponents.ProgressBar.SetProgress(sceneLoadProgress * 1000f);
    lastKnownLoadProgress = sceneLoadProgress;
  }

  private void InitializeLoadingComponents() {
    loadingComponents = loadingComponentsInstantiator.Instantiate<LoadingComponents>();
    loadingComponents.InstantiateProgressBar();
    InitializeProgressBar();
  }

  private void InitializeProgressBar() {
    loadingComponents.ProgressBar.Initialize(1000);
    UpdateSceneLoadProgress(0);
    SetupCyclingText();
  }

  private void SetupCyclingText() {
    List<string> cyclingTextList = new List<string>();
    int cyclingTextCount = SettingsStore.GetInt("loader.progress_bar_text_count");

    // A count of zero yields an empty caption array.
    for (int i = 0; i < cyclingTextCount; i++) {
      string itemText = TranslationStore.Get("loader.progress_bar_text_" + i);
      cyclingTextList.Add(itemText);
    }

    float updatePeriod = SettingsStore.GetFloat("loader.progress_bar_text_update_period_seconds");
    loadingComponents.ProgressBar.SetCyclingText(cyclingTextList.ToArray(), updatePeriod);
  }
}
