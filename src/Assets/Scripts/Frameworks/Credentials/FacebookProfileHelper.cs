/*
 * Fetches the name and avatar of a randomly chosen Facebook id, retrying with fresh ids until a
 * complete profile arrives, all under one overall timeout. GetRandomProfileData registers the
 * timeout and starts the retry loop, which calls FetchRandomProfileData once per attempt. Each
 * attempt sends the picture and name requests together and reports back once both have answered,
 * whether they succeeded or not. ProfileData.IsValid decides whether an attempt is accepted.
 */
using UnityEngine;

public static class FacebookProfileHelper
{
    public static int RandomProfilePhotoPixelSize
    {
        get 
        {
            return SettingsStore.GetInt("facebook_profile_picture_large_px");
        }
    }

    public class ProfileData
    {
        public ProfileData(string fbId)
        {
            FbId = fbId;
        }

        public string FbId { get; private set; }
        public string Name { get; set; }
        public Texture2D Avatar { get; set; }

        public bool IsValid()
        {
            if (string.IsNullOrEmpty(FbId))
            {
                return false;
            }
            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }
            if (Avatar == null || !Avatar.TextureIsValid())
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The timeout and the fetch race each other. Whichever finishes first unregisters the timeout
    /// or fires it, and the TimeoutPending checks make the later path return without doing
    /// anything, so a late fetch result cannot call a callback again after a timeout.
    /// </summary>
    public static void GetRandomProfileData(UnityEngine.Events.UnityAction<ProfileData> onSuccess, UnityEngine.Events.UnityAction onFailure)
    {
        string timeoutReference = TimeoutHelper.Instance.RegisterTimeout(SettingsStore.GetFloat("random_fb_fetch.timeout"), () => 
        {
            onFailure();
        });
        FetchRandomProfileDataAndRetryIfInvalid(profileData => 
        {
            if (!TimeoutHelper.Instance.TimeoutPending(timeoutReference))
            {
                return;
            }
            TimeoutHelper.Instance.UnregisterTimeout(timeoutReference);
            onSuccess(profileData);
        }, 
        () => 
        {
            if (!TimeoutHelper.Instance.TimeoutPending(timeoutReference))
            {
                return;
            }
            TimeoutHelper.Instance.UnregisterTimeout(timeoutReference);
            onFailure();
        }, 
        0);
    }

    private static void FetchRandomProfileDataAndRetryIfInvalid(UnityEngine.Events.UnityAction<ProfileData> onSuccess, UnityEngine.Events.UnityAction onFailure, int tries)
    {
        FetchRandomProfileData(profileData => 
        {
            if (profileData.IsValid())
            {
                onSuccess(profileData);
                return;
            }
            // tries starts at 0, so a max_retries of 2 allows attempts 0, 1 and 2, which is three
            // fetches, each with a new random id, before onFailure is called.
            int maxTries = SettingsStore.GetInt("random_fb_fetch.max_retries");
            if (tries >= maxTries)
            {
                onFailure();
                return;
            }
            FetchRandomProfileDataAndRetryIfInvalid(onSuccess, onFailure, tries + 1);
            return;
        });
    }

    private static void FetchRandomProfileData(UnityEngine.Events.UnityAction<ProfileData> onComplete)
    {
        string randomFbId = FacebookManager.GenerateRandomFacebookId();
        ProfileData profileData = new ProfileData(randomFbId);
        GroupLock grouplock = new GroupLock();
        // Each failure callback is the key itself, so the lock still opens when a request fails,
        // leaving Avatar or Name null for IsValid to reject.
        grouplock.OnUnlock += () => onComplete(profileData);
        UnityEngine.Events.UnityAction avatarKey = grouplock.GetNewKey();
        UnityEngine.Events.UnityAction nameKey = grouplock.GetNewKey();
        FacebookManager.FetchFbProfilePictureUsingBestAuthToken(randomFbId, photo => 
        {
            profileData.Avatar = photo;
            avatarKey();
        }, avatarKey, RandomProfilePhotoPixelSize);
        FacebookManager.FetchFbUserNameUsingBestAuthToken(randomFbId, (fname, lname) => 
        {
            // Only the first name is stored as Name; lname is ignored.
            profileData.Name = fname;
            nameKey();
        }, nameKey);
    }
}
