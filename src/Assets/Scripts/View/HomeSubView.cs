/// <summary>
/// Base for home sub-views; OnShown is an empty hook that GoalsView overrides.
/// </summary>
public class HomeSubView : EventListeningBehaviour {
  public virtual void OnShown() {
  }
}
