using UnityEngine;

/// <summary>
/// A generic modal to notify the users of an achievement and celebrate.
/// </summary>
public class CelebrationModal : GenericModal
{
    /// <summary>
    /// Gets a value indicating whether this <see cref="CelebrationModal"/> is hidden when other modal showes on top.
    /// </summary>
    /// <value>
    ///   <c>true</c> if hide when other modal shows on top; otherwise, <c>false</c>.
    /// </value>
    public override bool HideWhenOtherModalShowsOnTop
    {
        get { return false; }
    }

    [SerializeField]
    Animator celebrationAnimator;

    /// <summary>
    /// Both hashes are computed once per instance from the trigger names below. The names must
    /// match the trigger parameters in the animator controller. The constants can follow this line
    /// because a const is fixed at compile time.
    /// </summary>
    readonly int highScoreId = UnityEngine.Animator.StringToHash(HighScore);
    readonly int millionaireId = UnityEngine.Animator.StringToHash(Millionaire);

    const string HighScore = "HighScore";
    const string Millionaire = "Millionaire";

    /// <summary>
    /// Celebration modal's theme data.
    /// </summary>
    public enum CelebrationTheme
    {
        /// <summary>
        /// Represents a HighScore celebration theme.
        /// </summary>
        Highscore,

        /// <summary>
        /// Represents a Millionaire celebration theme.
        /// </summary>
        Millionaire,
    }

    CelebrationModal.CelebrationTheme theme;

    /// <summary>
    /// Initializes the specified theme.
    /// </summary>
    /// <param name="theme">The theme.</param>
    /// <param name="onClose">What to do when the modal closes.</param>
    public void Initialize(CelebrationTheme theme, UnityEngine.Events.UnityAction onClose)
    {
        this.theme = theme;

        // Combining the delegates makes Dismiss run before onClose on close or back. If onClose is
        // null, the combination is just Dismiss.
        SetCloseAndBackButtonAction((UnityEngine.Events.UnityAction)Dismiss + onClose);
    }

    /// <summary>
    /// Plays the celebration animation for the theme once the modal has been shown.
    /// </summary>
    protected override void OnShowComplete()
    {
        // If Initialize was never called, theme keeps its default of Highscore. Any other value
        // plays no animation.
        switch (this.theme)
        {
            case CelebrationTheme.Highscore:
                this.celebrationAnimator.SetTrigger(this.highScoreId);
                break;
            case CelebrationTheme.Millionaire:
                this.celebrationAnimator.SetTrigger(this.millionaireId);
                break;
            default:
                break;
        }
    }
}
