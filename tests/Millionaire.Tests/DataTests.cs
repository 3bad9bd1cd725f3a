/*
 * Checks the game's SQLite-backed data layer through the tables it leaves behind, read with Count.
 * The server's state is a JSON file in the data folder. Server reads it, and OnServer rewrites it,
 * so a test can publish question packs under "Packs" or reference data under "Depots" before the
 * game asks for them. Pack builds one such pack document, and RefDataWith copies the shipped
 * refData.json with two values changed. Play.ToLobby(false) is used for a next start that keeps
 * the data folder, so tests can check what survives a restart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Opencoding.CommandHandlerSystem;
using Xunit;

// The data layer: the database and its migrations, the question packs, the reference data and its updates.
public class DataTests
{
	static int Count(string query, params object[] parameters)
	{
		return Database.CountQuery(query, parameters);
	}

	[Fact]
	public void DeletingLocalDataRebuildsTheDatabaseWithEveryMigrationAndTheBundledQuestions()
	{
		Play.ToLobby();
		string before = AuthenticationStore.UserId;

		CommandHandlers.ExecuteCommand("DeleteLocalData");

		// After the wipe, the migrations table holds one row per known migration. The columns
		// checked below exist only once the later migrations have run.
		Assert.Equal(MigrationList.MigrationsDict.Count, Count("SELECT COUNT(*) FROM migrations"));
		Assert.Equal(4, Count("SELECT COUNT(*) FROM pragma_table_info('questions') WHERE name IN ('starting_question', 'pack_reference', 'locale', 'accurate_difficulty')"));
		Assert.Equal(1, Count("SELECT COUNT(*) FROM pragma_table_info('player_data') WHERE name = 'dirty'"));
		Assert.Equal(2, Count("SELECT COUNT(*) FROM question_packs WHERE reference IN ('questions_en', 'canned_content_en')"));
		// The 75 bundled English questions have an empty pack_reference, and all of them start
		// unseen.
		Assert.Equal(75, Count("SELECT COUNT(*) FROM questions WHERE locale = 'en' AND pack_reference = '' AND seen = 0"));
		// The wipe also restarts the game, which signs in under a new user id and returns to the
		// Lobby.
		Play.Until(() => Play.Scene == "Lobby" && AuthenticationStore.UserId != before && UnityEngine.Object.FindObjectOfType<LobbyController>() != null, what: "a new player in the Lobby");
	}

	[Fact]
	public void AnOlderDatabaseRunsOnlyTheMigrationsItLacksAndKeepsItsData()
	{
		// The game is stopped first so nothing uses the database while it is deleted and rebuilt.
		Play.Stop();
		var all = MigrationList.MigrationsDict;
		try
		{
			Database.Delete();
			var older = new SortedDictionary<string, IMigration>();
			// The first two entries of the full list make up an older app's database.
			foreach (var entry in all.Take(2)) older.Add(entry.Key, entry.Value);
			MigrationManager.AddMigrations(older);
			Database.Load();
			// This row is written before the dirty column exists, as set up by the two-migration
			// list.
			Database.NonQuery("INSERT INTO player_data (model, reference, json) VALUES (@0, @1, @2)", "user_data", "created_at", "{\"value\":\"2017-12-01\"}");
			Database.Close();

			MigrationManager.AddMigrations(all);
			Database.Load();

			Assert.Equal(all.Count, Count("SELECT COUNT(*) FROM migrations"));
			// The row survives the remaining migrations and comes out with dirty set to 1.
			Assert.Equal(1, Count("SELECT COUNT(*) FROM player_data WHERE model = 'user_data' AND reference = 'created_at' AND dirty = 1"));
			Assert.Equal(75, Count("SELECT COUNT(*) FROM questions WHERE locale = 'en'"));
		}
		finally
		{
			// Restoring the full list and reloading leaves later tests a complete database, even
			// when an assertion above failed.
			MigrationManager.AddMigrations(all);
			Database.Load();
		}
	}

	[Fact]
	public void AChangeInsideATransactionIsKeptOnlyWhenCommitted()
	{
		Play.ToLobby();
		var user = Millionaire.Instance.User;

		// The exception leaves the using block without Commit, so disposing the Transaction
		// discards the grant.
		Assert.Throws<InvalidOperationException>((Action)(() =>
		{
			using (new Transaction())
			{
				user.UnsafeGrant("hard_currency", new TransactionData("test", "test"), 100);
				throw new InvalidOperationException("failed half way");
			}
		}));
		// The stored quantity is still the starting 25. It is read as a long because the stored
		// JSON is parsed into a dictionary.
		Assert.Equal(25L, PlayerData.ReadAsDictionary("player_item", "hard_currency")["quantity"]);

		using (var transaction = new Transaction())
		{
			user.UnsafeGrant("hard_currency", new TransactionData("test", "test"), 5);
			transaction.Commit();
		}
		// After Commit, the stored quantity matches the user's in-memory count.
		Assert.Equal(user.ItemCount("hard_currency"), PlayerData.ReadAsDictionary("player_item", "hard_currency")["quantity"]);
	}

	[Fact]
	public void QuestionsOfADifficultyComeFromTheBundledPacksAndRepeatOnlyOnceAllAreSeen()
	{
		Play.ToLobby();
		// One difficulty-8 question is marked seen so the last check can show that resetting
		// difficulty 7 leaves other difficulties alone.
		QuestionStore.MarkSeen(QuestionStore.PickOne(8));

		var seen = new HashSet<string>();
		// Five picks give five different difficulty-7 questions. The unseen count of 0 afterwards
		// shows there are exactly five.
		for (int i = 0; i < 5; i++)
		{
			Model.Question question = QuestionStore.PickOne(7);
			Assert.Equal(7, question.Difficulty);
			Assert.Equal("en", question.Locale);
			Assert.False(question.IsThemed);
			Assert.True(seen.Add(question.Reference), question.Reference + " came twice");
			QuestionStore.MarkSeen(question);
		}
		Assert.Equal(0, QuestionStore.UnseenQuestionCount(7));

		// With every difficulty-7 question seen, a pick returns one of them again and all five
		// count as unseen once more.
		Assert.Contains(QuestionStore.PickOne(7).Reference, seen);
		Assert.Equal(5, QuestionStore.UnseenQuestionCount(7));
		// Difficulty 8 keeps its one seen question, so its unseen count is 4.
		Assert.Equal(4, QuestionStore.UnseenQuestionCount(8));
	}

	static string ServerFile { get { return Path.Combine(Play.DataPath, "server_stand_in.json"); } }

	// What the server keeps: its stored state (the file it keeps in the data folder).
	internal static JObject Server()
	{
		// A missing file counts as an empty server state.
		return File.Exists(ServerFile) ? JObject.Parse(File.ReadAllText(ServerFile)) : new JObject();
	}

	// What the server publishes, written into its stored state.
	internal static void OnServer(Action<JObject> change)
	{
		JObject state = Server();
		change(state);
		// The whole file is rewritten, so each change is applied on top of what earlier changes
		// left.
		File.WriteAllText(ServerFile, state.ToString());
	}

	static JObject Pack(string reference, bool global, int version, params string[] questions)
	{
		var list = new JArray();
		foreach (string question in questions)
		{
			// Each entry must be "reference:grade" with an integer grade. For example, "space_1:3"
			// gives reference space_1, grade "3" and order 3. Every question gets four answers
			// with the first one correct, and all questions go into a single category.
			string[] parts = question.Split(':');
			list.Add(new JObject
			{
				{ "reference", parts[0] }, { "text", "Question " + parts[0] + "?" }, { "subject", "History" }, { "grade", parts[1] }, { "order", int.Parse(parts[1]) },
				{ "answers", new JArray(new JObject { { "text", "Yes" }, { "correct", true } }, new JObject { { "text", "No" }, { "correct", false } }, new JObject { { "text", "Maybe" }, { "correct", false } }, new JObject { { "text", "Never" }, { "correct", false } }) },
			});
		}
		return new JObject { { "reference", reference }, { "locale", "en" }, { "id", 50 }, { "active_version", version }, { "global", global }, { "categories", new JArray(new JObject { { "questions", list } }) } };
	}

	[Fact]
	public void AThemedPackIsDownloadedOnRequestAndItsQuestionsStayOutOfGlobalPicks()
	{
		Play.ToLobby();
		// One themed, non-global pack is published with two difficulty-3 questions and one
		// difficulty-4 question.
		OnServer(server => server["Packs"] = new JArray(Pack("theme_space_en", false, 1, "space_1:3", "space_2:3", "space_3:4")));

		Factory.Pack missing = null, fetched = null;
		bool missingAnswered = false;
		// This pack is not on the server, so its callback gets null and the pack never becomes
		// ready.
		QuestionStore.FetchPack("theme_ocean_en", pack => { missing = pack; missingAnswered = true; });
		QuestionStore.FetchPack("theme_space_en", pack => fetched = pack);
		Play.Until(() => missingAnswered && fetched != null, 5, "the packs");

		Assert.Null(missing);
		Assert.False(QuestionStore.IsPackReady("theme_ocean_en"));
		Assert.True(QuestionStore.IsPackReady("theme_space_en"));
		// Of the three questions, only the two at difficulty 3 can be picked, and both come back
		// marked as themed.
		var themed = QuestionStore.PickFromPack(3, "theme_space_en", 2);
		Assert.Equal(new[] { "space_1", "space_2" }, themed.Select(q => q.Reference).OrderBy(r => r));
		Assert.All(themed, q => Assert.True(q.IsThemed));
		// The unseen count for difficulty 3 and the global picks both leave the downloaded themed
		// questions out.
		Assert.Equal(5, QuestionStore.UnseenQuestionCount(3));
		Assert.DoesNotContain(QuestionStore.Pick(3, 10, false), q => q.IsThemed);
	}

	[Fact]
	public void AskingAPackForMoreQuestionsThanItHoldsGivesEachOfItsQuestionsOnce()
	{
		Play.ToLobby();
		OnServer(server => server["Packs"] = new JArray(Pack("theme_space_en", false, 1, "space_1:3", "space_2:3")));
		Factory.Pack fetched = null;
		QuestionStore.FetchPack("theme_space_en", pack => fetched = pack);
		Play.Until(() => fetched != null, 5, "the pack");

		// Three are asked for but the pack holds only two, so each comes once and none is
		// repeated.
		var themed = QuestionStore.PickFromPack(3, "theme_space_en", 3);
		Assert.Equal(new[] { "space_1", "space_2" }, themed.Select(q => q.Reference).OrderBy(r => r));
	}

	[Fact]
	public void PreferringLocalQuestionsWhenTooFewAreLocalGivesEachQuestionOnce()
	{
		Play.ToLobby();
		JObject local = Pack("questions_local", true, 1, "local_1:3");
		// The pack is given the player's own locale, so it counts as local content.
		local["locale"] = LocaleManager.Locale;
		OnServer(server => server["Packs"] = new JArray(local));
		Factory.Pack fetched = null;
		QuestionStore.FetchPack("questions_local", pack => fetched = pack);
		Play.Until(() => fetched != null, 5, "the local pack");

		// The request is for ten questions with local ones preferred. The number returned equals
		// the unseen count at difficulty 3, and no question is repeated.
		var picked = QuestionStore.Pick(3, 10, true);
		Assert.Equal(QuestionStore.UnseenQuestionCount(3), picked.Count);
		Assert.Equal(picked.Count, picked.Select(q => q.Reference).Distinct().Count());
	}

	[Fact]
	public void RunningLowOnQuestionsFetchesANewGlobalPackOfThePlayersLanguage()
	{
		Play.ToLobby();
		JObject german = Pack("questions_de_2", true, 1, "de_1:1");
		german["locale"] = "de";
		// Three packs are offered: a themed English pack, a global German pack, and a global
		// English pack with two difficulty-1 questions.
		OnServer(server => server["Packs"] = new JArray(Pack("theme_art_en", false, 1, "art_1:1"), german, Pack("questions_en_2", true, 1, "more_1:1", "more_2:1")));

		QuestionStore.PickOne(1);
		QuestionStore.FetchPackIfRequired();
		Play.Until(() => QuestionStore.IsPackReady("questions_en_2"), 5, "the new pack");

		// Only the global pack in the player's language is fetched. The themed pack and the
		// other-language pack stay out.
		Assert.Equal(7, QuestionStore.UnseenQuestionCount(1));
		Assert.False(QuestionStore.IsPackReady("theme_art_en"));
		Assert.False(QuestionStore.IsPackReady("questions_de_2"));
	}

	[Fact]
	public void ANewerVersionOfABundledPackOnTheServerAddsItsQuestionsAndKeepsWhatWasSeen()
	{
		Play.ToLobby();
		Model.Question seenOne = QuestionStore.PickOne(2);
		QuestionStore.MarkSeen(seenOne);
		// Version 2 of the bundled pack repeats the seen question and adds two new difficulty-2
		// questions.
		OnServer(server => server["Packs"] = new JArray(Pack("questions_en", true, 2, seenOne.Reference + ":2", "q_new_1:2", "q_new_2:2")));

		CommandHandlers.ExecuteCommand("QuestionFetchAllGlobalPacks");
		// The console command fetches the global packs. The test waits until the unseen count for
		// difficulty 2 reaches 6.
		Play.Until(() => QuestionStore.UnseenQuestionCount(2) == 6, 5, "the new questions");

		Assert.Equal(2, Database.All<Factory.Pack>().Single(pack => pack.Reference == "questions_en").ActiveVersion);
		// The pack's stored version becomes 2, and the question seen before keeps its seen flag.
		Assert.True(QuestionStore.GetQuestion(seenOne.Reference).Seen);
	}

	internal static string ShippedRefData
	{
		// The file is read from Resources next to the test binaries.
		get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "refData.json")); }
	}

	// The shipped reference data with one setting and one translation changed.
	static JObject RefDataWith(string answerTime, string okText)
	{
		JObject refData = JObject.Parse(ShippedRefData);
		// Single throws unless exactly one entity has the given reference, so these edits fail
		// loudly if the shipped data changes shape.
		refData["settings22.0.0"]["entities"].Single(e => (string)e["document"]["reference"] == "answer_time")["document"]["value"] = answerTime;
		refData["en-translation22.0.0"]["entities"].Single(e => (string)e["document"]["reference"] == "ok")["document"]["en"] = okText;
		return refData;
	}

	[Fact]
	public void TheShippedRefDataFillsTheStoresWhenTheServerHasNoUpdate()
	{
		Play.ToLobby();

		// With no server update, the kept file is the shipped text unchanged, and a checksum is
		// stored.
		Assert.Equal(ShippedRefData, File.ReadAllText(ReferenceDataStore.RefDataPath));
		Assert.True(UnityEngine.PlayerPrefs.HasKey(RefdataUpdater.CHECKSUM_KEY));
		Assert.Equal(0.9f, SettingsStore.GetFloat("splash.progress_bar_max"));
		Assert.Equal(30, SettingsStore.GetInt("answer_time"));
		Assert.Equal("http://localhost/faq", SettingsStore.GetString(Model.Settings.FAQ_URL));
		Assert.False(SettingsStore.GetBool("prioritize_local_content"));
		Assert.Equal("OK", (string)TranslationStore.Get("ok"));
		// A missing text gives null, or the fallback when one is passed, while Format returns the
		// key itself.
		Assert.Null(TranslationStore.Get("no.such.text"));
		Assert.Equal("Fallback", (string)TranslationStore.Get("no.such.text", "Fallback"));
		Assert.Equal("Version 1.0.0", TranslationStore.Format("splash.version_id", UnityEngine.Application.version));
		Assert.Equal("no.such.text", TranslationStore.Format("no.such.text"));
		Assert.Equal(ReferenceDataStore.RefData.Item.Documents.Length, ItemStore.All().Count);
	}

	[Fact]
	public void AFractionalSettingReadsTheSameOnADeviceWhoseLanguageWritesADecimalComma()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		try
		{
			// In de-DE the number would be written 0,9. Reading it as 0.9 shows that settings are
			// parsed without regard to the device's culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Play.ToLobby();

			Assert.Equal(0.9f, SettingsStore.GetFloat("splash.progress_bar_max"));
		}
		finally
		{
			// The culture is restored so later tests run under the original one.
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void KeptRefDataServesRestartsUntilTheAppVersionChanges()
	{
		Play.ToLobby();
		// Overwriting the kept file stands for reference data downloaded earlier.
		File.WriteAllText(ReferenceDataStore.RefDataPath, RefDataWith("45", "Okay").ToString());

		Play.ToLobby(false);
		Assert.Equal(45, SettingsStore.GetInt("answer_time"));
		Assert.Equal("Okay", (string)TranslationStore.Get("ok"));

		// The stored version "0.9" differs from the app's 1.0.0, so the next start replaces the
		// kept file with the shipped one and answer_time goes back to 30.
		UnityEngine.PlayerPrefs.SetString("last_shipped_refdata_loaded", "0.9");
		Play.ToLobby(false);
		Assert.Equal(30, SettingsStore.GetInt("answer_time"));
		Assert.Equal(ShippedRefData, File.ReadAllText(ReferenceDataStore.RefDataPath));
	}

	[Fact]
	public void RefDataPublishedOnTheServerIsDownloadedAndAppliedAtTheNextStart()
	{
		Play.ToLobby();
		// Reference data published under "Depots" is downloaded at the next start, applied, and
		// kept in the file.
		OnServer(server => server["Depots"] = RefDataWith("45", "Okay"));

		Play.ToLobby(false);

		Assert.Equal(45, SettingsStore.GetInt("answer_time"));
		Assert.Equal("Okay", (string)TranslationStore.Get("ok"));
		Assert.Equal("45", (string)JObject.Parse(File.ReadAllText(ReferenceDataStore.RefDataPath))["settings22.0.0"]["entities"].Single(e => (string)e["document"]["reference"] == "answer_time")["document"]["value"]);
	}

	[Fact]
	public void RefDataPublishedWhileInTheBackgroundIsAppliedOnTheWayBackToTheLobby()
	{
		Play.ToLobby();
		OnServer(server => server["Depots"] = RefDataWith("45", "Okay"));

		// Going to the background and back triggers a check. The download only marks an update as
		// pending, so the old value of 30 stays in effect.
		UnityEngine.Engine.ApplicationPause(true);
		UnityEngine.Engine.ApplicationPause(false);
		Play.Until(() => ReferenceDataStore.UpdatePending, 5, "the download");
		Assert.Equal(30, SettingsStore.GetInt("answer_time"));

		// Loading the Lobby again is what applies the pending update.
		CommandHandlers.ExecuteCommand("DebugLoadScene Lobby");
		Play.Until(() => SettingsStore.GetInt("answer_time") == 45, 10, "the new settings");
		Assert.Equal("Okay", (string)TranslationStore.Get("ok"));
	}

	[Fact]
	public void PlayerDataRecordsKeepTheirMembersUnderTheirJsonNamesAcrossARestart()
	{
		Play.ToLobby();
		CommandHandlers.ExecuteCommand("ABAssign vip Control");
		var shown = new DateTime(2030, 5, 6, 7, 8, 9, DateTimeKind.Utc);
		// One upsell is recorded and the renew-modal flag is set.
		Model.PlayerVIPTracker.Instance.UpdateUpsellShownTracking(shown);
		Model.PlayerVIPTracker.Instance.VipTimeHasExpiredAndRenewModalNotShown = true;

		Dictionary<string, object> stored = PlayerData.ReadAsDictionary("player_vip_tracker", "player_vip_tracker");
		// Members are stored under their JSON names. UpsellShownAtLeastOnce, Reference and
		// Instance are not stored at all.
		Assert.Equal(1L, stored["upsell_triggered_without_purchase"]);
		Assert.Equal(true, stored["vip_expired_renew_modal_not_shown"]);
		Assert.DoesNotContain("UpsellShownAtLeastOnce", stored.Keys);
		Assert.DoesNotContain("Reference", stored.Keys);
		Assert.DoesNotContain("Instance", stored.Keys);

		var before = Model.PlayerVIPTracker.Instance;
		Play.ToLobby(false);

		var after = Model.PlayerVIPTracker.Instance;
		// A different instance after the restart shows that the values below were read back from
		// storage.
		Assert.NotSame(before, after);
		Assert.Equal("player_vip_tracker", after.Reference);
		// The stored time is compared in UTC because it can be read back as local time.
		Assert.Equal(shown, after.LastUpsellShownTime.ToUniversalTime());
		Assert.Equal(1, after.NumTimesUpsellTriggeredWithoutUserPurchase);
		Assert.True(after.UpsellShownAtLeastOnce);
		Assert.True(after.VipTimeHasExpiredAndRenewModalNotShown);
	}

	[Fact]
	public void APlayerDataRecordThatCannotBeReadDoesNotStopTheNextStartReachingTheLobby()
	{
		Play.ToLobby();
		Play.Stop();
		Database.Load();
		// "{" is not valid JSON. The test passes when the restart still reaches the Lobby despite
		// this unreadable record.
		Database.NonQuery("INSERT INTO player_data (model, reference, json) VALUES (@0, @1, @2)", "player_meta_goal", "x", "{");

		Play.ToLobby(false);
	}
}
