// A modal that AnimatedModal wraps: it names its content animator and is told when its show and hide animations start and end.
public interface IAnimatableModal : IModal
{
	ModalContentAnimator Animator { get; }

	void OnShowComplete();
	void BeforeHide();
}
