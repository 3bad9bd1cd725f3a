using UnityEngine.Events;

// Something the results screen plays after the game (a modal...), higher Priority first; calls onComplete when done.
public interface IResultsAction
{
    int Priority { get; }
    void Play(UnityAction onComplete);
}
