/*
 * Sets one price band for a FinigachaMachine. Draws whose count so far lies from MinPullNumber to
 * MaxPullNumber, both ends included, cost Cost. A draw outside every band falls back to scaled
 * pricing.
 */
using VelrilixServices.LitJson;

namespace Model {
  public class FinigachaMachinePiecewiseCost {
    [JsonAlias("min_pull_number", false)]
    public readonly int MinPullNumber;
    [JsonAlias("max_pull_number", false)]
    public readonly int MaxPullNumber;
    [JsonAlias("cost", false)]
    public readonly int Cost;

    public FinigachaMachinePiecewiseCost() {

    }

    public FinigachaMachinePiecewiseCost(int minPullNumber, int maxPullNumber, int cost) {
      MinPullNumber = minPullNumber;
      MaxPullNumber = maxPullNumber;
      Cost = cost;
    }
  }
}
