// Whether a modal may be closed (close button, back button, ModalView.ForceDismissAll); one that may not (a guided step)
// closes itself.
public enum ModalDismissability
{
	Dismissable,
	NotDismissable
}
