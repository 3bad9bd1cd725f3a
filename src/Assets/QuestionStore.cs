/*
 * Picks quiz questions from a local SQLite table by difficulty, locale and pack, and keeps that
 * table stocked with question packs fetched from a server or loaded from bundled resources. The
 * selection queries filter on a seen flag. When a difficulty runs short they reset the flag, and
 * when stock is low they set a shared static flag that the parameterless FetchPackIfRequired sends
 * to the server and then clears. An A/B test picks which difficulty column the queries use, and a
 * second pass on the plain column tops up short results. Load must run before FetchPack, because
 * Load creates the set of packs in flight.
 */
using System;
using System.Collections.Generic;
using Model;
using Mono.Data.Sqlite;
using VelrilixServices.LitJson;
using UnityEngine;

public static class QuestionStore
{
    /// <summary>
    /// When the unseen count for a difficulty drops below this, for example to 29, the picks set
    /// newPackRequired.
    /// </summary>
    private const int LOW_QUESTION_THRESHOLD = 30; 
    private static bool loaded;

    /// <summary>
    /// Set by the picks and by ForceNewPackRequired, and cleared only by the parameterless
    /// FetchPackIfRequired after it passes the value on.
    /// </summary>
    private static bool newPackRequired;
    /// <summary>
    /// Holds the references of packs with a fetch in flight, so the same pack is not requested
    /// twice; it stays null until Load runs.
    /// </summary>
    private static HashSet<string> packsBeingFetched;

	static string DefaultDifficultyConditionStr
	{
		get { return "difficulty = @0"; }
	}

	static string DifficultyConditionStr
	{
		get
		{
			if (ABTests.IsActive("accurate_difficulty"))
			{
				return "accurate_difficulty = @0";
			}

			return DefaultDifficultyConditionStr;
		}
	}

    public static void Unload()
    {
        loaded = false;
    }
    public static void Load(bool force = false)
    { 
        // With force set, the in-flight set is replaced, so any pending fetches are forgotten.
        if(loaded && !force) { return; }
        packsBeingFetched = new HashSet<string>();
        
        Database.Load();

        loaded = true;
    }

    /// <summary>
    /// Only global questions count here (empty pack_reference), in a locale starting with LangKey;
    /// allowSeen drops the seen filter.
    /// </summary>
    public static Question PickOne(int difficulty, bool allowSeen = false)
    {
        int qCount = UnseenQuestionCount(difficulty);
        if (qCount == 0)
        {
            // An exhausted difficulty is reset first so the query below can still return a
            // question.
            ResetQuestions(difficulty);
        }
        else if (qCount < LOW_QUESTION_THRESHOLD)
        {
            newPackRequired = true;
        }

        string query = allowSeen ? 
            @"SELECT * FROM questions
        WHERE
        {0} AND
        locale LIKE @1 AND
        pack_reference = ''
        ORDER BY RANDOM()
        LIMIT 1;" : 
            @"SELECT * FROM questions
        WHERE
        {0} AND
        locale LIKE @1 AND
        pack_reference = '' AND
        seen = 0
        ORDER BY RANDOM()
        LIMIT 1;";
        Question result = Database.Query<Question> (string.Format(query, DifficultyConditionStr), new object[] {
            difficulty, LocaleManager.LangKey + '%'
        }).First();

        // If the A/B condition yields null, the query runs again on the plain difficulty column
        // and a new pack is requested.
        if(result == null)
        {
            newPackRequired = true;
            result = Database.Query<Question> (string.Format(query, DefaultDifficultyConditionStr), new object[] {
                difficulty, LocaleManager.LangKey + '%'
            }).First();
        }
          
        return result;
    }
    
