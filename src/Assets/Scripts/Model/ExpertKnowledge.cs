/*
 * Links a reference to a list of expert references. On each read, Experts turns them into Expert
 * objects through ExpertStore.
 */
using VelrilixServices.LitJson;

namespace Model {
  public class ExpertKnowledge {
    [JsonAlias("reference", false)]
    public readonly string Reference;
    [JsonAlias("experts", false)]
    public readonly string[] ExpertsReference;

    public ExpertKnowledge() { }

    public ExpertKnowledge(string reference, string[] expertsReference) {
      Reference = reference;
      ExpertsReference = expertsReference;
    }

    [JsonIgnore]
    public Expert[] Experts {
      get {
        // Builds a new array on every call, with one result per reference in the same order.
        return ArrayExtensions.AsList(ExpertsReference).Map(ExpertStore.Get).ToArray();
      }
    }
  }
}
