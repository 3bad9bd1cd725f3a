/*
 * Holds the soft currency and card costs for one level step, with one entry per level in
 * ExpertLevelInfo.StatLevel.
 */
using VelrilixServices.LitJson;

namespace Model {
  public class ExpertStatLevel {
    [JsonAlias("soft_currency_cost", false)]
    public readonly int SoftCurrencyCost;
    [JsonAlias("card_cost", false)]
    public readonly int CardCost;

    public ExpertStatLevel() { }

    public ExpertStatLevel(int softCurrencyCost, int cardCost) {
      SoftCurrencyCost = softCurrencyCost;
      CardCost = cardCost;
    }
  }
}
