/*
 * Holds the FTUE questions for the current language, keyed by Reference, and picks an unseen
 * starter question for a difficulty and game. Load fills the dictionary from the depot whose alias
 * joins LocaleManager.LangKey, a hyphen and a fixed name. PickStarterQuestions narrows the valid
 * questions, then resolves each through QuestionStore to skip missing or seen ones.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Model;

public static class FtueQuestionStore
{
    private static Dictionary<string, FtueQuestion> entries;
    private static bool loaded = false;

    public static void Unload()
    {
        loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (loaded && !force)
        {
            return;
        }

        ReferenceDataStore.Load(force);
        // LangKey is read at load time; after it changes, the loaded flag keeps the old language's
        // questions until Unload or a forced Load.
        AddFromList(ReferenceDataStore.GetDepotByJsonAlias<FtueQuestion>(LocaleManager.LangKey + "-" + "ftue_question22.0.0").All());
        loaded = true;
    }

    public static FtueQuestion Get(string reference)
    {
        if (reference == null)
        {
            return null;
        }

        FtueQuestion entry;
        entries.TryGetValue(reference, out entry);
        return entry;
    }

    public static FtueQuestion Find(Predicate<FtueQuestion> predicate)
    {
        foreach (FtueQuestion entry in entries.Values)
        {
            if (predicate(entry))
            {
                return entry;
            }
        }
        return null;
    }

    public static List<FtueQuestion> All(Predicate<FtueQuestion> predicate = null)
    {
        if (predicate == null)
        {
            return new List<FtueQuestion>(entries.Values);
        }
        else
        {
            List<FtueQuestion> list = new List<FtueQuestion>();
            foreach (FtueQuestion entry in entries.Values)
            {
                if (predicate(entry))
                {
                    list.Add(entry);
                }
            }
            return list;
        }
    }

    public static IEnumerable<string> AllKeys()
    {
        return new List<string>(entries.Keys);
    }

    // Returns the number of entries currently in the store.
    public static int Count()
    {
        return entries.Keys.Count;
    }

    // Adds all entries in list to store.
    // Useful for deserialisation.
    public static void AddFromList(FtueQuestion[] list)
    {
        entries = new Dictionary<string, FtueQuestion>();
        foreach (FtueQuestion entry in list)
        {
            entries.Add(entry.Reference, entry);
        }
    }

    public static List<FtueQuestion> AllValidQuestions()
    {
        return All(q => q.IsValid);

    }

    /// <summary>
    /// Keeps valid FTUE questions whose Difficulty equals difficulty and whose Game is at most
    /// game, then walks them from last to first. It skips any whose QuestionReference has no
    /// Question in QuestionStore or whose Question is already Seen, and returns the first left. For
    /// example, with difficulty 1 and game 2, entries at Game 1, 2 and 3 leave the first two, and
    /// the one later in the filtered list is tried first. The result is null when nothing
    /// qualifies.
    /// </summary>
    public static Question PickStarterQuestions(int difficulty, int game)
    {
        var availableFtueQuestions = AllValidQuestions().Filter(q => q.Difficulty == difficulty && q.Game <= game);

        if (availableFtueQuestions.IsEmpty())
            return null;

        for (int i = availableFtueQuestions.Count - 1; i >= 0; i--)
        {
            var entry = availableFtueQuestions[i];
            Question pickedQuestion = QuestionStore.GetQuestion(entry.QuestionReference);
            if (pickedQuestion == null) continue;
            if (pickedQuestion.Seen) continue;

            return pickedQuestion;
        }

        return null;
    }
}
