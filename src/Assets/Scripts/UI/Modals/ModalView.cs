using System;
using System.Collections.Generic;
using UnityEngine;

// The stack of a scene's open modals. Opening puts a modal on top and shows it (hiding the one under it unless that one stays visible
// under others); dismissing takes it off, hides it, reports it dismissed and shows again the modal it had covered.
public class ModalView : MonoBehaviour
{
	private readonly List<IModal> stack = new List<IModal>();
	private readonly HashSet<IModal> covered = new HashSet<IModal>();
	private readonly HashSet<IModal> hiddenByType = new HashSet<IModal>();

	public int NumberOfModalsOnStack { get { return stack.Count; } }

	public IModal TopModal { get { return stack.Count == 0 ? null : stack[stack.Count - 1]; } }

	public void Open(IModal modal)
	{
		if (stack.Remove(modal))
		{
			covered.Remove(modal);
			hiddenByType.Remove(modal);
		}

		IModal top = TopModal;
		if (top != null && top.HideWhenOtherModalShowsOnTop)
		{
			SetHidden(covered, top, true);
		}

		stack.Add(modal);
		modal.OnShow();
	}

	public bool DismissByUserRequest(IModal modal)
	{
		return modal.Dismissability != ModalDismissability.NotDismissable && Dismiss(modal);
	}

	// Dismisses every modal that may be dismissed; one that may not (a guided step between its steps) stays until it dismisses itself.
	public void ForceDismissAll()
	{
		var open = new List<IModal>(stack);
		for (int i = open.Count - 1; i >= 0; i--)
		{
			if (open[i].Dismissability != ModalDismissability.NotDismissable)
			{
				Dismiss(open[i]);
			}
		}
	}

	public void HideTopModalIfOfAMatchingType(List<Type> modalTypes)
	{
		IModal top = TopModal;
		if (top != null && modalTypes.Contains(top.ModalObj.GetType()))
		{
			SetHidden(hiddenByType, top, true);
		}
	}

	public void UnhideTopModalIfOfAMatchingType(List<Type> modalTypes)
	{
		IModal top = TopModal;
		if (top != null && modalTypes.Contains(top.ModalObj.GetType()))
		{
			SetHidden(hiddenByType, top, false);
		}
	}

	private bool Dismiss(IModal modal)
	{
		int index = stack.IndexOf(modal);
		if (index < 0)
		{
			return false;
		}

		bool wasTop = index == stack.Count - 1;
		stack.RemoveAt(index);
		bool visible = IsVisible(modal);
		covered.Remove(modal);
		hiddenByType.Remove(modal);
		if (visible)
		{
			modal.OnHide();
		}
		modal.OnDismiss();

		IModal top = TopModal;
		if (wasTop && top != null && covered.Contains(top))
		{
			SetHidden(covered, top, false);
		}
		return true;
	}

	private bool IsVisible(IModal modal)
	{
		return !covered.Contains(modal) && !hiddenByType.Contains(modal);
	}

	private void SetHidden(HashSet<IModal> reason, IModal modal, bool hidden)
	{
		bool wasVisible = IsVisible(modal);
		if (hidden)
		{
			reason.Add(modal);
		}
		else
		{
			reason.Remove(modal);
		}

		bool visible = IsVisible(modal);
		if (wasVisible && !visible)
		{
			modal.OnHide();
		}
		else if (!wasVisible && visible)
		{
			modal.OnShow();
		}
	}
}
