using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the icon to display what level is required to unlock something (i.e. Unlock Lvl 15)
/// </summary>
public class LevelRequirementIcon : MonoBehaviour {
  [SerializeField] private Text text;

  /// <param name="show">whether to show the icon based on something external</param>
  /// <param name="levelRequirement">level of the corresponding unlockable asset</param>
  public void Initialize(bool show, int levelRequirement) {
    if (show == false) {
      gameObject.SetActive(false);
      return;
    }

    // A player who already meets the level sees no icon. Otherwise the label shows the required
    // level, e.g. 15.
    if (Millionaire.Instance.User.Level >= levelRequirement) {
      gameObject.SetActive(false);
    } else {
      text.text = TranslationStore.Format("level_abbr", levelRequirement);
      gameObject.SetActive(true);
    }
  }
}
