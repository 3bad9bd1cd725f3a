using UnityEngine;

// The outer wrapper of a modal: showing turns the modal's object on and plays its content animator in, hiding plays it out and turns the object off.
// A modal starts hidden.
public class AnimatedModal : IModal
{
	private readonly MonoBehaviour modalObj;
	private readonly IAnimatableModal modal;

	public AnimatedModal(MonoBehaviour modalObj, IAnimatableModal modal)
	{
		this.modalObj = modalObj;
		this.modal = modal;
		modalObj.gameObject.SetActive(false);
	}

	public IModal OuterModalWrapper { get { return this; } }
	public bool HideWhenOtherModalShowsOnTop { get { return modal.HideWhenOtherModalShowsOnTop; } }
	public ModalDismissability Dismissability { get { return modal.Dismissability; } }
	public MonoBehaviour ModalObj { get { return modalObj; } }

	public void OnShow()
	{
		modalObj.gameObject.SetActive(true);
		modal.OnShow();
		Play(true, modal.OnShowComplete);
	}

	public bool OnHide()
	{
		modal.BeforeHide();
		Play(false, () =>
		{
			modalObj.gameObject.SetActive(false);
			modal.OnHide();
		});
		return true;
	}

	public void OnDismiss()
	{
		modal.OnDismiss();
	}

	public bool HandleBackButton()
	{
		return modal.HandleBackButton();
	}

	private void Play(bool show, UnityEngine.Events.UnityAction onComplete)
	{
		var animator = modal.Animator;
		if (animator == null)
		{
			onComplete();
		}
		else if (show)
		{
			animator.Show(onComplete);
		}
		else
		{
			animator.Hide(onComplete);
		}
	}
}
