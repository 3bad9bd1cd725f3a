using Velrilix.Library.Web;

public static class VelrilixAuthRefreshResponse {
    // Renews the token from the server's answer to /refresh, and takes the server's clock from it as a sign-in does.
    // A refusal from the server ends the refresh token too (so the player signs in again); no answer at all
    // (off-line) leaves it for another try.
    public static bool RefreshToken(WebResponse response, VelrilixAuthToken token) {
        var renewed = response.Success ? VelrilixAuthLoginResponse.ParseResponse(response.ResponseText) : null;
        if (renewed != null && renewed.Id == token.Id) {
            token.Update(renewed);
            SystemTime.SetServerTime(SystemTime.ConvertMillisToDateTimeUtc(renewed.GetServerTime()));
            return true;
        }
        if (!string.IsNullOrEmpty(response.ResponseText)) {
            token.Invalidate(true);
        }
        return false;
    }
}
