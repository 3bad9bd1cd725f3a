/*
 * Lists the experts unlocked by a campaign stage, showing the legendary one in its own slot and
 * choosing the collection texts by whether it is already owned. SetExpertList clears the previous
 * items before building new ones, so it can be called again for another stage.
 */
using System.Collections.Generic;
using Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectExpertsView : MonoBehaviour
{
    public const int MaxExpertCount = 6;

    [SerializeField] private Utilities.MultiPrefabInstantiator expertMenuItemInstantiator;
    [SerializeField] private Text collectText1;
    [SerializeField] private Image starImage;
    [SerializeField] private Text collectText2;
    [SerializeField] private Text collectAllText;
    [SerializeField] private Utilities.PrefabInstantiator legendaryExpertInstantiator;

    public void Initialize(bool show)
    {
        // Only hides the view; passing true leaves the current active state unchanged.
        if (!show)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetExpertList(Stage stage)
    {
        expertMenuItemInstantiator.DestroyAllObjects();
        // For a non-campaign stage the list stays empty, and the legendary slot and the texts are
        // left as they were.
        if (!stage.IsCampaignStage)
        {
            return;
        }

        List<Expert> experts = ExpertStore.All(expert => expert.UnlockStageReference == stage.Reference);
        // The legendary expert is taken out of the list so it appears only in its own slot, not
        // among the regular items.
        Expert legendaryExpert = experts.Find(expert => expert.Legendary);
        experts.Remove(legendaryExpert);
        // At most MaxExpertCount regular experts are shown; for example, 8 matches show 6, and the
        // collect-all text then reports 6.
        int expertCount = UnityEngine.Mathf.Min(experts.Count, MaxExpertCount);
        var regularOption = new ExpertMenuItem.ExpertOptionsData(false, false,
            false, true, false, false, true, false);
        for (int i = 0; i < expertCount; i++)
        {
            Expert curExpert = experts[i];
            var expertMenuItem = expertMenuItemInstantiator.InstantiateOneOfMany<ExpertMenuItem>();
            expertMenuItem.Initialize(i, curExpert, (int)Millionaire.Instance.User.ItemCount(curExpert.Reference), null,
                regularOption);
        }
        collectAllText.text = string.Format(TranslationStore.Get("collect_experts.collect_all"), expertCount);

        legendaryExpertInstantiator.DestroyObject();
        ExpertMenuItem legendaryExpertMenuItem = legendaryExpertInstantiator.Instantiate<ExpertMenuItem>();
        // These options differ from the regular options only in the fourth flag.
        var legendaryOption = new ExpertMenuItem.ExpertOptionsData(false, false,
            false, false, false, false, true, false);
        legendaryExpertMenuItem.Initialize(expertCount + 1, legendaryExpert,
            (int) Millionaire.Instance.User.ItemCount(legendaryExpert.Reference), null, legendaryOption);

        // An owned legendary shows the star texts; otherwise the collect-all text is shown.
        bool legendaryAlreadyOwned = PlayerExpertStore.IsExpertOwned(legendaryExpert.Reference);
        ToggleCollectAllTexts(!legendaryAlreadyOwned);
        ToggleCollectTexts(legendaryAlreadyOwned);
    }

    private void ToggleCollectTexts(bool show)
    {
        collectText1.gameObject.SetActive(show);
        starImage.gameObject.SetActive(show);
        collectText2.gameObject.SetActive(show);
    }

    private void ToggleCollectAllTexts(bool show)
    {
        collectAllText.gameObject.SetActive(show);
    }
}
