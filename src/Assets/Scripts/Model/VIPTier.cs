/*
 * Defines a VIP tier as a reference plus benefit collections loaded from JSON, and flattens those
 * collections into one benefit sequence.
 */
using VelrilixServices.LitJson;
using System.Linq;
using System.Collections.Generic;

namespace Model {
    public class VIPTier {
        [JsonAlias("reference")]
        public readonly string Reference;

        [JsonAlias("benefit_collections")]
        public readonly VIPBenefitCollection[] BenefitCollections;

        public VIPTier() {}

        public VIPTier(string reference, VIPBenefitCollection[] benefitCollections) {
            Reference                = reference;
            BenefitCollections = benefitCollections;
        }

        public IEnumerable<VIPBenefit> Benefits {
            get {
                // The result is lazy: the store is queried only when it is enumerated, and again
                // on each enumeration, while a null BenefitCollections makes SelectMany throw at
                // once.
                return BenefitCollections.SelectMany(benefitCollection => benefitCollection.VIPBenefits);
            }
        }
    }
}
