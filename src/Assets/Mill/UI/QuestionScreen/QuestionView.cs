using System.Collections.Generic;
using Game;
using Model;
using UnityEngine;
using UnityEngine.UI;

// The question screen that QuestionController drives: the question, its four answers (View.Answer reports a
// click with EventKeys.QuestionAnswerUiElementTapped and EventKeys.QuestionAnswer), the prize at stake, the
// answer clock (EventKeys.QuestionTimeOut when it runs out), the walk-away button (EventKeys.QuestionWalkAway)
// and the power-up buttons. After ShowResult it shows the result for a while, then triggers EventKeys.QuestionComplete.
public class QuestionView : MonoBehaviour
{
    [SerializeField] private Text stageTitleText;
    [SerializeField] private Text questionText;
    [SerializeField] private Text cashText;
    [SerializeField] private Text timerText;
    [SerializeField] private TweenAnimator tweenAnimator;
    [SerializeField] private View.Answer answerA;
    [SerializeField] private View.Answer answerB;
    [SerializeField] private View.Answer answerC;
    [SerializeField] private View.Answer answerD;
    [SerializeField] private JButton walkAwayButton;
    [SerializeField] private List<View.PowerUpButton> powerUpButtons = new List<View.PowerUpButton>();

    private View.Answer[] answers;
    private float timeLeft;
    private bool timerRunning;
    private bool timerPaused;
    private float resultTimeLeft = -1f;

    public void Initialize(IDecorator decorator, PowerUpTracker powerUpTracker, CollectionEvent collectionEvent)
    {
        answers = new[] { answerA, answerB, answerC, answerD };
        foreach (View.Answer answer in answers)
        {
            answer.Initialize(tweenAnimator);
        }
        stageTitleText.text = decorator.Title;
        walkAwayButton.SetAction(() => EventManager.Trigger(EventKeys.QuestionWalkAway));
        powerUpButtons.ForEach(button => button.Initialize(Millionaire.Instance.User, powerUpTracker));
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        timerRunning = false;
        gameObject.SetActive(false);
    }

    public void UpdateForNewQuestion(ActiveQuestion activeQuestion, bool walkAwayEnabled, bool isViaPowerup)
    {
        questionText.text = activeQuestion.Question.Text;
        cashText.text = TextFormatter.Cash(activeQuestion.TierInfo.CashAmount);
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i].UpdateAnswer(activeQuestion.Answers[i], isViaPowerup, i * 0.1f);
        }
        HideAnswers(activeQuestion.DisabledAnswers);
        // the console's GameToggleCheats: the right answer shows as the sure pick
        if (PlayerPrefs.GetInt("Debug_DisplayCorrectAnswer") == 1) ShowPercentages(activeQuestion.Answers.ConvertAll(answer => answer.Correct ? 1f : 0f));
        walkAwayButton.gameObject.SetActive(walkAwayEnabled);
        walkAwayButton.Interactable = walkAwayEnabled;
        // a power-up can be used once per question; a swapped question is still the same turn
        powerUpButtons.ForEach(button => button.UpdateQuantityAndEnabled(Millionaire.Instance.User, false, !isViaPowerup));
        resultTimeLeft = -1f;
        if (!isViaPowerup)
        {
            ResetTimer();
            timerPaused = false;
        }
        timerRunning = true;
        UpdateTimerText();
    }

    public void PauseTimer()
    {
        timerPaused = true;
    }

    public void ResumeTimer()
    {
        timerPaused = false;
    }

    public void ResetTimer()
    {
        timeLeft = SettingsStore.GetFloat("answer_time");
        UpdateTimerText();
    }

    public void RefreshPowerupButtons()
    {
        powerUpButtons.ForEach(button => button.UpdateQuantityAndEnabled(Millionaire.Instance.User, false, false));
    }

    // A used power-up stays spent for this question and gives the clock its bonus time.
    public void OnUsePowerup(PowerUp powerUp)
    {
        foreach (View.PowerUpButton button in powerUpButtons)
        {
            bool used = button.PowerUp.Reference == powerUp.Reference;
            button.UpdateQuantityAndEnabled(Millionaire.Instance.User, used, false);
        }
        timeLeft += powerUp.BonusTime;
        UpdateTimerText();
    }

    public void ShowPercentages(List<float> percentages)
    {
        int maxIndex = percentages.MaxElementIdx();
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i].ShowPercentage(percentages[i], i == maxIndex);
        }
    }

    public void ResetQuestionResults()
    {
        foreach (View.Answer answer in answers)
        {
            answer.ResetStatus();
            answer.HidePercentage();
            answer.HideExpert();
        }
    }

    public void ShowExpertOnAnswer(Expert expert, int answerIndex)
    {
        answers[answerIndex].ShowExpert(expert);
    }

    public void ShowFriendExpertOnAnswer(Sprite avatar, int answerIndex)
    {
        answers[answerIndex].ShowFriendExpert(avatar);
    }

    public void HideAnswers(List<int> answerIndices)
    {
        answerIndices.ForEach(index => answers[index].HideText());
    }

    // The answers picked and wrong so far (an extra life lets the player try again without them).
    public List<int> GetWrongAnswers()
    {
        var wrongAnswers = new List<int>();
        for (int i = 0; i < answers.Length; i++)
        {
            if (answers[i].HasSelectedAndWrong())
            {
                wrongAnswers.Add(i);
            }
        }
        return wrongAnswers;
    }

    public void ResetWrongAnswers()
    {
        foreach (View.Answer answer in answers)
        {
            answer.ResetStatus();
        }
    }

    // Reveals the right answer (and the wrong pick), then ends the question after the result time.
    public void ShowResult()
    {
        timerRunning = false;
        walkAwayButton.Interactable = false;
        powerUpButtons.ForEach(button => button.SetInteractable(false));
        foreach (View.Answer answer in answers)
        {
            answer.ShowStatus();
        }
        resultTimeLeft = SettingsStore.GetFloat("question_result_time");
    }

    private void Update()
    {
        if (timerRunning && !timerPaused)
        {
            timeLeft -= Time.deltaTime;
            UpdateTimerText();
            if (timeLeft <= 0f)
            {
                // stays paused at zero: an extra life resets and resumes it, otherwise ShowResult stops it
                timerPaused = true;
                EventManager.Trigger(EventKeys.QuestionTimeOut);
            }
        }

        if (resultTimeLeft >= 0f)
        {
            resultTimeLeft -= Time.deltaTime;
            if (resultTimeLeft < 0f)
            {
                EventManager.Trigger(EventKeys.QuestionComplete);
            }
        }
    }

    private void UpdateTimerText()
    {
        timerText.text = Mathf.Max(0, Mathf.CeilToInt(timeLeft)).ToString();
    }
}
