/*
 * Sets up the avatars shared by the matchmaking and active rivalry views. Usernames are hidden on
 * both avatars, and the opponent's name is written to a separate Text. The player avatar also
 * shows level and league tier.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public static class RivalEventViewUtilities
{
    public static void SetUpPlayerAvatar(PrefabInstantiator userAvatarContainer)
    {
        var userAvatar = userAvatarContainer.Instantiate<UserAvatarDisplay>();
        userAvatar.InitializeForLocalUser();
        userAvatar.ToggleUserLevel(true);
        userAvatar.ToggleLeagueTier(true);
        userAvatar.ToggleUsername(false);
    }

    public static void SetUpOpponentAvatar(PrefabInstantiator opponentAvatarContainer, Text opponentNameText, ActiveRivalry activeRivalry)
    {
        var opponentAvatar = opponentAvatarContainer.Instantiate<UserAvatarDisplay>();
        activeRivalry.RivalOpponentData.SetUpAvatarDisplayLoadingIfNecessary(opponentAvatar);
        opponentNameText.text = activeRivalry.RivalOpponentData.Name;
        opponentAvatar.ToggleUsername(false);
    }
}
