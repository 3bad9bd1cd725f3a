using VelrilixServices.LitJson;

// The game server's answer to a sign-in (and to a token refresh): the account, its tokens and their lifetimes
// (seconds since the epoch), the server's clock (milliseconds since the epoch) and the credential it signed in with.
public class VelrilixAuthLoginResponse {
    [JsonAlias("id")] public readonly string Id;
    [JsonAlias("access_token")] public readonly string AccessToken;
    [JsonAlias("refresh_token")] public readonly string RefreshToken;
    [JsonAlias("issued_at")] public readonly long IssuedAt;
    [JsonAlias("expires_at")] public readonly long ExpiresAt;
    [JsonAlias("refresh_expires_at")] public readonly long RefreshExpiresAt;
    [JsonAlias("credential")] public readonly string Credential;
    [JsonAlias("server_time")] private readonly long serverTime;

    // The server's time of the answer; the token's issue time when the server did not send its clock.
    public long GetServerTime() {
        return serverTime > 0 ? serverTime : IssuedAt * 1000;
    }

    // Null unless the text is an answer with an account and an access token.
    public static VelrilixAuthLoginResponse ParseResponse(string responseText) {
        try {
            var response = JsonMapper.ToObject<VelrilixAuthLoginResponse>(responseText);
            return response == null || string.IsNullOrEmpty(response.Id) || string.IsNullOrEmpty(response.AccessToken) ? null : response;
        }
        catch (JsonException) {
            return null;
        }
    }
}
