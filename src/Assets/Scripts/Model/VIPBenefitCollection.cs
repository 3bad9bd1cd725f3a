/*
 * Holds benefit reference strings read from JSON and turns them into benefit objects through the
 * store whenever VIPBenefits is read or the collection is implicitly converted to an array.
 */
using System.Linq;
using VelrilixServices.LitJson;

namespace Model {
    public class VIPBenefitCollection {
        [JsonAlias("v_i_p_benefits")]
        public readonly string[] VIPBenefitsReference;

        public VIPBenefitCollection() {}
        public VIPBenefitCollection(string[] vIPBenefitsReference) {
            VIPBenefitsReference = vIPBenefitsReference;
        }

        [JsonIgnore]
        public VIPBenefit[] VIPBenefits {
            get {
                // Nothing is cached, so each read calls the store again and builds a new array.
                return VIPBenefitsReference.AsList().Map(VIPBenefitStore.Get).ToArray();
            }
        }

        public static implicit operator VIPBenefit[] (VIPBenefitCollection collection) {
            return collection.VIPBenefits;
        }
    }
}
