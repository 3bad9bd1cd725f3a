/// <summary>
/// Holds a LeanTween id and looks up the live tween from it on each access, giving its duration as
/// delay plus time and cancelling it by id.
/// </summary>
public class RunningTween
{
	public readonly int Id;

	public RunningTween(int id)
	{
		Id = id;
	}

	public RunningTween(LTDescr tween)
	{
		Id = tween.id;
	}

	public float Duration { get { return AssociatedTween.delay + AssociatedTween.time; } }

	public LTDescr AssociatedTween { get { return LeanTween.descr(Id); } }

	public void Cancel(bool callOnComplete = false)
	{
		LeanTween.cancel(Id, callOnComplete);
	}
}
