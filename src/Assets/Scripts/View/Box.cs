/*
 * Sets a gift box's top, bottom and topper sprites from its store entry, and uses the first box if
 * the reference is unknown. The top and bottom sprite keys add _top and _bottom to the box image
 * name. A topper named Stage takes an event theme's BoxTop sprite or a sprite keyed by a stage
 * reference instead.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class Box : MonoBehaviour
{
    [SerializeField] private SpriteDictionary boxImagesDictionary = null;

    [SerializeField] private Image boxTopImage = null;
    [SerializeField] private Image boxBottomImage = null;

    [SerializeField] private Image boxTopperImage = null;

    public void Initialize(string boxReference, string stageReference = null)
    {
        var boxData = GiftBoxStore.Get(boxReference) ?? GiftBoxStore.All().First();

        boxTopImage.sprite = boxImagesDictionary.Get(boxData.BoxImage + "_top");
        boxBottomImage.sprite = boxImagesDictionary.Get(boxData.BoxImage + "_bottom");

        // The topper is hidden when its name is empty, and is visible otherwise, even before its
        // sprite is set below.
        boxTopperImage.gameObject.SetActive(!string.IsNullOrEmpty(boxData.TopperImage));

        if (boxData.TopperImage == "Stage")
        {
            ApplyStageTopper(stageReference);
        }
        else if (!string.IsNullOrEmpty(boxData.TopperImage))
        {
            boxTopperImage.sprite = boxImagesDictionary.Get(boxData.TopperImage);
        }
    }

    public void UpdateBox(string boxReference, string stageReference)
    {
        Initialize(boxReference, stageReference);
    }

    /// <summary>
    /// A non-campaign stage tries its theme's BoxTop sprite. A campaign stage uses its own
    /// reference as the key. An unknown stage, or an event stage without that sprite, uses the
    /// highest stage unlocked at the user's level.
    /// </summary>
    private void ApplyStageTopper(string stageReference)
    {
        var stage = StageStore.Get(stageReference);

        if (stage != null && !stage.IsCampaignStage)
        {
            var eventTheme = stage.ThemedEvent;
            boxTopperImage.sprite = eventTheme == null ? null : stage.ThemedEvent.GetAsset<Sprite>("BoxTop");

            if (boxTopperImage.sprite != null)
            {
                return;
            }

            // Clearing stage sends an event stage without a BoxTop sprite to the fallback below.
            stage = null;
        }

        if (stage == null)
        {
            stage = StageStore.GetMaxUnlockedStage(Millionaire.Instance.User.Level);
        }

        // E.g. a campaign stage arrives here unchanged, and its reference is the sprite key.
        boxTopperImage.sprite = boxImagesDictionary.Get(stage.Reference);
    }
}
