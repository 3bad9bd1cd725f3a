/// <summary>
/// Bundles mini-store data with optional lobby-store data. Unless told otherwise, the mini store is
/// preferred exactly when no lobby data is given.
/// </summary>
public struct GoToStoreData
{
  public readonly MiniStoreData MiniStoreData;
  public readonly LobbyStoreData? LobbyStoreData;
  public bool PreferMiniStore;

  public GoToStoreData(MiniStoreData miniStoreData, LobbyStoreData? lobbyStoreData = null) : this(miniStoreData, lobbyStoreData, !lobbyStoreData.HasValue) { }

  public GoToStoreData(MiniStoreData miniStoreData, LobbyStoreData? lobbyStoreData, bool preferMiniStore)
  {
    MiniStoreData = miniStoreData;
    LobbyStoreData = lobbyStoreData;
    PreferMiniStore = preferMiniStore;
  }
}
