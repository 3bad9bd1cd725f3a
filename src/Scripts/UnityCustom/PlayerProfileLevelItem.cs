/*
 * Shows the player's level together with an XP progress slider and fraction. It also has a button
 * that opens an info popup, which closes after three seconds or when the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class PlayerProfileLevelItem : MonoBehaviour
{
    private const float INFO_STAY_DURATION = 3f;

    [SerializeField] private Text curLevelText;
    [SerializeField] private Slider levelSlider;
    [SerializeField] private Text fractionText;

    [SerializeField] private JButton button;

    [SerializeField] private GameObject infoPopup;

    public void Initialize(bool show)
    {
        // show controls only whether the whole item is visible; the button and popup are set up
        // either way.
        gameObject.SetActive(show);

        button.SetAction(OpenPopup);

        infoPopup.gameObject.SetActive(false);
    }

    public void UpdateLevel(int level, Pair<int, int> xpPair)
    {
        curLevelText.text = level.ToString();

        // The slider value is First divided by Second; e.g. 150 of 600 XP gives 0.25.
        var value = (float)xpPair.First / (float)xpPair.Second;
        levelSlider.value = value;

        fractionText.text = TextFormatter.Fraction(xpPair.First, xpPair.Second);
    }

    private void OpenPopup()
    {
        infoPopup.gameObject.SetActive(true);

        this.Schedule(INFO_STAY_DURATION, () => infoPopup.gameObject.SetActive(false));
    }

    private void OnDisable()
    {
        infoPopup.gameObject.SetActive(false);
    }
}
