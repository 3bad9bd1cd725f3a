/*
 * Switches the language behind a fullscreen overlay. It stores the key, reloads reference data and
 * initial questions, subscribes push to the language's topic, rewrites the stored guest name, and
 * returns to the Lobby.
 */
using System.Collections.Generic;
using Model;

public static class LanguageUpdater {
  public static void SetLanguage(string langKey) {
    EventManager.Trigger(EventKeys.ShowFullscreenOverlay, true);
    LocaleManager.SetLangKey(langKey);

    ReferenceData.UnloadAll();
    ReferenceData.LoadAll();

    QuestionStore.LoadInitialQuestions(true); 
    Millionaire.Instance.PushNotifications.SubscribeToTopics(true, new List<string> { SupportedLanguages.GetInfo(langKey).PushTopic });

    AuthenticationStore.StorePlayerNameForPlatform(GuestAuth.AuthProvider, GuestNameHelper.UpdateForLanguage(AuthenticationStore.StoredPlayerNameFor(GuestAuth.AuthProvider)));
    Millionaire.Instance.TransitionToScene("Lobby", LevelManager.TransitionScene.Loader);
  }
}
