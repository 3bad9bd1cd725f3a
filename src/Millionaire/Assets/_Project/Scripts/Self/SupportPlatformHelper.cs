using System;
using UnityEngine;
using Velrilix.Library.Web;

// The player's ways to get help: the FAQ page, and a message to the support team sent through the game server.
public static class SupportPlatformHelper
{
    private const string SUPPORT_ROUTE = "/support/tickets";

    // The topics a support message is filed under (in the order the contact form lists them).
    public enum HelpCategories
    {
        CategoryGeneral,
        CategoryPurchases,
        CategoryAccount,
        CategoryBug,
        CategoryFeedback
    }

    public static void OpenFAQ()
    {
        Application.OpenURL(SettingsStore.GetString("faq_url"));
    }

    public static void SendSupportMessage(int category, string message, string email, Action onSuccess, Action onFail)
    {
        var request = new WebRequest(SUPPORT_ROUTE, (response, _) =>
        {
            if (response.Success)
            {
                onSuccess();
            }
            else
            {
                onFail();
            }
        });
        request.m_parameters["category"] = ((HelpCategories)category).ToString();
        request.m_parameters["message"] = message;
        request.m_parameters["email"] = email;
        request.m_parameters["user_id"] = AuthenticationStore.UserId;
        request.m_parameters["app_version"] = Application.version;
        request.m_parameters["device"] = SystemInfo.deviceModel + " " + SystemInfo.operatingSystem;
        WebController.SendRequest(request);
    }
}
