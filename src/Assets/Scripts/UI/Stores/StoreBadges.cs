/*
 * Shows at most one of three store badges for a badge type and reports whether one is visible.
 */
using UnityEngine;

public class StoreBadges : MonoBehaviour
{
  public enum Type
  {
    None,
    Value,
    Popular,
    Hot
  }

  [SerializeField] private GameObject valueBanner = null;
  [SerializeField] private GameObject popularBanner = null;
  [SerializeField] private GameObject hotBadge = null;

  public bool Init(StoreBadges.Type badgeType)
  {
    // Hiding everything first means every false result, from the level check or from None, leaves
    // no badge shown.
    ResetAllBadges();

    // Don't display badges if below level threshold
    if (Millionaire.Instance.User.Level < SettingsStore.GetInt("store_badge_min_level")) {
      return false;
    }

    switch (badgeType) {

      case Type.Value:
        valueBanner.SetActive(true);
        break;

      case Type.Popular:
        popularBanner.SetActive(true);
        break;

      case Type.Hot:
        hotBadge.SetActive(true);
        break;

      case Type.None:
        default:
        return false;
    }

    // True only for Value, Popular and Hot at or above the level threshold.
    return true;
  }

  private void ResetAllBadges()
  {
    valueBanner.SetActive(false);
    popularBanner.SetActive(false);
    hotBadge.SetActive(false);
  }
}
