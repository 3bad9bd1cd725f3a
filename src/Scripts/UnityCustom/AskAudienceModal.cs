/*
 * Fills a bar-chart modal: each percentage sets one label and one slider, and the bar with the
 * largest value gets the highlight color while every other bar gets the plain color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AskAudienceModal : GenericModal
{
    [SerializeField] private Color barColor;
    [SerializeField] private Color barColorMax;
    [SerializeField] private List<Slider> barSliders;
    [SerializeField] private List<Image> barImages;

    [SerializeField] private List<Text> percentageText;

    public void Initialize(IList<float> percentages)
    {
        SetCloseAndBackButtonAction(Dismiss);

        var lastIndex = 0;
        // The loop runs over percentageText, so percentages must have at least as many entries as
        // there are labels.
        for (var i = 0; i < percentageText.Count; i++)
        {
            percentageText[i].text = TextFormatter.Percent(percentages[i]);

            barSliders[i].value = percentages[i];
            // Strict greater-than keeps the first index on ties, e.g. {0.3, 0.3, 0.4, 0} picks
            // index 2 and {0.5, 0.5, 0, 0} picks index 0.
            if (percentages[i] > percentages[lastIndex]) lastIndex = i;
        }

        for (var i = 0; i < barImages.Count; i++)
        {
            barImages[i].color = i == lastIndex ? barColorMax : barColor;
        }
    }
}
