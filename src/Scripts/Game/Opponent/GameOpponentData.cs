/*
 * Holds an opponent's profile for display. Level and league tier are fixed at construction, the
 * cosmetics are kept for the avatar, and the name and photo start empty.
 * FetchRandomFacebookOpponentData fills the name and photo from a random profile, or uses a guest
 * name on failure. SetUpAvatarDisplay pushes everything into an avatar display and first supplies
 * a guest name if none is set.
 */
using Model;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    public class GameOpponentData
    {
        private string facebookId;
        private string hat;
        private string frame;
        private string stamp;

        public GameOpponentData(int level, LeagueTier leagueTier, string hat, string frame, string stamp)
        {
            this.Level = level;
            this.LeagueTier = leagueTier;
            this.hat = hat;
            this.frame = frame;
            this.stamp = stamp;
        }
        public string Name { get; set; }
        public Sprite Photo { get; set; }
        public int Level { get; private set; }
        public LeagueTier LeagueTier { get; private set; }

        public void SetUpAvatarDisplay(UserAvatarDisplay avatarDisplay, bool showLevel, bool showName, bool showLeagueTier)
        {
            SetupAvatarDisplayForFbPlayer(avatarDisplay, showLevel, showName, showLeagueTier);
        }

        public void FetchRandomFacebookOpponentData(UnityAction onComplete)
        {
            // Both callbacks, success and failure, end by invoking onComplete.
            FacebookProfileHelper.GetRandomProfileData(OnFbProfileDataFetched, SetNameToGuestAndFireComplete);

            void OnFbProfileDataFetched(FacebookProfileHelper.ProfileData profileData)
            {
                // facebookId is set before SetName, so a profile without a name gets a guest name
                // derived from this id.
                facebookId = profileData.FbId;
                SetName(profileData.Name);
                Photo = profileData.Avatar.SpriteFromTexture2D();
                onComplete.SafeInvoke();
            }

            void SetNameToGuestAndFireComplete()
            {
                SetNameToGuest();
                onComplete.SafeInvoke();
            }
        }
        
        private void SetNameToGuest()
        {
            SetName(null);
        }
        
        /// <summary>
        /// A null or empty name is replaced by a guest name built from facebookId, which is still
        /// null if no profile was fetched.
        /// </summary>
        private void SetName(string name = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                Name = GuestNameHelper.GetGuestName(facebookId);
            }
            else
            {
                Name = name;
            }
        }

        private void SetupAvatarDisplayForFbPlayer(UserAvatarDisplay avatarDisplay, bool showLevel, bool showName, bool showLeagueTier)
        {
            avatarDisplay.InitializeForStranger(facebookId, hat, frame);
            avatarDisplay.ToggleLeagueTier(showLeagueTier);
            avatarDisplay.ToggleUserLevel(showLevel);
            avatarDisplay.ToggleUsername(showName);
            avatarDisplay.SetAvatar(Photo, false);

            // A display set up before any fetch still gets a guest name, and that name is then
            // kept in Name.
            if (string.IsNullOrEmpty(Name))
            {
                SetNameToGuest();
            }

            avatarDisplay.SetUserName(Name);
            avatarDisplay.SetFullUserLevels(Level);
            avatarDisplay.SetLeagueTier(LeagueTier);
        }
    }
}
