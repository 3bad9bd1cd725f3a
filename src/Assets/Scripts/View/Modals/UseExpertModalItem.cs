/*
 * Shows one expert as a selectable row in the use-expert modal. It builds the expert card and
 * subject display once, picks a glow gradient and face sprite from the expected response's
 * emotion, and wires the button to raise the QuestionUseExpert event with that response. While the
 * expert cools down, a clock polls CoolDownTime, which stops ticking and redraws the row once the
 * expert is ready. Two timer sections share the response, and the speed_up_expert A/B test decides
 * which one is shown and updated.
 */
using UnityEngine.UI;
using UnityEngine;
using Utilities;

namespace View
{
	public class UseExpertModalItem : EventListeningBehaviour
	{
		[SerializeField]
		private PrefabInstantiator expertInstantiator = null;
		[SerializeField]
		private PrefabInstantiator subjectContainer = null;
		[SerializeField]
		private Text nameText = null;
		[SerializeField]
		private JButton button = null;
		[SerializeField]
		private GameObject overlayArea = null;
		[SerializeField]
		private GameObject speedUpIcon = null;
		[SerializeField]
		private UseExpertModalTimerSection normalTimerSection = null;
		[SerializeField]
		private UseExpertModalTimerSection speedUpTimerSection = null;
		[SerializeField]
		private SimpleClock clock = null;
		[SerializeField]
		private GradientImage backgroundGlowImage = null;
		[SerializeField]
		private GradientDictionary backgroundGlowColorDictionary = null;
		[SerializeField]
		private Image chanceFaceImage = null;
		[SerializeField]
		private SpriteDictionary chanceFaceSprites = null;

		private ExpertMenuItem expertItem;
		private ExpertSubjectDisplay subjectDisplay;
		private Model.PlayerExpert expert;
		/// <summary>
		/// Guards Initialize so the card and subject display prefabs are instantiated only once,
		/// however often Refresh runs.
		/// </summary>
		private bool isSetup = false;

		public void Initialize()
		{
			if(!isSetup)
			{
				expertItem = expertInstantiator.Instantiate<ExpertMenuItem>();
				expertItem.Setup();
				subjectDisplay = subjectContainer.Instantiate<ExpertSubjectDisplay>();

				isSetup = true;
			}
		}

		public void Refresh(UseExpertModal.ExpertWithExpertiseData expertWithExpertiseData, Model.Question.SubjectType subject, Game.ActiveQuestion activeQuestion, int totalQuestions, string stageReference)
		{
			// Refresh can be called without a prior Initialize, and this call makes sure the child
			// views exist before they are configured below.
			Initialize();
			expert = expertWithExpertiseData.PlayerExpert;

			nameText.text = expert.Expert.Name;

			// A guaranteed expert always yields a correct, happy response; otherwise the response
			// is computed from the expert, the question and the question count.
			var expertResponse = expertWithExpertiseData.Guaranteed 
				? new Game.PowerUps.ExpertResponse(expert, Game.PowerUps.ExpertResponseType.CORRECT, Game.PowerUps.ExpertResponseEmotion.HAPPY) 
				: Game.PowerUps.GetExpertResponse(expert, activeQuestion, totalQuestions);
			
			// Any emotion outside these three cases leaves the glow and face sprite as they were.
			switch(expertResponse.Emotion)
			{
			case Game.PowerUps.ExpertResponseEmotion.HAPPY:
				backgroundGlowImage.Gradient = backgroundGlowColorDictionary.Get("likely");
				chanceFaceImage.sprite = chanceFaceSprites.Get("happy");
				break;
			case Game.PowerUps.ExpertResponseEmotion.NEUTRAL:
				backgroundGlowImage.Gradient = backgroundGlowColorDictionary.Get("neutral");
				chanceFaceImage.sprite = chanceFaceSprites.Get("neutral");
				break;
			case Game.PowerUps.ExpertResponseEmotion.SAD:
				backgroundGlowImage.Gradient = backgroundGlowColorDictionary.Get("unlikely");
				chanceFaceImage.sprite = chanceFaceSprites.Get("sad");
				break;
			}

			expertItem.Initialize(0, expert.Expert, 0, null, new ExpertMenuItem.ExpertOptionsData(false, true, false, true, false, true, true, false));
			// Exactly one timer section is shown: the normal one when the speed_up_expert test is
			// inactive, the speed-up one when it is active. The other section deactivates itself
			// in Initialize.
			normalTimerSection.Initialize(!ABTests.IsActive("speed_up_expert"), expertResponse, stageReference);
			speedUpTimerSection.Initialize(ABTests.IsActive("speed_up_expert"), expertResponse, stageReference);
			subjectDisplay.Initialize(expert.Expert, subject, new ExpertSubjectDisplay.SubjectDisplayOptionsData(true, false));
			if(expertWithExpertiseData.Guaranteed)
			{
				subjectDisplay.ReplaceStarsWithText(TranslationStore.Get("expert_guaranteed"));
			}
			UpdateDisplay();

			// Only a cooling-down expert gets a ticking clock, and CoolDownTime stops it once the
			// expert becomes ready.
			if(!expert.IsReady)
			{
				clock.Initialize(CoolDownTime);
				clock.StartTicking();
			}

			button.SetAction(EventManager.Action(EventKeys.QuestionUseExpert, expertResponse));

			// Every QuestionUseExpert event, including the one raised by a timer section's use-now
			// purchase, redraws the readiness-dependent parts of this row.
			this.Listen<Game.PowerUps.ExpertResponse>(EventKeys.QuestionUseExpert, 
			(exp) =>
			{
				UpdateDisplay();
			});
		}
		
		/// <summary>
		/// Clock callback. On each tick it refreshes the speed-up section's remaining-time text.
		/// Once the expert is ready it stops the clock, redraws the row and returns zero; otherwise
		/// it returns the discounted remaining time.
		/// </summary>
		private System.TimeSpan CoolDownTime()
		{
            if (ABTests.IsActive("speed_up_expert"))
			{
        		speedUpTimerSection.UpdateTimeRemainingText();
			}

			if(expert.IsReady)
			{
				clock.StopTicking();
				UpdateDisplay();
				return System.TimeSpan.Zero;
			}
			return expert.TimeRemaining.AfterDiscount;
		}

		/// <summary>
		/// A ready expert gets an interactive button with the subject display and chance face
		/// visible and no overlay, and a cooling-down expert gets the reverse.
		/// </summary>
		private void UpdateDisplay()
		{
            bool isReady = expert.IsReady;
			
			overlayArea.SetActive(!isReady);
			button.Interactable = isReady;
			
			subjectContainer.gameObject.SetActive(isReady);
			chanceFaceImage.gameObject.SetActive(isReady);
			
			UpdateSpeedUpIcon();
            if (ABTests.IsActive("speed_up_expert"))
			{
        		speedUpTimerSection.UpdateDisplay();
			}
            else
			{
        		normalTimerSection.UpdateDisplay();
			}
		}

		/// <summary>
		/// A ready expert shows the icon if it qualifies for a time discount, while a cooling-down
		/// one shows it if its remaining time is already discounted.
		/// </summary>
		private void UpdateSpeedUpIcon()
		{
			var isEligibleForSpeedUp = expert.IsReady 
				? expert.EligibleForTimeDiscount 
				: expert.TimeRemaining.IsDiscounted;
			
			speedUpIcon.SetActive(isEligibleForSpeedUp);
		}
	}
}
