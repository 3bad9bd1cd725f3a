/// <summary>
/// Shows static leagues info in a modal that dismisses on close or back.
/// </summary>
public class LeaguesInfoModal: GenericModal {
  public void Initialize() {
    SetCloseAndBackButtonAction(Dismiss);
  }
}
