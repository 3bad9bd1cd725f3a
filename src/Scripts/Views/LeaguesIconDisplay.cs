/*
 * Shows a league tier's name and its icon from the sprite dictionary, falling back to the default
 * tier when given null. Initialize(false) deactivates the object, while Initialize(true) leaves
 * its active state as it is.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

namespace View {
  public class LeaguesIconDisplay : MonoBehaviour {
    [SerializeField] private SpriteDictionary leagueTierIcons;
    [SerializeField] private Image leagueTierImage;
    [SerializeField] private Text leagueTierName;

    public void Initialize(bool show) {
      if (!show) {
        gameObject.SetActive(false);
      }
    }

    public void UpdateDisplay (LeagueTier leagueTier) {
      var user_tier = leagueTier;
      if (user_tier == null) {
        user_tier = LeaguesHelper.GetDefaultLeagueTier();
      }

      leagueTierName.text = (string)user_tier.Name;
      leagueTierImage.sprite = leagueTierIcons.Get(user_tier.IconReference);
    }
  }
}
