using UnityEngine;
using UnityEngine.UI;
using static ImageExtensions;

/// <summary>
/// A simple card to display a reward consisting of a collection point.
/// </summary>
public class CollectionPointRewardCard : MonoBehaviour
{
    [SerializeField] private Image collectionPointIcon;

    /// <summary>
    /// A null sprite is passed straight on, and SetSpriteHideIfNull decides how the image handles
    /// it.
    /// </summary>
    public void Initialize(Sprite collectionPointIcon)
    {
        this.collectionPointIcon.SetSpriteHideIfNull(collectionPointIcon);
    }
}
