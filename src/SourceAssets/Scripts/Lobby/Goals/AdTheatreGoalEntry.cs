/*
 * Displays one ad theatre goal in one of two states. In progress shows the default backgrounds and
 * a watch ad button; claimable shows glowing backgrounds and a claim button. The caller sets the
 * reward, the description text and both button actions separately. The reward transform and the
 * progress bar are exposed for other code to use.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;

public class AdTheatreGoalEntry : MonoBehaviour
{
    [Header("Background")]
    [SerializeField] private GameObject defaultBackground;
    [SerializeField] private GameObject glowingBackground;

    [Header("Reward Section")]
    [SerializeField] private ItemAmountDisplay reward;

    [Header("Description Section")]
    [SerializeField] private GameObject descriptionBackground;
    [SerializeField] private GameObject glowingDescriptionBackground;
    [SerializeField] private JText description;
    [SerializeField] private ProgressBar progressBar;

    [Header("Button Section")]
    [SerializeField] private JButton watchAdButton;
    [SerializeField] private JButton claimRewardButton;

    public RectTransform RewardRectTransform { get { return reward.ItemRectTransform; } }
    public ProgressBar ProgressBarComponent { get { return progressBar; } }

    public void DisplayInProgress()
    {
        // Both display methods clear every background and button first, so switching states never
        // leaves the other state's pieces visible.
        HideAllBackgrounds();
        HideAllButtons();
        defaultBackground.SetActive(true);
        descriptionBackground.SetActive(true);
        watchAdButton.SetActive(true);
    }

    public void DisplayClaimable()
    {
        HideAllBackgrounds();
        HideAllButtons();
        glowingBackground.SetActive(true);
        glowingDescriptionBackground.SetActive(true);
        claimRewardButton.SetActive(true);
    }

    public void SetReward(ItemAmountWithData iawd)
    {
        reward.Initialize(iawd);
    }

    public void SetDescription(string title)
    {
        description.TextComponent.text = title;
    }

    public void SetWatchAction(UnityAction watchAction)
    {
        watchAdButton.SetAction(watchAction);
    }

    public void SetClaimRewardAction(UnityAction claimAction)
    {
        claimRewardButton.SetAction(claimAction);
    }

    /// <summary>
    /// Public so callers can hide both buttons without touching the backgrounds.
    /// </summary>
    public void HideAllButtons()
    {
        watchAdButton.SetActive(false);
        claimRewardButton.SetActive(false);
    }

    private void HideAllBackgrounds()
    {
        defaultBackground.SetActive(false);
        glowingBackground.SetActive(false);
        descriptionBackground.SetActive(false);
        glowingDescriptionBackground.SetActive(false);
    }
}
