/// <summary>
/// Splash-scene modal handler that adds nothing to its base class.
/// </summary>
public class SplashModals : BaseModals { }
