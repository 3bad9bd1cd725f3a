/*
 * Cycles loading-screen tips while the loading_screen_tips AB test is active. StartDisplay starts
 * a coroutine that picks a random tip, shows its text and icon, and waits the configured period.
 * It repeats until StopDisplay or destruction stops it. Tips are filtered by the user's level,
 * which counts as 0 when no user is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Gilbert;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class LoadingTipDisplay : MonoBehaviour {
  [SerializeField] private PrefabInstantiator iconInstantiator;
  [SerializeField] private Text tipsText;

  private LoadingTip lastLoadingTip;
  private Coroutine tipsUpdateRoutine;

  public void Initialize() {
    bool active = ABTests.IsActive("loading_screen_tips");
    gameObject.SetActive(active);
  }

  public void StartDisplay() {
    if (ABTests.IsActive("loading_screen_tips")) {
      float tipsUpdateFrequency = SettingsStore.GetFloat("loader.tips_update_period_seconds");
      tipsUpdateRoutine = StartCoroutine(UpdateLoadingTips(tipsUpdateFrequency));
    }
  }

  public void StopDisplay() {
    if (tipsUpdateRoutine != null) {
      StopCoroutine(tipsUpdateRoutine);
      // Clearing the handle makes later calls, such as the one from OnDestroy, do nothing.
      tipsUpdateRoutine = null;
    }
  }

  private void OnDestroy() {
    StopDisplay();
  }

  private LoadingTip PickRandomTip() {
    int userLevel = Millionaire.Instance.User != null ? Millionaire.Instance.User.Level : 0;

    // A MaxLevel of 0 means no upper bound, and leaving out lastLoadingTip keeps the same tip from
    // showing twice in a row.
    List<LoadingTip> possibleTips = LoadingTipStore.All(tip => (
      tip != lastLoadingTip
      && tip.MinLevel <= userLevel
      && (tip.MaxLevel >= userLevel || tip.MaxLevel == 0))
    );

    var tip = possibleTips[Rand.Next(possibleTips.Count)];
    return tip;
  }

  private void SetTips(LoadingTip tip) {
    lastLoadingTip = tip;
    // The previous icon is destroyed before the new one is created from the tip's reference.
    iconInstantiator.DestroyObject();
    tipsText.text = tip.GetContent();
    iconInstantiator.InstantiateByDictionary<Transform>(tip.IconReference);
  }

  private IEnumerator UpdateLoadingTips(float updateFreq) {
    while (true) {
      LoadingTip displayTip = PickRandomTip();
      SetTips(displayTip);
      yield return new WaitForSeconds(updateFreq);
    }
  }
}
