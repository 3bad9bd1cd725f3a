// Stand-in for SwrveUnity.Messaging (the in-app message listeners of Swrve's SDK for Unity, not available here): the shapes the game's
// listeners implement and read. The stand-in SDK shows no message, so it never calls them.
namespace SwrveUnity.Messaging
{
	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	public class SwrveMessageFormat
	{
		public string Name;
		public SwrveMessage Message;
	}

	public class SwrveMessage
	{
		public float BackgroundAlpha;
	}
}
