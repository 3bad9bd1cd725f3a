using Velrilix.Library.Web;

// The game server's answer to unlinking a provider's credential from the player's account.
public static class VelrilixUnlinkResponse {
    public static bool ParseResponse(WebResponse response) {
        return response.Success;
    }
}
