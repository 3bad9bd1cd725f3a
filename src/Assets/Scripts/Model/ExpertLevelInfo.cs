/*
 * Holds an expert's per-level cost table, loaded from JSON, together with a use-now cost.
 * Expert.MaxLevel uses the length of StatLevel as its number of levels.
 */
using VelrilixServices.LitJson;

namespace Model {
  public class ExpertLevelInfo {
    [JsonAlias("reference", false)]
    public readonly string Reference;
    [JsonAlias("stat_level", false)]
    public readonly ExpertStatLevel[] StatLevel;
    [JsonAlias("use_now_cost", false)]
    public readonly int UseNowCost;

    public ExpertLevelInfo() { }

    public ExpertLevelInfo(string reference,
                           ExpertStatLevel[] statLevel,
                           int useNowCost) {
      Reference = reference;
      StatLevel = statLevel;
      UseNowCost = useNowCost;
    }
  }
}
