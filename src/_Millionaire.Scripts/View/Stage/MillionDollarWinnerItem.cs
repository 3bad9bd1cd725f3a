/*
 * Shows a winner's avatar: hidden when no entry is given, built from the entry's JSON data for
 * other users, and from the local profile when the entry's id matches AuthenticationStore.UserId.
 */
using UnityEngine;
using Utilities;

public class MillionDollarWinnerItem : MonoBehaviour
{
    [SerializeField] private PrefabInstantiator avatarInstantiator;
    private UserAvatarDisplay avatar;

    public void Initialize(LeaderboardManager.Entity entity)
    {
        avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();

        if (entity == null)
        {
            avatar.gameObject.SetActive(false);
            return;
        }

        if (entity.EntityId != AuthenticationStore.UserId)
        {
            // Empty data yields a default EntityData instead of being parsed.
            var data = string.IsNullOrEmpty(entity.Data) ? new LeaderboardHelper.EntityData() : UkenServices.LitJson.JsonMapper.ToObject<LeaderboardHelper.EntityData>(entity.Data);
            avatar.InitializeForStranger(data.FbId, data.AvatarHat, data.AvatarFrame, true);
        }
        else
        {
            avatar.InitializeForLocalUser(true);
        }
    }

    /// <summary>
    /// Needs Initialize to have created the avatar first.
    /// </summary>
    public void LoadAvatar()
    {
        avatar.LoadAvatarForStranger();
    }
}
