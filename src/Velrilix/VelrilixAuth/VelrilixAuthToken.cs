using VelrilixServices.LitJson;

// The player's session on the game server: the account id, the access token the requests carry and the refresh
// token that renews it, with their expiry (seconds since the epoch) and the environment they were issued for.
// Kept in the PlayerPrefs as JSON.
public class VelrilixAuthToken {
    public VelrilixAuthToken() { }

    public VelrilixAuthToken(string environment, VelrilixAuthLoginResponse response) {
        Environment = environment;
        Id = response.Id;
        Update(response);
    }

    [JsonAlias("environment")] public string Environment { get; set; }
    [JsonAlias("id")] public string Id { get; private set; }
    [JsonAlias("access_token")] public string AccessToken { get; private set; }
    [JsonAlias("refresh_token")] public string RefreshToken { get; private set; }
    [JsonAlias("issue_time")] public long IssueTime { get; private set; }
    [JsonAlias("expiration_time")] public long ExpirationTime { get; private set; }
    [JsonAlias("refresh_expiration_time")] public long RefreshExpirationTime { get; private set; }

    [JsonIgnore]
    public bool IsValid {
        get { return !string.IsNullOrEmpty(AccessToken) && SystemTime.Now.SecondsSinceEpoch() < ExpirationTime; }
    }

    [JsonIgnore]
    public bool ValidRefreshToken {
        get { return !string.IsNullOrEmpty(RefreshToken) && SystemTime.Now.SecondsSinceEpoch() < RefreshExpirationTime; }
    }

    public void Invalidate(bool invalidateRefreshTokenAsWell) {
        ExpirationTime = 0;
        if (invalidateRefreshTokenAsWell) {
            RefreshExpirationTime = 0;
        }
    }

    // Takes the tokens of a new answer of the server (sign-in or refresh) for the same account.
    public void Update(VelrilixAuthLoginResponse response) {
        AccessToken = response.AccessToken;
        RefreshToken = string.IsNullOrEmpty(response.RefreshToken) ? RefreshToken : response.RefreshToken;
        IssueTime = response.IssuedAt;
        ExpirationTime = response.ExpiresAt;
        RefreshExpirationTime = string.IsNullOrEmpty(response.RefreshToken) ? RefreshExpirationTime : response.RefreshExpiresAt;
    }
}
