/*
 * Adapts a GenericModal to the modal interfaces: each lifecycle call is forwarded to the callback
 * given at construction as a ModalActions value, and property reads go through to the modal.
 * OuterModalWrapper builds an AnimatedModal around the modal and this wrapper on first read and
 * returns that same instance afterwards.
 */
using UnityEngine;
using UnityEngine.Events;
using Utilities;

public class GenericModalWrapper : IAnimatableModal, IModal
{
  public enum ModalActions { OnDismissed, BeforeShow, OnShowComplete, BeforeHide, OnHideComplete }
  private IModal outerModalWrapper;

  private GenericModal modal;
  private UnityAction<ModalActions> modalAction;

  public GenericModalWrapper(GenericModal modal, UnityAction<ModalActions> modalAction)
  {
    this.modal = modal;
    this.modalAction = modalAction;
  }

  public IModal OuterModalWrapper {
    get {
      if (outerModalWrapper == null)
      {
        outerModalWrapper = CreateWrappedModal();
      }
      return outerModalWrapper;
    }
  }

  public bool HideWhenOtherModalShowsOnTop
  {
    get { return modal.HideWhenOtherModalShowsOnTop; }
  }

  public ModalDismissability Dismissability
  {
    get { return modal.Dismissability; }
  }

  public MonoBehaviour ModalObj
  {
    get { return modal; }
  }

  public ModalContentAnimator Animator
  {
    get { return modal.Animator; }
  }

  public void OnShow() { modalAction(ModalActions.BeforeShow); }

  /// <summary>
  /// Reports hide-complete straight away and returns true.
  /// </summary>
  public virtual bool OnHide() {
    modalAction(ModalActions.OnHideComplete);
    return true;
  }

  public void OnDismiss() { modalAction(ModalActions.OnDismissed); }

  public void OnShowComplete()
  {
    modalAction(ModalActions.OnShowComplete);
  }

  public virtual void BeforeHide() { modalAction(ModalActions.BeforeHide); }

  public bool HandleBackButton() { return modal.HandleBackButton(); }

  /// <summary>
  /// Virtual, so a subclass can swap the wrapping modal type.
  /// </summary>
  protected virtual IModal CreateWrappedModal()
  {
    return new AnimatedModal(modal, this);
  }
}
