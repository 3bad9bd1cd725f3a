/*
 * Turns the server's reply to a link request into a LinkStatus and the credential it named.
 * ParseResponse reads the body through Parse, which yields an empty dictionary for empty,
 * null-mapping or malformed JSON, so the lookups simply leave credential and error null. A
 * successful reply gives Linked unless credentialMissing is set and no credential came back. A
 * failed one is sorted by its error code.
 */
using System.Collections.Generic;
using Velrilix.Library.Web;
using VelrilixServices.LitJson;

// The game server's answer to linking a provider's credential to the player's account.
public class VelrilixLinkResponse {
    private const string LINKED_TO_ANOTHER_ACCOUNT = "credential_linked_to_another_account";

    public LinkStatus Status { get; private set; }
    // The credential the server linked; null when it did not say.
    public string Credential { get; private set; }

    public static VelrilixLinkResponse ParseResponse(WebResponse response, bool credentialMissing) {
        var answer = Parse(response.ResponseText);
        object credential, error;
        answer.TryGetValue("credential", out credential);
        answer.TryGetValue("error", out error);

        var result = new VelrilixLinkResponse { Credential = credential as string };
        if (response.Success) {
            // Example: a successful reply with credentialMissing true and no credential in the
            // body gives NotLinked_Error rather than Linked.
            result.Status = credentialMissing && string.IsNullOrEmpty(result.Credential) ? LinkStatus.NotLinked_Error : LinkStatus.Linked;
        }
        else {
            result.Status = (error as string) == LINKED_TO_ANOTHER_ACCOUNT ? LinkStatus.NotLinked_AccountAlreadyLinked : LinkStatus.NotLinked_Error;
        }
        return result;
    }

    private static Dictionary<string, object> Parse(string text) {
        try {
            return string.IsNullOrEmpty(text) ? new Dictionary<string, object>() : JsonMapper.ToObject<Dictionary<string, object>>(text) ?? new Dictionary<string, object>();
        }
        catch (JsonException) {
            return new Dictionary<string, object>();
        }
    }
}
