/*
 * Shows one reward tier row: a rank range, a user reward and a team reward. UpdateCurrentUserTier
 * highlights the row and adds the local user's avatar when that user's rank is in range.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class TugOfWarRewardEntry : MonoBehaviour
{
	[SerializeField] private ItemAmountDisplay userRewardDisplay;
	[SerializeField] private ItemAmountDisplay teamRewardDisplay;
    [SerializeField] private Text rankRangeText;
    [SerializeField] private GameObject defaultBackground;
    [SerializeField] private GameObject activeBackground;
    [SerializeField] private PrefabInstantiator avatarInstantiator;

    private TugOfWarBoardInfo.RewardTierData data;
    private UserAvatarDisplay avatar;

    public void Initialize(TugOfWarBoardInfo.RewardTierData data)
    {
        this.data = data;

        // Example ranges: MinRank 51 with MaxRank 0 gives "51+", 3 and 3 gives "3", and 4 and 10
        // gives "4-10".
        if (data.MaxRank < 1)
        {
            rankRangeText.text = this.data.MinRank + "+";
        }
        else if (data.MinRank == data.MaxRank)
        {
            rankRangeText.text = this.data.MinRank.ToString();
        }
        else
        {
            rankRangeText.text = string.Join("-", new string[] {this.data.MinRank.ToString(), this.data.MaxRank.ToString()});
        }
        userRewardDisplay.Initialize(data.UserReward, null, null, data.IconType);
        teamRewardDisplay.Initialize(data.TeamReward);
    }

    public void UpdateCurrentUserTier(int rank)
    {
		bool active = data.RankIsWithinRange(rank);
        defaultBackground.SetActive(!active);
        activeBackground.SetActive(active);

        // The avatar is created once when the rank enters the range and destroyed when it leaves.
        if (active && avatar == null)
        {
            avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
            avatar.InitializeForLocalUser(true);
        }
        else if (!active && avatar != null)
        {
            Destroy(avatar.gameObject);
        }
    }
}
