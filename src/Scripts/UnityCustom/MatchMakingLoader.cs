/*
 * Sets up the matchmaking screen once, on Start. The current game mode's decorator supplies the
 * stage background and title. Then the local player's avatar and an empty opponent placeholder are
 * spawned.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class MatchMakingLoader : MonoBehaviour
{
    [SerializeField] private SpriteDictionary stageSpriteDictionary;
    [SerializeField] private Image stageImage;
    [SerializeField] private Text stageName;

    [SerializeField] private PrefabInstantiator userAvatarInstantiator;
    [SerializeField] private PrefabInstantiator opponentAvatarInstantiator;

    private void Start()
    {
        LoadStageBackground();
        InitializeAvatars();
    }

    private void LoadStageBackground()
    {
        var decorator = Millionaire.Instance.GameParameters.Mode.Decorator;

        stageImage.sprite = decorator.StageBG(stageSpriteDictionary);
        // Hides the image when the decorator returns no sprite for this stage, instead of showing
        // an empty Image.
        stageImage.gameObject.SetActive(stageImage.sprite != null);
        stageName.text = decorator.Title;
    }

    private void InitializeAvatars()
    {
        var localUserAvatar = userAvatarInstantiator.Instantiate<UserAvatarDisplay>();
        localUserAvatar.InitializeForLocalUser(true);
        localUserAvatar.ToggleUserLevel(false);
        localUserAvatar.ToggleLeagueTier(true);

        // The opponent is not known yet, so its avatar starts empty, with a spinning frame and the
        // missing-avatar icon.
        var opponentAvatar = opponentAvatarInstantiator.Instantiate<UserAvatarDisplay>();
        opponentAvatar.InitializeEmpty();
        opponentAvatar.ToggleFrameSpin(true);
        opponentAvatar.EnableMissingAvatarIcon();
    }
}
