using UnityEngine;
using UnityEngine.Events;
using Utilities;

/// <summary>
/// Base modal. The wrapper drives the lifecycle hooks through PerformWrapperAction, and the tracked
/// state limits Hide and UnHide to the matching state.
/// </summary>
public class GenericModal : EventListeningBehaviour
{
  [SerializeField] private ModalContentAnimator animator;
  [SerializeField] private JButton[] closeButtons;

  private enum ModalDisplayState {Inactive, Shown, Hidden}
  private System.Func<bool> dismissAction;
  private UnityAction onDismissedCallback;
  private UnityAction closeAndBackButtonAction;
  private ModalDisplayState modalDisplayState;

  /// <summary>
  /// true if other modal calls ShowModal while this component is active, and is on top of this modal.
  /// false if this modal should continue to show if another ShowModal is called on top of this modal.
  /// </summary>
  public virtual bool HideWhenOtherModalShowsOnTop { get { return true; } }
  /// <summary>
  /// By default set modal to be dismissable.
  /// </summary>
  /// <value>The dismissability.</value>
  public virtual ModalDismissability Dismissability { get; set; }

  public IModal Wrapper { get; set; }

  public ModalContentAnimator Animator { get { return animator; } }

  public void Dismiss(UnityAction onDismissed)
  {
    onDismissedCallback = onDismissed;
    // dismissAction exists only after InitializeWrapper.
    dismissAction();
  }

  public void Dismiss()
  {
    // Drops any callback left by an earlier Dismiss(onDismissed).
    onDismissedCallback = null;
    dismissAction();
  }

  /// <summary>
  /// Externally hides a modal from view, without destroying it.
  /// </summary>
  public void Hide()
  {
    if (modalDisplayState == ModalDisplayState.Shown)
    {
      Wrapper.OnHide();
    }
  }

  /// <summary>
  /// Reverses the Hide() effect.
  /// </summary>
  public void UnHide()
  {
    if (modalDisplayState == ModalDisplayState.Hidden)
    {
      Wrapper.OnShow();
    }
  }

  public void SetCloseAndBackButtonAction(UnityAction action)
  {
    closeAndBackButtonAction = action;
    foreach (JButton button in closeButtons)
    {
      button.SetAction(action);
    }
  }

  public void ClearDismissCallback()
  {
    onDismissedCallback = null;
  }

  public bool HandleBackButton()
  {
    // Returns false to leave the back press unhandled when the modal cannot be dismissed or has no
    // close action.
    if (Dismissability == ModalDismissability.NotDismissable || closeAndBackButtonAction == null)
    {
      return false;
    }

    closeAndBackButtonAction();
    return true;
  }

  public void InitializeWrapper(System.Func<IModal, bool> dismissAction)
  {
    // Wrapper is the outer animated modal, not the GenericModalWrapper itself, and that is what
    // dismissAction receives.
    Wrapper = new GenericModalWrapper(this, PerformWrapperAction).OuterModalWrapper;
    this.dismissAction = () => dismissAction(Wrapper);
    OnCreate();
  }

  protected virtual void OnCreate() {}

  protected virtual void BeforeShow() {}

  protected virtual void OnShowComplete() {}

  protected virtual void BeforeHide() {}

  protected virtual void OnHideComplete() {}

  private void PerformWrapperAction(GenericModalWrapper.ModalActions action)
  {
    switch (action)
    {
      case GenericModalWrapper.ModalActions.OnDismissed:
        // Marked inactive before the callback runs, so the callback sees the modal as closed.
        modalDisplayState = ModalDisplayState.Inactive;
        onDismissedCallback.SafeInvoke();
        break;
      case GenericModalWrapper.ModalActions.BeforeHide:
        modalDisplayState = ModalDisplayState.Hidden;
        BeforeHide();
        break;
      case GenericModalWrapper.ModalActions.BeforeShow:
        modalDisplayState = ModalDisplayState.Shown;
        BeforeShow();
        break;
      case GenericModalWrapper.ModalActions.OnHideComplete:
        OnHideComplete();
        break;
      case GenericModalWrapper.ModalActions.OnShowComplete:
        OnShowComplete();
        break;
      default:
        break;
    }
  }
}
