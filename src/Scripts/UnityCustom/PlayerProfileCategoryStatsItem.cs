/*
 * Displays one subject's statistics row: the subject name, an icon looked up by the subject's enum
 * name, the question count, and the correct rate as both a percentage and a slider value. Pressing
 * the button shows an info popup that hides itself after three seconds, and disabling the row
 * hides it at once.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class PlayerProfileCategoryStatsItem : MonoBehaviour
    {
        private const float INFO_STAY_DURATION = 3f;

        [SerializeField] private SpriteDictionary subjectSpriteDictionary;
        [SerializeField] private Text subjectText;
        [SerializeField] private Image icon;
        [SerializeField] private JButton button;

        [SerializeField] private GameObject infoPopup;
        [SerializeField] private Text questionNumText;
        [SerializeField] private Text percentageText;
        [SerializeField] private Slider percentageSlider;

        public void Initialize()
        {
            button.SetAction(EnableInfoPanel);

            // The popup starts hidden and appears only when the button is pressed.
            infoPopup.gameObject.SetActive(false);
        }

        public void UpdateDisplay(Question.SubjectType subject, float correctRate, int questionCount)
        {
            subjectText.text = subject.DisplayString();
            icon.sprite = subjectSpriteDictionary.Get(subject.ToString());
            questionNumText.text = string.Format(TranslationStore.Get("player_profile.questions"), questionCount);
            percentageText.text = TextFormatter.Percent(correctRate);
            // The same correctRate feeds the formatted percentage and the slider, so it should be
            // in the slider's range.
            percentageSlider.value = correctRate;
        }

        private void EnableInfoPanel()
        {
            infoPopup.gameObject.SetActive(true);

            this.Schedule(INFO_STAY_DURATION, () => infoPopup.gameObject.SetActive(false));
        }

        private void OnDisable()
        {
            // Closing the popup on disable means the row never reappears with its popup already
            // open.
            infoPopup.gameObject.SetActive(false);
        }
    }
}
