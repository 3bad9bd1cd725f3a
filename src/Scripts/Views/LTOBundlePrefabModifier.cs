/*
 * For league offers, sets every SpriteSwapper under the given object, inactive ones included, to
 * the icon of the most recent league tier. Other offer types, or no recorded tier, leave the
 * object unchanged.
 */
using Model;
using UnityEngine;

public class LTOBundlePrefabModifier : MonoBehaviour  {
  [SerializeField] private SpriteDictionary leagueIcons;

  public void ApplyRequiredModifications(Offer offer, GameObject gameObject) {
    if (offer.Type == Offer.Types.League) {
      SetSwappableSpritesToCurrentLeagueTierIcon(gameObject);
    }
  }

  private void SetSwappableSpritesToCurrentLeagueTierIcon(GameObject gameObject) {
    if (LeaguesHelper.MostRecentTier == null) { return; }

    SpriteSwapper[] spriteSwappers = gameObject.GetComponentsInChildren<SpriteSwapper>(true);

    foreach(SpriteSwapper spriteSwapper in spriteSwappers) {
      spriteSwapper.SetSprite(leagueIcons.Get(LeaguesHelper.MostRecentTier.IconReference));
    }
  }
}
