using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelrilixServices.LitJson;
using Xunit;

// The game's language, chosen in the settings modal: the texts and the questions of the language chosen.
public class LanguageTests
{
	// Picks the language in the settings modal's list: the game asks before it changes.
	static ConfirmationModal ChooseInSettings(string language)
	{
		Dropdown languages = (Dropdown)Scenes.Get(PlatformUi.OpenSettings(), "languageDropDown");
		languages.value = languages.options.FindIndex(option => option.text == language);
		Play.Frames(10);
		return PlatformUi.Shown<ConfirmationModal>();
	}

	// Picks the language in the settings modal and confirms it: the game reloads the Lobby in that language.
	static void SwitchTo(string language)
	{
		PlatformUi.Click(ChooseInSettings(language), "okButton");
		Play.Until(() => Play.Scene == "Loader", 10, "the loader");
		Play.UntilLobby();
	}

	// The language a new process starts with again (it is kept in the prefs, which the next test's first start clears).
	static void BackToEnglish()
	{
		LocaleManager.SetLangKey("en");
		PlatformUi.NewSession();
	}

	// Every text of the shipped English depot has its German entry and the other way round: a key added to one language only fails here.
	[Fact]
	public void EveryTextHasItsEntryInBothLanguages()
	{
		Model.ReferenceData refData = JsonMapper.ToObject<Model.ReferenceData>(((TextAsset)Resources.Load("refData")).text);
		var english = refData.Translation_en.All().Select(text => text.Reference);
		var german = refData.Translation_de.All().Select(text => text.Reference);
		Assert.Empty(english.Except(german));
		Assert.Empty(german.Except(english));
	}

	// A guest who played in German and comes back to English on a later start is a "Guest" again, with the same number.
	[Fact]
	public void BackInEnglishTheGuestIsAGuestAgain()
	{
		PlatformUi.ToLobby();
		try
		{
			string number = AuthenticationStore.UserName.Substring("Guest ".Length);
			SwitchTo("Deutsch");
			Assert.Equal("Gast " + number, AuthenticationStore.UserName);
			PlatformUi.Relaunch();
			Play.UntilLobby();
			GamePlay.CloseModals();

			SwitchTo("English");

			Assert.Equal("Guest " + number, AuthenticationStore.UserName);
		}
		finally { BackToEnglish(); }
	}

	[Fact]
	public void ChoosingGermanPlaysTheGameInGerman()
	{
		PlatformUi.ToLobby();
		try
		{
			ConfirmationModal confirmation = ChooseInSettings("Deutsch");
			Assert.Equal("Change the language to Deutsch?", PlatformUi.Confirmation().description);
			PlatformUi.Click(confirmation, "okButton");
			Play.Until(() => Play.Scene == "Loader", 10, "the loader");
			Play.UntilLobby();
			GamePlay.CloseModals();

			Assert.Equal("de", LocaleManager.LangKey);
			Assert.StartsWith("Gast ", AuthenticationStore.UserName);
			StageView stages = GamePlay.Stages();
			Assert.Equal("Studio Eins", ((Text)Scenes.Get(stages, "stageNameText")).text);
			GamePlay.Click(Scenes.Get(stages, "playButton"));
			GamePlay.UntilQuestion();

			// every question of the ladder is a German one, up to the million
			while (Play.Scene == "Game")
			{
				Assert.Equal("de", GamePlay.Question.Question.Locale);
				Assert.Equal(GamePlay.Question.Question.Text, ((Text)Scenes.Get(GamePlay.QuestionScreen, "questionText")).text);
				GamePlay.Answer(true);
				GamePlay.Continue();
			}
			Assert.Equal(1, PlayerStats.GetUserInstance().MillionDollarWins);
		}
		finally { BackToEnglish(); }
	}

	// A language key the game does not know falls back to the device's language: a device set to plain "de" plays in German.
	[Fact]
	public void AnUnknownLanguageFallsBackToTheDevicesGerman()
	{
		PlatformUi.ToLobby();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de");
			Assert.True(PlatformUi.Command("SetLangKey xx"));
			Play.UntilLobby();

			Assert.Equal("de", LocaleManager.LangKey);
			Assert.StartsWith("Gast ", AuthenticationStore.UserName);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			BackToEnglish();
		}
	}

	[Fact]
	public void CancellingTheChangeKeepsTheLanguage()
	{
		PlatformUi.ToLobby();
		try
		{
			ConfirmationModal confirmation = ChooseInSettings("Deutsch");
			GamePlay.Click(((JButton[])Scenes.Get(confirmation, "closeButtons"))[0]);
			Play.Frames(30);

			Assert.Equal("en", LocaleManager.LangKey);
			Assert.Equal("Lobby", Play.Scene);
			Dropdown languages = (Dropdown)Scenes.Get(PlatformUi.Shown<SettingsModal>(), "languageDropDown");
			Assert.Equal("English", languages.options[languages.value].text);
		}
		finally { BackToEnglish(); }
	}
}
