/*
 * Shows the team-versus-opponent split as a slider with both team icons. It stays hidden when
 * there is no versus board score.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

public class TugOfWarSlider : MonoBehaviour
{
	[SerializeField] private Slider slider;
	[SerializeField] private Image teamIcon;
	[SerializeField] private Image oponentIcon;

	public float Value
	{
		set
		{
			// Setting a value always shows the slider, even when Initialize hid it.
			gameObject.SetActive(true);
			slider.value = value;
		}
	}

	public void Initialize(CollectionEvent evnt)
	{
		gameObject.SetActive(evnt.TugOfWarBoards.VsBoardScore != null);
		teamIcon.SetSpriteHideIfNull(evnt.Icon);
		oponentIcon.SetSpriteHideIfNull(evnt.GetAsset<Sprite>(evnt.TugOfWarBoards.OtherTeam));
		slider.value = evnt.TugOfWarBoards.CurrentTeamPercentage(evnt);
	}
}
