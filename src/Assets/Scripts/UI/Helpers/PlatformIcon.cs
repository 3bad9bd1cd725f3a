/*
 * At Start, sets the Image to the "android" sprite from its icon dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformIcon : MonoBehaviour
{
    [SerializeField] SpriteDictionary icons;
    [SerializeField] Image image;

    void Start()
    {
        image.sprite = icons.Get("android");
    }
}
