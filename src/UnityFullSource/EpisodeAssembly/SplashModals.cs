public class SplashModals : BaseModals { }