    public static List<Question> PickGlobal(int difficulty, int amount, bool allowSeen)
    {
        int qCount = UnseenQuestionCount(difficulty);
        if(qCount < LOW_QUESTION_THRESHOLD)
        {
            newPackRequired = true;
        }

        // The reset happens only when fewer unseen questions remain than requested: with amount 10
        // and 7 unseen, every question at that difficulty becomes unseen again.
        if (qCount < amount)
        {
            ResetQuestions(difficulty);
        }

        string query = allowSeen ?
        @"SELECT * FROM questions
        WHERE
        {0} AND
        locale LIKE @1 AND
        pack_reference = ''
        ORDER BY RANDOM()
        LIMIT @2;" :
        @"SELECT * FROM questions
        WHERE
        {0} AND
        locale LIKE @1 AND
        pack_reference = '' AND
        seen = 0
        ORDER BY RANDOM()
        LIMIT @2;";
        List<Question> result = Database.Query<Question> (string.Format(query, DifficultyConditionStr), new object[] {
            difficulty, LocaleManager.LangKey + '%', amount
        });

        if (result.Count < amount)
        {
            newPackRequired = true;
            // This pass takes rows that match the plain column but not the A/B condition, so none
            // overlap the first pass; IS NOT 1 also admits rows where the condition is NULL. It
            // asks only for the shortfall (10 wanted, 6 found gives LIMIT 4). When the test is
            // off, both conditions are the same and this returns nothing.
            List<Question> secondary = Database.Query<Question>(string.Format(query, DefaultDifficultyConditionStr + " AND (" + DifficultyConditionStr + ") IS NOT 1"), new object[] {
                difficulty, LocaleManager.LangKey + '%', amount - result.Count
            });
            result.AddRange(secondary);
        }
        
        return result;
    }
    
    /// <summary>
    /// Matches the full Locale anywhere in the locale column, unseen only, with no reset and no
    /// low-stock flag.
    /// </summary>
    public static List<Question> PickLocal(int difficulty, int amount)
    {
        string query = @"SELECT * FROM questions
        WHERE
        {0} AND
        locale LIKE @1 AND
        pack_reference = '' AND
        seen = 0
        ORDER BY RANDOM()
        LIMIT @2;";
        List<Question> result = Database.Query<Question> (string.Format(query, DifficultyConditionStr), new object[] {
            difficulty, '%' + LocaleManager.Locale + '%', amount
        });
        
        return result;
    }

    /// <summary>
    /// With preferLocal set, local questions come first and are topped up from the global pool,
    /// skipping any Reference already taken. With amount 10 and 4 local, a global batch of 10 with
    /// 3 duplicates leaves 7, and 6 of those are added.
    /// </summary>
    public static List<Question> Pick(int difficulty, int amount, bool preferLocal, bool allowSeen = false)
    {
        List<Question> result = preferLocal ? PickLocal(difficulty, amount) : PickGlobal(difficulty, amount, allowSeen);
        if (preferLocal && result.Count < amount)
        {
            List<Question> global = PickGlobal(difficulty, amount, allowSeen).FindAll(question => !result.Exists(local => local.Reference == question.Reference));
            result.AddRange(global.GetRange(0, Math.Min(global.Count, amount - result.Count)));
        }
        
        return result;
    }
    
    /// <summary>
    /// Pack questions have no locale filter and are never reset here; doFallback enables the same
    /// non-overlapping second pass used in PickGlobal.
    /// </summary>
    public static List<Question> PickFromPack(int difficulty, string pack, int amount, bool doFallback = true)
    {
        string query = @"SELECT * FROM questions
        WHERE
        {0} AND
        pack_reference = @1 AND
        seen = 0
        ORDER BY RANDOM()
        LIMIT @2;";
        List<Question> result = Database.Query<Question> (string.Format(query, DifficultyConditionStr), new object[] {
            difficulty, pack, amount
        });
        if (result.Count < amount && doFallback)
        {
            List<Question> secondary = Database.Query<Question>(string.Format(query, DefaultDifficultyConditionStr + " AND (" + DifficultyConditionStr + ") IS NOT 1"), new object[]
            {
                difficulty, pack, amount - result.Count
            });
            result.AddRange(secondary);
        }

        return result;
    }

    public static Question GetQuestion(string reference)
    {
        // Needs an exact reference and locale equal to LangKey; the reader is closed on both
        // return paths.
        SqliteDataReader reader = Database.ReadRecord<Question>(new string[]{"reference", "locale"}, new string[]{reference, LocaleManager.LangKey});
        if (!reader.Read())
        {
            reader.Close();
            return null;
        }
        Question result = Database.ReadRow<Question>(reader);
        reader.Close();
        return result;
    }

    public static void LoadInitialQuestions(bool checkIfPackAlreadyExists = true)
    {
        LoadBundledPack("questions", checkIfPackAlreadyExists);
        LoadBundledPack("canned_content", checkIfPackAlreadyExists);
    }

    public static int UnseenQuestionCount(int difficulty)
    {
        string query = @"SELECT COUNT(*) FROM questions
            WHERE {0}
            AND pack_reference = ''
            AND locale LIKE @1
            AND seen = 0";
        
        return Database.CountQuery(string.Format(query, DifficultyConditionStr), new object[] {
            difficulty, LocaleManager.LangKey + '%'
        });
    }
    
