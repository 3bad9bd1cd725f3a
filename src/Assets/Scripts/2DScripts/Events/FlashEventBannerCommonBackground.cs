using UnityEngine;
using UnityEngine.UI;

// Controls a culmination of UI elements that are shared by various Flash Events.
// Since most flash events uses a stripe gradient backgroud, we instantiate one prefab for the
// scene instead of having every flash event panel content contain their own stipe gradient background.
public class FlashEventBannerCommonBackground : MonoBehaviour
{
    // Expose 2 image for coloring, since some of our diagonal stripes have two colors.
    [SerializeField] private Image foregroundAccent1 = null;
    [SerializeField] private Image foregroundAccent2 = null;
    [SerializeField] private FlexibleImageLite backgroundGradient = null;


    // Changes the color of the flash event banner background
    // Layout look like the following:
    // |   foregroundAccent1  | foregroundAccent2 |
    // |           backgroundGradient             |
    public void SetColor(Color foregroundAccent1, Color foregroundAccent2, Color backgroundGradient)
    {
        // The parameters shadow the fields, so this. is needed to assign the images rather than
        // the arguments.
        this.foregroundAccent1.color = foregroundAccent1;
        this.foregroundAccent2.color = foregroundAccent2;
        this.backgroundGradient.color = backgroundGradient;
    }
}
