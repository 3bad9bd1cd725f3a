// The outcome of linking a provider's credential to the player's account.
public enum LinkStatus {
    Linked,
    NotLinked_AccountAlreadyLinked,
    NotLinked_DoesntMatchLinkedAccount,
    NotLinked_Error
}
