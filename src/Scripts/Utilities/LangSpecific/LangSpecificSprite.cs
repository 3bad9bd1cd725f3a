/*
 * In Awake, takes the first entry whose language key equals LocaleManager.LangKey and gives the
 * sibling Image the sprite loaded from that entry's Resources path. With no matching entry the
 * Image is left untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LangSpecificSprite : MonoBehaviour {
    [SerializeField]
    private List<LangSpriteEntry> spritesByLangKey;

    void Awake() {
        string locale = LocaleManager.LangKey;
        LangSpriteEntry entry = spritesByLangKey.Find((sprite) => sprite.LangKey == locale);
        if (entry != null) {
            GetComponent<Image>().SetSpriteHideIfNull(entry.Sprite);
        }
    }

    [System.Serializable]
    private class LangSpriteEntry {
        [SerializeField]
        private string spritePath;

        [SerializeField]
        private string langKey;

        public Sprite Sprite {
            // Loads from Resources on every access rather than caching the sprite.
            get { return Resources.Load<Sprite>(spritePath); }
        }
        public string LangKey {
            get { return langKey; }
        }
    }
}
