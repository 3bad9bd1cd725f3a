/*
 * Owns the analytics SDK component, which Awake adds, and needs Init before events or user updates
 * go out; until then SendCustomEvent and UpdateUserProperties return at once. Init turns off SDK
 * logging and push, and installs the global button and message listeners. Each custom event first
 * sends fresh user properties.
 */
using System.Collections.Generic;
using SwrveUnity;
using SwrveUnity.Messaging;
using UkenServices;

public class SwrveManager : SingletonMonoBehaviour<SwrveManager>
{
    private bool initialized;
    private SwrveComponent swrveComponent;

    public bool LoggingEnabled { get { return SwrveLog.Level == SwrveLog.LogLevel.Verbose; } }
    public string ActiveCampaignName { get; set; }

    public void Init(int swrveAppId, string swrveApikey, string userId)
    {
        var config = new SwrveUnity.SwrveConfig();
        config.UserId = userId;
        config.PushNotificationEnabled = false;
        SetLoggingEnabled(false);

        // swrveComponent is created in Awake, so Init must run after Awake.
        swrveComponent.Init(swrveAppId, swrveApikey, config);

        swrveComponent.SDK.GlobalCustomButtonListener = new SwrveGlobalButtonListener();
        swrveComponent.SDK.GlobalMessageListener = new SwrveGlobalMessageListener();

        initialized = true;
    }

    public void SendCustomEvent(string eventName, Dictionary<string, string> payload = null)
    {
        if (!initialized)
        {
            return;
        }

        UpdateUserProperties();

        swrveComponent.SDK.NamedEvent(eventName, payload);
    }

    public void SetLoggingEnabled(bool enabled)
    {
        // LoggingEnabled reads this level back, so it is true only at Verbose.
        SwrveLog.Level = enabled ? SwrveLog.LogLevel.Verbose : SwrveLog.LogLevel.Disabled;
    }

    public void UpdateUserProperties()
    {
        if (!initialized)
        {
            return;
        }

        // Without a user there is no level or stage to send, so the update is skipped.
        if (Millionaire.Instance == null || Millionaire.Instance.User == null)
        {
            return;
        }

        Model.User user = Millionaire.Instance.User;
        int level = user.Level;

        var customCriteria = new Dictionary<string, string>()
        {
            { "last_unlocked_stage", StageStore.GetMaxUnlockedStage(level).Reference },
            { "level", level.ToString() }
        };

        // Alternate criteria are written after the built-in keys, so they replace level or
        // last_unlocked_stage when names match.
        Dictionary<string, string> keyValuePairs = RefdataUpdater.AltCriteria;
        if (keyValuePairs != null)
        {
            foreach (var item in keyValuePairs)
            {
                customCriteria[item.Key] = item.Value;
            }
        }

        if (Utilities.InstallAttribution.Attribution != null)
        {
            // Sent as network.campaign from the install attribution.
            customCriteria["swrve.referrer_id"] = Utilities.InstallAttribution.Attribution.network + "." + Utilities.InstallAttribution.Attribution.campaign;
        }

        swrveComponent.SDK.UserUpdate(customCriteria);
    }

    public void IAP(int quantity, string productId, double cost, string localCurrency)
    {
        swrveComponent.SDK.Iap(quantity, productId, cost, localCurrency);
    }

    void Awake()
    {
        swrveComponent = gameObject.AddComponent<SwrveComponent>();
    }
}