    /// <summary>
    /// Matches either difficulty column, so the reset covers questions under both A/B conditions.
    /// </summary>
    public static void ResetQuestions(int difficulty)
    {
        string query = @"UPDATE questions SET seen = 0
          WHERE (difficulty = @0 OR accurate_difficulty = @0)
          AND pack_reference = '';";
        Database.NonQuery(query, new object[] { difficulty });
    }
    
    public static void ResetQuestions(string pack)
    {
        string query = @"UPDATE questions SET seen = 0
          WHERE pack_reference = @0;";
        Database.NonQuery(query, new object[] { pack });
    }
    
    public static void MarkSeen(Question question)
    {
        // Seen questions are skipped by every non-allowSeen query until a ResetQuestions call
        // clears the flag.
        question.Seen = true;
        Database.Save(question);
    }
    
    public static bool IsPackReady(string pack)
    {
        return Database.Exists<Factory.Pack>("reference", pack);
    }
    public static void FetchPack(string pack, Action<Factory.Pack> callback = null)
    {
        // If the user is not authenticated, or the pack is already being fetched, the callback
        // gets null at once.
        if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated ||
            packsBeingFetched.Contains(pack))
        { 
            callback.SafeInvoke(null);
            return;
        }

        packsBeingFetched.Add(pack);
        Factory.FetchPack(pack, (Factory.Pack fetchedPack) => {
            StorePack(fetchedPack); // Store the pack first and give any subscribers to this callback a chance to ask the store if the pack exists.
            packsBeingFetched.Remove(pack);
            callback.SafeInvoke(fetchedPack);
        });
    }
    public static void FetchAllGlobalPacks()
    {
        if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated)
        {
            return;
        }

        Factory.FetchAllGlobalPacks(LocaleManager.Locale, Database.All<Factory.Pack>(), StorePack);
    }
    public static bool FetchPackIfRequired(string pack, Action<Factory.Pack> callback = null)
    {
        // Returns false only when the pack is already stored; true means FetchPack was called,
        // though it may still decline.
        if (IsPackReady(pack)) 
        {
            return false;
        }
        FetchPack(pack, callback);
        return true;
    }
    public static void FetchPackIfRequired()
    {
        if (AuthenticationStore.AuthStatus != AuthenticationStore.AuthenticationStatus.Authenticated)
        {
            return;
        }

        // The flag is cleared as soon as this call returns, before any pack arrives.
        Factory.FetchPacks(LocaleManager.Locale, Database.All<Factory.Pack>(), newPackRequired, StorePack);
        newPackRequired = false;
    }

    public static void ForceAllGlobalSeen()
    {
        // Marks every global question seen, so the next PickOne at any difficulty finds none
        // unseen and resets that difficulty.
        string query = @"UPDATE questions SET seen = 1
        WHERE pack_reference = ''
        ;";
        Database.NonQuery(query);
    }

    public static void ForceNewPackRequired()
    {
        newPackRequired = true;
    }

    private static void StorePack(Factory.Pack pack)
    {
        // A null pack, such as one handed back from a fetch, stores nothing.
        if (pack == null)
        {
            return;
        }

        // All questions and the pack record are saved in one transaction, so IsPackReady turns
        // true only after the commit.
        Database.StartTransaction();

        foreach (Factory.Question question in pack.AllQuestions)
        {
            // Questions from global packs get an empty pack_reference, which puts them in the pool
            // the global picks draw from.
            question.PackReference = pack.Global ? string.Empty : pack.Reference;
            question.Locale = pack.Locale;
            // Rows are matched on the reference column, and the set naming seen and
            // starting_question goes along to Save.
            Database.Save<Factory.Question>(question, "reference", new HashSet<string> { "seen", "starting_question" });
        }

        Database.Save(pack);

        Database.CommitTransaction();
    }

    private static void LoadBundledPack(string packPrefix, bool checkIfPackAlreadyExists)
    {
        // Builds the resource name from the prefix and LangKey, for example "questions_" followed
        // by that key.
        string file = string.Format("{0}_{1}", packPrefix, LocaleManager.LangKey);
        TextAsset package = Resources.Load(file) as TextAsset;
        Factory.Pack pack = JsonMapper.ToObject<Factory.Pack>(package.text);
        Resources.UnloadAsset(package);
        // With the check off, the bundled pack is stored again even if it already exists.
        if (!checkIfPackAlreadyExists || !IsPackReady(pack.Reference))
        {
            StorePack(pack);
        }
    }
}
