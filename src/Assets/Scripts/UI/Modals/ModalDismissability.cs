// Whether the user may close a modal (close button, back button). ModalView.ForceDismissAll closes it either way.
public enum ModalDismissability
{
	Dismissable,
	NotDismissable
}
