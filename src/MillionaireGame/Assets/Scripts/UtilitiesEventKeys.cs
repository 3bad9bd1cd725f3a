// The keys that the shared libraries (sign-in, server time) trigger; EventKeys re-exports the ones the game listens to.
public static class UtilitiesEventKeys
{
	public static readonly EventKey AuthUpdate = new EventKey("AuthUpdate");
	public static readonly EventKey AuthTokenRepaired = new EventKey("AuthTokenRepaired");
	public static readonly EventKey SignInToOtherAccount = new EventKey("SignInToOtherAccount");
	public static readonly EventKey AvatarUpdate = new EventKey("AvatarUpdate");
	public static readonly EventKey<string> UserNameUpdate = new EventKey<string>("UserNameUpdate");

	public static readonly EventKey<IAuthProvider> AuthSuccess = new EventKey<IAuthProvider>("AuthSuccess");
	public static readonly EventKey<IAuthProvider> AuthFail = new EventKey<IAuthProvider>("AuthFail");
	public static readonly EventKey<IAuthProvider> UnlinkSuccess = new EventKey<IAuthProvider>("UnlinkSuccess");
	public static readonly EventKey<IAuthProvider> UnlinkFail = new EventKey<IAuthProvider>("UnlinkFail");

	// Server time became known or was forgotten (SystemTime), or the debug clock moved.
	public static readonly EventKey ServerTimeStateChange = new EventKey("ServerTimeStateChange");
}
