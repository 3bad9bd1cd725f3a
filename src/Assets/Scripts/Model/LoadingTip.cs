/*
 * Loading-screen tip for a level range, with an icon key and a content key. GetContent turns the
 * content key into text. StaticText reads the translation directly.
 * FormatWithNativeGamePlatformName formats the content translation with the translated name of the
 * native games platform.
 */
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
    public class LoadingTip
    {
        public enum ContentTypes
        {
            None,
            StaticText,
            FormatWithNativeGamePlatformName
        }

        /// <summary>
        /// ContentType is not set here and keeps its default, None, which GetContent treats like
        /// StaticText.
        /// </summary>
        public LoadingTip()
        {
            Reference = null;
            MinLevel = 0;
            MaxLevel = 0;
            IconReference = null;
            ContentReference = null;
        }

        public LoadingTip(
            string reference,
            int minLevel,
            int maxLevel,
            string iconReference,
            string contentReference,
            ContentTypes contentType)
        {
            Reference = reference;
            MinLevel = minLevel;
            MaxLevel = maxLevel;
            IconReference = iconReference;
            ContentReference = contentReference;
            ContentType = contentType;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("min_level", false)]
        public readonly int MinLevel;

        [JsonAlias("max_level", false)]
        public readonly int MaxLevel;

        [JsonAlias("icon_reference", false)]
        public readonly string IconReference;

        [JsonAlias("content_reference", false)]
        public readonly string ContentReference;

        [JsonAlias("content_type", false)]
        public readonly ContentTypes ContentType;

        public string GetContent()
        {
            switch (ContentType)
            {
                case ContentTypes.StaticText:
                {
                    return TranslationStore.Get(ContentReference);
                }
                case ContentTypes.FormatWithNativeGamePlatformName:
                {
                    // The platform name is itself used as a translation key, and the translated
                    // text becomes the format argument.
                    return TranslationStore.Format(
                        ContentReference,
                        TranslationStore.Get(NativeGamesPlatform.Name));
                }
                // None and any unlisted value fall back to the plain translation.
                default:
                {
                    return TranslationStore.Get(ContentReference);
                }
            }
        }
    }
}
