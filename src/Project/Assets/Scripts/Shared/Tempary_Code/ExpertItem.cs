/*
 * Fills a fixed list of Image slots from an array of sprite-name-and-color entries. Sprites are
 * looked up in a serialized dictionary first, with TempAssetBundle as the fallback. Initialize
 * matches slots to entries by position. InitializeForEditor instead matches each slot to entries
 * by name, using its own matching rule.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ImageExtensions;

namespace View
{
    public class ExpertItem : MonoBehaviour
    {        
        [SerializeField] private Material circleMaskMaterial;
        [SerializeField] private List<Image> images;
        [SerializeField] private SpriteDictionary sprites;
        
        /// <summary>
        /// Slot i takes entry i, so entries beyond the number of slots are ignored and slots beyond
        /// the array are hidden. A null array leaves every slot untouched.
        /// </summary>
        public void Initialize(Model.ColoredSprite[] spriteInfo, bool useCircleMask = false)
        {
            if (spriteInfo == null)
            {
                return;
            }

            SetCircleMaskEnabled(useCircleMask);

            for (int i = 0; i < images.Count; i++)
            {
                if (spriteInfo.Length <= i)
                {
                    images[i].gameObject.SetActive(false);
                }
                else
                {
                    images[i].gameObject.SetActive(true);
                    images[i].SetSpriteHideIfNull(GetSprite(spriteInfo[i].Sprite));
                    images[i].color = spriteInfo[i].Color;
                }
            }
        }

        /// <summary>
        /// Each slot's name, minus its first three characters, is looked for inside the entry
        /// sprite names. When adjacent slots share that stripped name, the n-th one in the run
        /// takes the n-th matching entry. For example, two adjacent slots matching entries 1 and 3
        /// take 1 and 3 respectively. The run count resets as soon as the stripped name changes, so
        /// repeats that are not adjacent start again at the first match. Slots with no match are
        /// hidden.
        /// </summary>
        public void InitializeForEditor(Model.ColoredSprite[] spriteInfo)
        {
            if (spriteInfo == null)
            {
                return;
            }

            // Editor intialize does not support circle mask
            SetCircleMaskEnabled(false);

            var similarImageIndex = 0;
            var lastImageName = string.Empty;

            for (int i = 0; i < images.Count; i++)
            {
                var imageName = images[i].name.Substring(3);

                if (!lastImageName.IsEmpty() && lastImageName == imageName)
                {
                    similarImageIndex++;
                }
                else
                {
                    similarImageIndex = 0;
                }

                lastImageName = imageName;
                bool matchFound = false;

                var tempIndex = similarImageIndex;

                for (int j = 0; j < spriteInfo.Length; j++)
                {
                    if (spriteInfo[j].Sprite.Contains(imageName))
                    {
                        if (tempIndex > 0)
                        {
                            tempIndex--;
                        }
                        else
                        {
                            images[i].gameObject.SetActive(true);
                            images[i].sprite = GetSprite(spriteInfo[j].Sprite);
                            images[i].color = spriteInfo[j].Color;

                            matchFound = true;
                            break;
                        }
                    }
                }

                if (!matchFound)
                {
                    images[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only the first image gets the mask material. A null material puts back the Image's
        /// default material.
        /// </summary>
        private void SetCircleMaskEnabled(bool enabled)
        {
            images[0].material = enabled ? circleMaskMaterial : null;
        }

        private Sprite GetSprite(string spriteName)
        {
            var sprite = sprites.Get(spriteName);
            if (!sprite)
            {
                sprite = TempAssetBundle.GetAsset<Sprite>(spriteName);
            }

            return sprite;
        }
    }
}
