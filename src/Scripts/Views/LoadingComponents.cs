/*
 * Instantiates the loading tip display and the progress bar from their instantiators and keeps the
 * created components. Each property stays null until its matching Instantiate method has run.
 */
using UnityEngine;
using Utilities;

public class LoadingComponents : MonoBehaviour {
  [SerializeField] private PrefabInstantiator loadingTipsInstantiator;
  [SerializeField] private PrefabInstantiator progressBarInstantiator;

  public LoadingTipDisplay LoadingTipDisplay { get; private set; }
  public ProgressBar ProgressBar { get; private set; }

  public void InstantiateAll() {
    InstantiateLoadingTipDisplay();
    InstantiateProgressBar();
  }

  public void InstantiateLoadingTipDisplay() {
   LoadingTipDisplay = loadingTipsInstantiator.Instantiate<LoadingTipDisplay>();
  }

  public void InstantiateProgressBar() {
    ProgressBar = progressBarInstantiator.Instantiate<ProgressBar>();
  }
}
