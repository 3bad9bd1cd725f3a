/*
 * Drives one answer button on the question screen. UpdateAnswer loads a model answer and resets
 * the button, a tap raises the answer events, and ShowStatus reveals correct or wrong through
 * animator triggers. Helpers can overlay a percentage hint or an expert avatar on the answer. When
 * animated, the new text is applied only once the button has been flattened vertically, so the
 * swap happens while it is not visible, and then the button scales back up. Initialize must run
 * before any tap or HideText, because both use the shared tween animator.
 */
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Utilities;
using Object = UnityEngine.Object;

namespace View {
    public class Answer : MonoBehaviour {
        [SerializeField] private Color percentageTextColor;
        [SerializeField] private Color percentageTextColorMax;
        [SerializeField] private Sprite percentageSprite;
        [SerializeField] private Sprite percentageSpriteMax;
        [SerializeField] private Text text;
        [SerializeField] private JButton button;
        [SerializeField] private Animator answerAnimator;
        [SerializeField] private GameObject content;
        [SerializeField] private GameObject percentage;
        [SerializeField] private Image percentageImage;
        [SerializeField] private Text percentageText;
        [SerializeField] private PrefabInstantiator expertInstantiator;
        [SerializeField] private PrefabInstantiator avatarInstantiator;

        private TweenAnimator tweenAnimator;
        private Model.Answer answer;
        private bool selected;
        private string answerText;
        /// <summary>
        /// Animator parameter names are hashed once here, so each trigger call avoids a string
        /// lookup.
        /// </summary>
        private int selectedId = Animator.StringToHash("Selected");
        private int correctId = Animator.StringToHash("Correct");

        public void Initialize(TweenAnimator tweenAnimator) {
            this.tweenAnimator = tweenAnimator;
        }

        public void UpdateAnswer(Model.Answer answer, bool animate, float delayTime) {
            this.answerText = answer.Text;
            if (animate) {
                // Flattens the button to zero height over 0.2 s after delayTime. OnButtonFlipped
                // then sets the text and scales it back, so the old text stays visible until the
                // flip.
                LeanTween.scale(gameObject, new Vector3(1f, 0f, 1f), 0.2f).setDelay(delayTime).SetOnComplete(OnButtonFlipped);
            } else {
                content.transform.localPosition = Vector3.zero;
                text.text = answerText;
            }
            this.answer = answer;
            button.Interactable = true;
            selected = false;
            HidePercentage();
            HideExpert();
            // The tap action is rebound on every update, and the button is made interactable again
            // after ShowStatus or HideText disabled it.
            button.SetAction(() => { QuestionClick(); });
        }

        public void ShowStatus() {
            // The correct answer always plays Correct, whether or not it was chosen. A wrong
            // answer animates only if it was the selected one, and other wrong answers stay
            // unchanged. The button is then locked, so no second tap registers.
            if (answer.Correct) {
                answerAnimator.SetTrigger(correctId);
            } else if (selected) {
                answerAnimator.SetTrigger(selectedId);
            }
            button.Interactable = false;
        }

        public bool HasSelectedAndWrong() {
            return !answer.Correct && selected;
        }

        public void ResetStatus() {
            selected = false;
        }

        public void HideText() {
            this.answerText = string.Empty;
            tweenAnimator.PlayAnimationByName("hideanswer", content);
            HidePercentage();
            HideExpert();
            button.Interactable = false;
        }

        public void ShowPercentage(float value, bool isMax) {
            // The hint appears only when the label currently shows text and the value is positive.
            // Otherwise it is hidden. isMax switches both the color and the sprite to their
            // highlighted variants.
            if (!text.text.IsEmpty() && value > 0) {
                percentageText.text = TextFormatter.Percent(value, true);
                percentageText.color = isMax ? percentageTextColorMax : percentageTextColor;
                percentageImage.sprite = isMax ? percentageSpriteMax : percentageSprite;
                percentage.SetActive(true);
            } else {
                percentage.SetActive(false);
            }
        }

        public void HidePercentage() {
            percentage.SetActive(false);
        }

        public void ShowExpert(Expert expert) {
            // Any earlier instance is destroyed first, so repeated calls leave a single expert
            // item under this answer.
            expertInstantiator.DestroyObject();
			var expertMenuItem = expertInstantiator.Instantiate<ExpertMenuItem>();
			var expertOptionsData = new ExpertMenuItem.ExpertOptionsData(false, false, false);
			expertMenuItem.Initialize(0, expert, 0, null, expertOptionsData);
		}

        public void ShowFriendExpert(Sprite profilePic) {
            avatarInstantiator.DestroyObject();
            var avatarDisplay = avatarInstantiator.Instantiate<UserAvatarDisplay>();
            avatarDisplay.InitializeEmpty();
            avatarDisplay.SetAvatar(profilePic);
        }

        public void HideExpert() {
            expertInstantiator.DestroyObject();
            avatarInstantiator.DestroyObject();
        }

        private void QuestionClick() {
            // Taps are ignored while the tween animator is busy. selected is set before the events
            // fire, so it already reads true when HasSelectedAndWrong or ShowStatus run later.
            if (!tweenAnimator.IsAnimating) {
                selected = true;
                EventManager.Trigger(EventKeys.QuestionAnswerUiElementTapped, text.text);
                EventManager.Trigger(EventKeys.QuestionAnswer, answer);
            }
        }

        private void OnButtonFlipped() {
            text.text = answerText;
            content.transform.localPosition = Vector3.zero;
            LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.2f);
        }

        #region Animator

        /// <summary>
        /// Grouped under Animator; raises QuestionComplete with no payload.
        /// </summary>
        private void AnswerAnimationEnd() {
            EventManager.Trigger(EventKeys.QuestionComplete);
        }

        #endregion
    }
}
