/*
 * A notification with several text variants, identified by a base language key and a variant
 * count; GetLangKey builds the key of one variant.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class NotificationWithVariants
    {
        public NotificationWithVariants()
        {
            Reference = null;
            BaseLangKey = null;
            NumVariants = 0;
        }

        public NotificationWithVariants(
            string reference,
            string baseLangKey,
            int numVariants
        )
        {
            Reference = reference;
            BaseLangKey = baseLangKey;
            NumVariants = numVariants;
        }

        private const string VARIANT_POSTFIX = ".variant_{0}";

        [JsonAlias("reference", false)]
        public string Reference { get; set; }

        [JsonAlias("base_lang_key", false)]
        public readonly string BaseLangKey;

        [JsonAlias("num_variants", false)]
        public readonly int NumVariants;

        /// <summary>
        /// Indices start at 0 but keys start at 1: index 0 with base key "n" gives "n.variant_1".
        /// The index is not checked against NumVariants here.
        /// </summary>
        public string GetLangKey(int variantIndex)
        {
            return BaseLangKey + string.Format(VARIANT_POSTFIX, (variantIndex + 1).ToString());
        }
    }
}
