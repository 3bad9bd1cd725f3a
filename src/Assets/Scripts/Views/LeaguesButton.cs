/*
 * Drives a button that shows rank-up and rank-down arrows from league data. Initialize hides both
 * arrows and makes every click hide them before running the caller's action.
 */
using UnityEngine;

public class LeaguesButton : MonoBehaviour
{
    [SerializeField] JButton button;
    [SerializeField] GameObject rankUpIcon;
    [SerializeField] GameObject rankDownIcon;

    public void Initialize(UnityEngine.Events.UnityAction onClick)
    {
        button.SetAction(() =>
        {
            // The arrows stay hidden after a click until UpdateRankArrows sets them again.
            HideRankArrows();
            onClick();
        });
        HideRankArrows();
    }
    
    public void UpdateRankArrows(LeaguesHelper.LeagueDisplayData leagueData)
    {
        rankUpIcon.SetActive(leagueData.RankChangeData.RankIncreased);
        rankDownIcon.SetActive(leagueData.RankChangeData.RankDecreased);
    }

    private void HideRankArrows()
    {
        rankUpIcon.SetActive(false);
        rankDownIcon.SetActive(false);
    }
}
