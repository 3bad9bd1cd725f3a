/*
 * Picks the prefab instantiator whose language key matches LocaleManager.LangKey and instantiates
 * through it, either when called or in Awake if autoInstantiate is set. The chosen instantiator is
 * remembered so DestroyObject can remove what it created. When no entry matches, nothing is
 * created and default(T) is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class LangSpecificPrefabInstantiator : MonoBehaviour {
  [SerializeField]
  private List<InstantiatorForLang> instantiatorsByLangKey;

  [SerializeField]
  private bool autoInstantiate = false;

  private PrefabInstantiator usedInstantiator;

  public T Instantiate<T>() {
    var locale = LocaleManager.LangKey;
    // Find returns the first matching entry, so if two entries share a key the earlier one wins.
    var instantiator = instantiatorsByLangKey.Find((sprite) => sprite.LangKey == locale);
    if (instantiator == null) {
      return default(T);
    }

    usedInstantiator = instantiator.Instantiator;
    return usedInstantiator.Instantiate<T>();
  }

  public void DestroyObject() {
    if (usedInstantiator) {
      usedInstantiator.DestroyObject();
    }
  }

  [System.Serializable]
  private class InstantiatorForLang {
    [SerializeField]
    private PrefabInstantiator instantiator;

    [SerializeField]
    private string langKey;

    public PrefabInstantiator Instantiator {
      get { return instantiator; }
    }

    public string LangKey {
      get { return langKey; }
    }
  };

  void Awake() {
    if (autoInstantiate) {
      Instantiate<Transform>();
    }
  }
}
