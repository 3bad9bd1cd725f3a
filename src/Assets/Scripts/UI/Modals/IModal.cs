using UnityEngine;

// A modal as the ModalView stack sees it: shown when it comes on top, hidden when another covers it, dismissed when it leaves the stack.
public interface IModal
{
	IModal OuterModalWrapper { get; }
	bool HideWhenOtherModalShowsOnTop { get; }
	ModalDismissability Dismissability { get; }
	MonoBehaviour ModalObj { get; }

	void OnShow();
	bool OnHide();
	void OnDismiss();
	bool HandleBackButton();
}
