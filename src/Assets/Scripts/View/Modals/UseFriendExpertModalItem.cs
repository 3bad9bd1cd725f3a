/*
 * Shows one friend as a selectable expert in the modal, with name, avatar, star count and a body
 * that depends on the friend's state. SetUsability first resets every state-specific element and
 * then configures a single state. An available friend gets a computed response wired to the use
 * button, subject stars and an emotion glow. A cooling-down friend gets an overlay and a ticking
 * clock, an untagged friend gets an unavailable overlay, and any other state hides the row. The
 * clock polls CooldownTimer, which switches the row back to available once the configured cooldown
 * hours have passed since the last use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View
{
	public class UseFriendExpertModalItem : EventListeningBehaviour
	{
		[SerializeField] 
		private GradientImage backgroundGlowImage = null;
		[SerializeField] 
		private GradientDictionary backgroundGlowColorDictionary = null;
		[SerializeField] 
		private JButton useButton = null;
		[SerializeField] 
		private Text friendName = null;
		[SerializeField] 
		private PrefabInstantiator friendAvatar = null;
		[SerializeField] 
		private GameObject noStarsContainer = null;
		[SerializeField] 
		private Image subjectImage = null;
		[SerializeField] 
		private SpriteDictionary subjectSpriteDictionary = null;
		
		[SerializeField] 
		private List<GameObject> filledStars = null;
		
		[SerializeField] 
		private Text totalStars = null;
		[SerializeField] 
		private Image faceChanceSprite = null;
		[SerializeField] 
		private SpriteDictionary faceChanceSpriteDictionary = null;	
		
		[SerializeField] 
		private GameObject overlayArea = null;
		[SerializeField] 
		private GameObject cooldownContainer = null;
		[SerializeField] 
		private SimpleClock cooldownRemaining = null;
		
		[SerializeField]
		private GameObject unavailableContainer = null;

		/// <summary>
		/// Initialize stores these values for SetUsability and for the cooldown callback, which
		/// calls SetUsability again later.
		/// </summary>
		private FriendExpertManager.FriendExpertInfo friendExpertInfo;
		private Game.ActiveQuestion activeQuestion;
		private int totalQuestions;
		
		public void Initialize(FriendExpertManager.FriendExpertInfo friendExpertInfo, Game.ActiveQuestion activeQuestion, int totalQuestions)
		{
			this.friendExpertInfo = friendExpertInfo;
			this.activeQuestion = activeQuestion;
			this.totalQuestions = totalQuestions;

			SetNameAndAvatar();
			SetUsability(friendExpertInfo.State);
		}

		private void SetNameAndAvatar()
		{
			var userAvatarDisplay = friendAvatar.Instantiate<UserAvatarDisplay>();
			userAvatarDisplay.InitializeEmpty();
			userAvatarDisplay.ToggleLeagueTier(true);
			totalStars.text = friendExpertInfo.TotalStars.ToString();

			// A user id missing from the friend list leaves the name blank and the avatar in its
			// empty state.
			if (FriendManager.Friends.ContainsKey(friendExpertInfo.UserId))
			{
				friendName.text = FriendManager.Friends[friendExpertInfo.UserId].DisplayName;
				userAvatarDisplay.SetAvatar(FriendManager.Friends[friendExpertInfo.UserId].DisplayAvatar);	
			}
			else
			{
				friendName.text = string.Empty;
			}
		}
		
		private void SetUsability(FriendExpertManager.FriendExpertState state)
		{
			// Resetting first matters because the cooldown callback calls SetUsability again. The
			// Available case never hides the overlay or cooldown container, so without this reset
			// they would stay visible.
			ResetDefaults();
			
			switch (state)
			{
				case FriendExpertManager.FriendExpertState.Available:
					var response = Game.PowerUps.GetFriendExpertResponse(friendExpertInfo, activeQuestion, totalQuestions);
					useButton.SetAction(EventManager.Action(EventKeys.QuestionUseFriendExpert, response));
					
					SetFriendRating();
					SetEmotionAndGlow(response);

					break;
				case FriendExpertManager.FriendExpertState.Cooldown:
					overlayArea.SetActive(true);
					cooldownContainer.SetActive(true);

					subjectImage.gameObject.SetActive(false);

					cooldownRemaining.Initialize(CooldownTimer);
					cooldownRemaining.StartTicking();

					break;
				
				case FriendExpertManager.FriendExpertState.UnTagged:
					overlayArea.SetActive(true);
					unavailableContainer.SetActive(true);
					subjectImage.gameObject.SetActive(false);
					
					break;
				default:
					gameObject.SetActive(false);
					break;
			}
		}

		private void ResetDefaults()
		{
			subjectImage.gameObject.SetActive(true);
			
			noStarsContainer.gameObject.SetActive(false);

			foreach (var star in filledStars)
			{
				star.gameObject.SetActive(false);
			}

			backgroundGlowImage.gameObject.SetActive(false);
			faceChanceSprite.gameObject.SetActive(false);

			overlayArea.SetActive(false);
			
			cooldownContainer.SetActive(false);
			// Stopping the clock here keeps a previous cooldown from ticking after the state
			// changes.
			cooldownRemaining.StopTicking();
			
			unavailableContainer.SetActive(false);
		}
		
		private void SetFriendRating()
		{
			// The subject enum's name is the key into the sprite dictionary.
			subjectImage.sprite = subjectSpriteDictionary.Get(activeQuestion.Question.Subject.ToString());
			var specificRating = friendExpertInfo[activeQuestion.Question.Subject];

			// A rating of zero shows the no-stars container instead of stars. Otherwise the first
			// N star objects are enabled; for example, a rating of 3 enables filledStars[0]
			// through filledStars[2].
			if (specificRating == 0)
			{
				noStarsContainer.gameObject.SetActive(true);
				return;
			}

			for (var i = 0; i < specificRating; i++)
			{
				filledStars[i].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Maps the response emotion to a glow gradient and a face sprite, using the same
		/// dictionary keys as the expert row.
		/// </summary>
		private void SetEmotionAndGlow(Game.PowerUps.FriendExpertResponse response)
		{
			backgroundGlowImage.gameObject.SetActive(true);
			faceChanceSprite.gameObject.SetActive(true);
			
			switch(response.Emotion)
			{
				case Game.PowerUps.ExpertResponseEmotion.HAPPY:
					backgroundGlowImage.Gradient = backgroundGlowColorDictionary.Get("likely");
					faceChanceSprite.sprite = faceChanceSpriteDictionary.Get("happy");
					break;
				case Game.PowerUps.ExpertResponseEmotion.NEUTRAL:
					backgroundGlowImage.Gradient = backgroundGlowColorDictionary.Get("neutral");
					faceChanceSprite.sprite = faceChanceSpriteDictionary.Get("neutral");
					break;
				case Game.PowerUps.ExpertResponseEmotion.SAD:
					backgroundGlowImage.Gradient = backgroundGlowColorDictionary.Get("unlikely");
					faceChanceSprite.sprite = faceChanceSpriteDictionary.Get("sad");
					break;
			}
		}

		/// <summary>
		/// Example: with a setting of 24 and a last use 20 hours ago, 24h − 20h = 4h is returned.
		/// With a last use 25 hours ago the difference is −1h, so the row is switched to available
		/// and zero is returned.
		/// </summary>
		private TimeSpan CooldownTimer()
		{
			var currentCooldown = friendExpertInfo.LastTimeUsed;
			// Holds a span of the configured whole hours.
			var totalSeconds = new TimeSpan(SettingsStore.GetInt("friend_expert.cooldown_hours"), 0, 0);
            var diffTime = totalSeconds - (SystemTime.Now - currentCooldown);
			
            if (diffTime <= TimeSpan.Zero)
			{
				SetUsability(FriendExpertManager.FriendExpertState.Available);
				return TimeSpan.Zero;
			}
			
			return diffTime;
		}
	}
}
