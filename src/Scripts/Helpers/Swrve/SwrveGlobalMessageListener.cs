using SwrveUnity.Messaging;

public class SwrveGlobalMessageListener : ISwrveMessageListener
{
    public void OnShow(SwrveMessageFormat format)
    {
        // The button listener reads this name for mail source and click logging.
        SwrveManager.Instance.ActiveCampaignName = format.Name;
        MillionaireLogger.Instance.UIEvent("SWRVE_view", new EventData().SetMailType(format.Name));
        // Stays disabled until OnDismiss enables the same "swrve" key.
        UIInput.Disable("swrve");
        format.Message.BackgroundAlpha = 0; // for some reason the background shows up in the top left for IL2CPP and ios, but not .NET and editor. Not sure why this bug happens, just work around it.
    }

    public void OnShowing(SwrveMessageFormat format)
    {
    }

    public void OnDismiss(SwrveMessageFormat format)
    {
        UIInput.Enable("swrve");
    }
}
