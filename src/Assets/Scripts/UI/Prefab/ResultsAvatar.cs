/*
 * Sets up an avatar card on a results screen for either the local user or an opponent. It spawns
 * the avatar display through the instantiator and toggles the crown, the god rays and the name
 * label. Each initialize call spawns a new display and points Avatar at it.
 */
using Game;
using Utilities;
//using Utilities.Extensions;
using UnityEngine;
using UnityEngine.UI;
using View;

namespace View
{
    public class ResultsAvatar : MonoBehaviour
    {
        public UserAvatarDisplay Avatar { get; private set; }

        [SerializeField] private GameObject crown;
        [SerializeField] private Text userName;
        [SerializeField] private PrefabInstantiator avatarInstantiator;
        [SerializeField] private GameObject godRays;

        public void InitializeForLocalUser(bool showGodrays, bool showCrown, bool showName)
        {
            Avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
            Avatar.InitializeForLocalUser(false);
            ToggleComponents(showGodrays, showCrown);
            userName.gameObject.SetActive(showName);
            if (showName)
            {
                userName.text = AuthenticationStore.UserName;
            }
        }

        public void InitializeForOpponent(GameOpponentData opponentData, 
                                          bool showCrownAndGodRays, 
                                          bool showLevel)
        {
            // A null opponent hides the whole card and returns early, leaving Avatar as it was.
            gameObject.SetActive(opponentData != null);

            if (opponentData == null)
            {
                return;
            }

            Avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
            opponentData.SetUpAvatarDisplay(Avatar, showLevel, false, true);

            // Opponents use one flag for both crown and god rays, and always show their name.
            ToggleComponents(showCrownAndGodRays, showCrownAndGodRays);
            userName.gameObject.SetActive(true);
            userName.text = opponentData.Name;
        }

        private void ToggleComponents(bool showGodrays, bool showCrown)
        {
            crown.SetActive(showCrown);
            godRays.SetActive(showGodrays);
        }
    }
}
