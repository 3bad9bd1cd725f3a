/*
 * Shows one subject stat of an expert as a tinted subject icon and a row of star images.
 * Initialize picks the icon and tint by subject name. It counts filled stars from the player's
 * owned record, or from the expert at level 1 if unowned, and shows the unfilled stars up to the
 * subject's maximum. AnimateStarsToNextLevel later reveals the stars gained between two levels one
 * at a time, using a coroutine that moves a single animated star over each slot. Options can
 * replace the stars with a text, or let the icon show the subject name briefly.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Utilities;
using Model;

namespace View
{

public class ExpertSubjectDisplay : MonoBehaviour
{
  [SerializeField]
  private SpriteDictionary subjectSpriteDictionary;
  [SerializeField]
  private ColorDictionary subjectColorDictionary;
  [SerializeField]
  private Image subjectImage;
  [SerializeField]
  private List<Image> filledStars;
  [SerializeField]
  private List<Image> unfilledStars;
  [SerializeField]
  private Animator starAnimator;
  [SerializeField]
  private RectTransform starAnimatorTransform;
  [SerializeField]
  private Image starAnimatorStarImage;
  [SerializeField]
  private JButton subjectIconButton;
  [SerializeField]
  private GameObject subjectIconPopup;
  [SerializeField]
  private Text subjectIconPopupText;
  [SerializeField]
  private Text subjectLabelText;

  [SerializeField]
  private Text starReplacementText;

  private Expert expert;
  private Question.SubjectType subject;
  private SubjectDisplayOptionsData options;

	/// <summary>
	/// The trigger name is hashed once per instance instead of on every SetTrigger call.
	/// </summary>
	private int starEnterTrigger = Animator.StringToHash("StarEnterTrigger");

  public struct SubjectDisplayOptionsData
  {
    public bool ShowTextOnNoStars;
    public bool PressToShowSubjectName;

    public SubjectDisplayOptionsData(bool showTextOnNoStars = false, bool pressToShowSubjectName = false)
    {
      this.ShowTextOnNoStars = showTextOnNoStars;
      this.PressToShowSubjectName = pressToShowSubjectName;
    }
  }

  public void Initialize(Expert expert, Question.SubjectType subject, SubjectDisplayOptionsData options = default)
  {
    this.expert = expert;
    this.subject = subject;
    this.options = options;

    //Starting state about star animator gameobject and subject icon button
    starAnimator.gameObject.SetActive(false);
    // Both start hidden: the animated star only appears during StarAnimation, and the popup only
    // after a press.
    subjectIconPopup.SetActive(false);

    var playerExpert = PlayerExpertStore.Get(this.expert.Reference);
    var maxStars = this.expert.GetMaxSubjectStat(this.subject);
    var filledStarsCount = 0;

    subjectImage.sprite = subjectSpriteDictionary.Get(this.subject.ToString());
    TintStarsAndLabel(subjectColorDictionary.Get(this.subject.ToString()));
    if (subjectLabelText != null)
    {
      subjectLabelText.text = EnumExtensions.DisplayString(this.subject);
    }

    if (playerExpert != null)
    {
      // The owned record is queried with level -1, while the unowned fallback uses level 1 on the
      // expert.
      filledStarsCount = playerExpert.GetSubjectStat(this.subject, -1);
    }
    else
    {
      filledStarsCount = this.expert.GetSubjectStat(this.subject, 1);
    }

    // Example: maxStars 3, filledStarsCount 0 and ShowTextOnNoStars hide all stars and show the
    // no-expertise text instead.
    var shouldReplaceWithText = this.options.ShowTextOnNoStars && filledStarsCount == 0;
    // The loop is bounded by unfilledStars, so filledStars must hold at least as many images.
    for (int i = 0; i < unfilledStars.Count; i++)
    {
      unfilledStars[i].gameObject.SetActive((i < maxStars) && !shouldReplaceWithText);
      filledStars[i].gameObject.SetActive((i < filledStarsCount));
    }

    // A subject with no maximum stars hides the whole display unless the no-stars text option
    // keeps it visible.
    gameObject.SetActive(maxStars > 0 || this.options.ShowTextOnNoStars);
    if (starReplacementText)
    {
      var showStarReplacementText = filledStarsCount == 0 && this.options.ShowTextOnNoStars;
      starReplacementText.gameObject.SetActive(showStarReplacementText);
      starReplacementText.text = TranslationStore.Get(("use_expert_modal.no_expertise"));
    }

    if (this.options.PressToShowSubjectName)
    {
      subjectIconPopupText.text = EnumExtensions.DisplayString(subject);
      subjectIconButton.SetAction(() =>
      {
        subjectIconPopup.gameObject.SetActive(true);
        // The popup hides itself after 3 seconds. OnDisable also hides it if the display goes
        // inactive first.
        this.Schedule(3.0f, () => subjectIconPopup.gameObject.SetActive(false));
      });
    }
    else
    {
      subjectIconButton.Interactable = false;
    }
  }

  public int AnimateStarsToNextLevel(int level, int nextLevel, float starAnimationDelay, UnityAction onComplete)
  {
    // An inactive display skips the animation but still calls onComplete and reports no gain, so a
    // caller waiting on the callback continues.
    if (!gameObject.activeSelf)
    {
      onComplete.SafeInvoke();
      return 0;
    }

    // Example: stats of 1 at level 2 and 3 at level 3 return 2 and animate slots 1 and 2.
    var oldStatValue = expert.GetSubjectStat(subject, level);
    var newStatValue = expert.GetSubjectStat(subject, nextLevel);
    var statDifference = newStatValue - oldStatValue;

    StartCoroutine(StarAnimation(oldStatValue, newStatValue, starAnimationDelay, onComplete));

    return statDifference;
  }

  /// <summary>
  /// Hides every star, filled or not, and shows the given text in the replacement slot.
  /// </summary>
  public void ReplaceStarsWithText(string text)
  {
    foreach (var star in filledStars)
    {
      star.gameObject.SetActive(false);
    }

    foreach (var star in unfilledStars)
    {
      star.gameObject.SetActive(false);
    }

    starReplacementText.gameObject.SetActive(true);
    starReplacementText.text = text;
  }

  private IEnumerator StarAnimation(int previousStarsCount, int filledStarsCount, float starAnimationDelay, UnityAction onComplete)
  {
    // For each gained slot, the animated star is placed over it and the real star is hidden. After
    // the delay the real star returns and the animated one is hidden.
    for (var i = previousStarsCount; i < filledStarsCount; i++)
    {
      starAnimatorTransform.position = filledStars[i].transform.position;

      filledStars[i].gameObject.SetActive(false);
      starAnimator.gameObject.SetActive(true);

			starAnimator.SetTrigger(starEnterTrigger);

      yield return new WaitForSeconds(starAnimationDelay);

      filledStars[i].gameObject.SetActive(true);
      starAnimator.gameObject.SetActive(false);
    }
    onComplete.SafeInvoke();
  }

  private void TintStarsAndLabel(Color tintColor)
  {
    // Only filled stars and the animated star take the subject tint; unfilled stars keep their own
    // colour.
    filledStars.ForEach(starImg => starImg.color = tintColor );

    if (starAnimatorStarImage != null)
    {
      starAnimatorStarImage.color = tintColor;
    }

    if (subjectLabelText != null)
    {
      subjectLabelText.color = tintColor;
    }
  }

  private void OnDisable()
  {
    subjectIconPopup.gameObject.SetActive(false);
  }
}
}
