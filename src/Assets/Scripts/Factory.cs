/*
 * Downloads question packs from a remote catalogue and decides which ones a player should receive.
 * Each public entry point first fetches the pack list with a GET to ROUTE, then hands that list to
 * a private selector that compares it with the packs already owned. For each pack chosen,
 * FetchQuestionPack downloads the full JSON from the pack's own Url in a coroutine and passes the
 * parsed Pack to the caller's callback. The callback therefore runs asynchronously, once for each
 * chosen pack that downloads and parses, and does not run for a pack whose download yields
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Velrilix.Library.Web;
using Velrilix.Library.Web.Http;
using UnityEngine.Events;
using VelrilixServices.LitJson;
using Velrilix.Core;
using UnityEngine.Networking;

public static class Factory
{
    /// <summary>
    /// Relative route of the pack catalogue, sent through WebController by FetchPackList.
    /// </summary>
    private const string ROUTE = "/factory/api/packs";

    /// <summary>
    /// Serves as both the catalogue entry (Reference, Url, Locale, ActiveVersion, Global) and the
    /// full downloaded pack with Categories; the SQLite attributes map only some of these fields to
    /// question_packs columns.
    /// </summary>
    [SQLiteTableName("question_packs")]
    public class Pack
    {
        [JsonAlias("reference")]
        [SQLiteColumnName("reference")]
        public readonly string Reference;

        [JsonAlias("url")]
        public readonly string Url;

        [JsonAlias("locale")]
        [SQLiteColumnName("locale")]
        public readonly string Locale;

        [JsonAlias("id")]
        public readonly int Id;

        [JsonAlias("active_version")]
        [SQLiteColumnName("active_version")]
        public readonly int ActiveVersion;

        [JsonAlias("global")]
        public readonly bool Global;

        [JsonAlias("categories")]
        public readonly List<Category> Categories;

        /// <summary>
        /// Flattens the questions of every category into one new list, keeping category order; the
        /// list is rebuilt on each read.
        /// </summary>
        [JsonIgnore]
        public List<Question> AllQuestions
        {
            get
            {
                var questions = new List<Question>();

                Categories.ForEach(category =>
                {
                    questions.AddRange(category.Questions);
                });

                return questions;
            }
        }

        /// <summary>
        /// Unlike Parse, this has no null guard, so the text is always passed straight to the
        /// mapper.
        /// </summary>
        public static List<Pack> ParseList(string json)
        {
            var data = JsonMapper.ToObject<List<Pack>>(json);

            return data;
        }

        /// <summary>
        /// Returns null for null input, which FetchQuestionPack uses to tell a failed download
        /// apart from a pack.
        /// </summary>
        public static Pack Parse(string json)
        {
            Pack pack = null;

            if (json != null)
            {
                pack = JsonMapper.ToObject<Pack>(json);
            }

            return pack;
        }
    }

    public class Category
    {
        [JsonAlias("questions")]
        public readonly List<Question> Questions;
    }

    [SQLiteTableName("questions")]
    public class Question
    {
        public Question()
        {

        }

        [JsonAlias("reference")]
        [SQLiteColumnName("reference")]
        public string Reference { get; set; }

        [JsonAlias("text")]
        [SQLiteColumnName("clue")]
        public string Text { get; set; }

        [JsonAlias("subject")]
        [SQLiteColumnName("subject")]
        public string SubjectString { get; set; }

        [JsonIgnore]
        [SQLiteColumnName("seen")]
        public bool Seen { get; set; }

        [JsonIgnore]
        [SQLiteColumnName("starting_question")]
        public int StartingQuestion { get; set; }

        [JsonIgnore]
        [SQLiteColumnName("pack_reference")]
        public string PackReference { get; set; }

        [JsonIgnore]
        [SQLiteColumnName("locale")]
        public string Locale { get; set; }

        /// <summary>
        /// Exposes Difficulty to JSON as a string; a value that does not parse as an integer stores
        /// 0, so "7" gives 7 and "hard" gives 0.
        /// </summary>
        [JsonAlias("grade")]
        public string Grade 
        { 
            get
            {
                return Difficulty.ToString();
            }
            set
            {
                int result;
                int.TryParse(value, out result);

                Difficulty = result;
            }
        }

        [JsonAlias("order")]
        [SQLiteColumnName("accurate_difficulty")]
        public int AccurateDifficulty { get; set; }

        [JsonAlias("answers")]
        public Model.Answer[] Answers { get; set; }

        [JsonIgnore]
        [SQLiteColumnName("difficulty")]
        public int Difficulty { get; set; }

        /// <summary>
        /// Stores the Answers array in the "answers" SQLite column as JSON text, and rebuilds the
        /// array when the column is read back.
        /// </summary>
        [JsonIgnore]
        [SQLiteColumnName("answers")]
        public string AnswersJson
        {
            get
            {
                return JsonMapper.ToJson(Answers);
            }
            set
            {
                Answers = JsonMapper.ToObject<Model.Answer[]>(value);
            }
        }
    }

    /// <summary>
    /// Sends updates to owned packs, new global packs for the locale, and, if newPackRequired, one
    /// extra starter pack, all through storePack.
    /// </summary>
    public static void FetchPacks(string locale, List<Pack> ownedPacks, bool newPackRequired, Action<Pack> storePack)
    {
        FetchPackList((packList) =>
        {
            FetchGlobalPack(locale, packList, ownedPacks, newPackRequired, storePack);
        });
    }

    /// <summary>
    /// Calls the callback with null if the list request fails or the reference is not listed.
    /// </summary>
    public static void FetchPack(string packReference, Action<Pack> callback)
    {
        FetchPackList((packList) =>
        {
            FetchSpecificPack(packList, packReference, callback);
        });
    }

    /// <summary>
    /// Fetches every listed pack that is not owned, or whose ActiveVersion is newer than the owned
    /// copy.
    /// </summary>
    public static void FetchAllGlobalPacks(string locale, List<Pack> ownedPacks, Action<Pack> callback)
    {
        FetchPackList((packList) =>
        {
            FetchAllGlobal(locale, packList, ownedPacks, callback);
        });
    }

    /// <summary>
    /// Calls the callback with null when the request fails, so each selector must handle a null
    /// list.
    /// </summary>
    private static void FetchPackList(Action<List<Pack>> callback)
    {
        WebController.SendRequest(new WebRequest(ROUTE, (response, request) =>
        {
            if (!response.Success)
            {
                callback(null);
            }
            else
            {
                callback(Pack.ParseList(response.ResponseText));
            }
        })
        {
            sendType = VelrilixRequestType.GET
        });
    }



    /// <summary>
    /// When invokeCallbackOnNull is false, a download that produces no pack is dropped silently;
    /// FetchSpecificPack passes true so its caller still receives null.
    /// </summary>
    private static void FetchQuestionPack(string url, Action<Pack> callback, bool invokeCallbackOnNull = false)
    {
        VelrilixSubroutineController.StartCoroutine(SimpleWWW.Get(url, (data) =>
        {
            Pack pack = Pack.Parse(data);
            if (pack != null || invokeCallbackOnNull)
            {
                callback(pack);
            }
        }));
    }

    private static void FetchGlobalPack(string locale, List<Pack> packList, List<Pack> ownedPacks, bool newPackRequired, Action<Pack> storePack)
    {
        if (packList == null)
        {
            return;
        }

        // Two independent checks run for each listed pack: the first matches an owned pack with
        // the same Reference and a higher ActiveVersion, the second a global, unowned pack whose
        // Locale is longer than two characters and contains the player's locale.
        foreach (var description in packList)
        {
            var owned = ownedPacks.Find((own) => description.Reference == own.Reference && description.ActiveVersion > own.ActiveVersion);
            if (owned != null)
            {
                FetchQuestionPack(description.Url, storePack);
            }

            if (description.Global && description.Locale.Length > 2 && description.Locale.Contains(locale) && !ownedPacks.Exists((own) => own.Reference == description.Reference))
            {
                FetchQuestionPack(description.Url, storePack);
            }
        }
        if (!newPackRequired)
        {
            return;
        }

        // First looks for an unowned global pack with a two-letter Locale that begins the player's
        // locale, for example "en" for "en_GB"; if none exists, the next search accepts any
        // unowned global pack whose Locale prefixes the player's locale.
        var newPack = packList.Find((description) => description.Global && description.Locale.Length == 2 && locale.StartsWith(description.Locale) && !ownedPacks.Exists((pack) => pack.Reference == description.Reference));

        if (newPack == null)
        {
            newPack = packList.Find((description) => description.Global && locale.StartsWith(description.Locale) && !ownedPacks.Exists((pack) => pack.Reference == description.Reference));    
        }

        if (newPack == null)
        {
            return;
        }

        FetchQuestionPack(newPack.Url, storePack);
    }

    private static void FetchAllGlobal(string locale, List<Pack> packList, List<Pack> ownedPacks, Action<Pack> storePack)
    {
        if (packList == null)
        {
            return;
        }

        foreach (var description in packList)
        {
            var owned = ownedPacks.Find((own) => description.Reference == own.Reference);

            if (owned != null)
            {
                if (description.ActiveVersion > owned.ActiveVersion)
                {
                    FetchQuestionPack(description.Url, storePack);
                }
            }
            else
            {
                FetchQuestionPack(description.Url, storePack);
            }
        }
    }

    private static void FetchSpecificPack(List<Pack> packList, string reference, Action<Pack> callback)
    {
        if (packList == null)
        {
            callback(null);
            return;
        }

        var pack = packList.Find((description) => description.Reference == reference);
        if (pack == null)
        {
            callback(null);
            return;
        }

        // True makes sure a failed download or parse still reaches the caller, as null.
        FetchQuestionPack(pack.Url, callback, true);

    }
}
