/*
 * Shows the Facebook sign-in reward amount from settings. The sticker stays visible only while the
 * player has neither signed into Facebook nor authenticated with its provider, and it rechecks on
 * every AuthUpdate event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace View
{
  public class FBIncentiveSticker : EventListeningBehaviour
  {
    [SerializeField]
    private Text rewardAmount;

    protected override void Awake()
    {
      base.Awake();
      rewardAmount.text = SettingsStore.GetInt("facebook_sign_in_reward_amount").ToString();
      UpdateVisibility();

      Listen(EventKeys.AuthUpdate, UpdateVisibility);
    }

    private void UpdateVisibility()
    {
      gameObject.SetActive(!StandAloneAuthHelper.HasSignedIntoFacebook && !AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider));
    }
  }
}
