/*
 * Keeps the player's server inventory in step with the client using a token that marks which
 * inventory snapshot the client holds. SyncData fetches the server's current token, then either
 * pulls only new revisions when the local token matches, or downloads the full inventory and
 * adopts its token, and in both cases ends by asking for a fresh token. InventoryToken,
 * ServerToken and the Revisions cache are static state shared by these calls, so order matters:
 * GetToken must set ServerToken before TokenIsValid means anything. SendInventory pushes local
 * changes only while the tokens agree.
 */
using System;
using System.Collections.Generic;
using Velrilix.Library.Web;
using VelrilixServices;

public static class RemotePlayerDataManager
{
   public class QueryResponse : JsonPayload<QueryResponse>
   {
      [VelrilixServices.LitJson.JsonAlias("token")]
      public readonly string Token;

      [VelrilixServices.LitJson.JsonAlias("items")]
      public readonly List<Dictionary<string, object>> Items;
   }

   public class InventoryTokenPayload : JsonPayload<InventoryTokenPayload>
   {
      [VelrilixServices.LitJson.JsonAlias("token")]
      public readonly string Token;
   }

   public class InventoryRevisionResponse : JsonPayload<InventoryRevisionResponse>
   {
      [VelrilixServices.LitJson.JsonAlias("token")]
      public readonly string Token;

      [VelrilixServices.LitJson.JsonAlias("revisions")]
      public readonly List<InventoryRevision> Revisions;
   }

   public class InventoryRevision
   {
      public InventoryRevision() {}
      /// <summary>
      /// Bounds left out default to int.MinValue, the same values the field initializers give the
      /// parameterless constructor.
      /// </summary>
      public InventoryRevision(string id, string itemRef, string attribute, object value, int reason, int upperBound = int.MinValue, int lowerBound = int.MinValue)
      {
         Id = id;
         ItemReference = itemRef;
         Attribute = attribute;
         Value = value;
         Reason = reason;
         UpperBound = upperBound;
         LowerBound = lowerBound;
      }

      [VelrilixServices.LitJson.JsonAlias("id")]
      public readonly string Id;

      [VelrilixServices.LitJson.JsonAlias("item_reference")]
      public readonly string ItemReference;

      [VelrilixServices.LitJson.JsonAlias("attribute")]
      public readonly string Attribute;

      [VelrilixServices.LitJson.JsonAlias("value")]
      public readonly object Value;

      [VelrilixServices.LitJson.JsonAlias("reason")]
      public readonly int Reason;

      [VelrilixServices.LitJson.JsonAlias("upper_bound")]
      public readonly int UpperBound = int.MinValue;

      [VelrilixServices.LitJson.JsonAlias("lower_bound")]
      public readonly int LowerBound = int.MinValue;
   }

   public const string INVENTORY_TOKEN = "inventory_token";

   private const string TOKEN_URL = "/inventory/inventory/token";

   private const string QUERY_URL = "/inventory/inventory";
   private const string REVISION_URL = "inventory/revisions";
   private const string PUBLIC_URL = "/inventory/inventory/public";

   private const int MAX_STRING_LENGTH = 100;

   /// <summary>
   /// Accumulates across revision queries keyed by Id; the first revision seen for an Id is kept,
   /// later ones with that Id are skipped, and nothing in this class removes entries.
   /// </summary>
   public static readonly Dictionary<string, InventoryRevision> Revisions = new Dictionary<string, InventoryRevision>();

   public static string InventoryToken { get; private set; }
   public static string ServerToken { get; private set; }

   /// <summary>
   /// Example: local "t1" with server "t1" is valid; local "t1" with server "t2", or both empty, is
   /// not.
   /// </summary>
   public static bool TokenIsValid
   {
      get { return InventoryToken == ServerToken && !string.IsNullOrEmpty(InventoryToken); }
   }

   /// <summary>
   /// True until InventoryToken receives a non-empty value from Initialize, a full inventory query
   /// or a newly fetched token.
   /// </summary>
   public static bool IsNewUser
   {
      get { return string.IsNullOrEmpty(InventoryToken); }
   }

   public static void Initialize(string token)
   {
      InventoryToken = token;
   }

   /// <summary>
   /// onComplete receives the full inventory only on the invalid-token path; on the valid path it
   /// gets null and new data is read from Revisions.
   /// </summary>
   public static void SyncData(Action<QueryResponse> onComplete)
   {
      GetToken(()=> 
               {
                  // Check the token with server
         // - If token is still valid, only need to query new revisions.
         if (TokenIsValid)
         {
            QueryRevision(() => 
            {
               CreateNewToken(() => 
               {
                  onComplete(null);
               });
            });
         }
         // - If token is invalid / doesn't exist, need to query full manifest 
         else
         {
            // Trace: local "a" and server "b" make the token invalid, so QueryInventory really
            // sends its request, sets InventoryToken from the response, and if that equals "b"
            // CreateNewToken then fetches a fresh one.
            QueryInventory((data) => 
            {
               CreateNewToken(() => 
               {
                  onComplete(data);
               });
            });
         }
      });
   }

   /// <summary>
   /// Sends nothing and reports false while the tokens disagree, and reports true without a request
   /// when updates has no keys; the current InventoryToken travels with every update sent.
   /// </summary>
   public static void SendInventory(Dictionary<string, Dictionary<string, System.Object>> updates, Action<bool> onInventorySent = null, List<string> consumedRevisions = null)
   {
      if (!TokenIsValid)
      {
         onInventorySent.SafeInvoke(false);
         return;
      }

      if (updates.Keys.Count == 0)
      {
         onInventorySent.SafeInvoke(true);
         return;
      }

      // Trims the caller's own inner dictionaries in place before sending, so the caller sees the
      // removals afterwards.
      ValidateInventoryUpdates(updates);

      var wr = new Velrilix.Library.Web.WebRequest(QUERY_URL, 
         (response, reqObject)=>
      {
         onInventorySent.SafeInvoke(response.Success);
         OnSendComplete(response.Success, response.ResponseText);
      });
      wr.m_parameters["updates"] = updates;
      wr.m_parameters["token"] = InventoryToken;
      // revision_ids is included only when at least one consumed revision id is given.
      if (consumedRevisions != null && consumedRevisions.Count > 0)
      {
         wr.m_parameters["revision_ids"] = consumedRevisions;
      }
      wr.sendType = VelrilixRequestType.Normal;
      WebController.SendRequest(wr);
   }

   public static void QueryInventory(Action<QueryResponse> onComplete) 
   {
      // With a valid token no request is made; OnQueryComplete gets a null body, so onComplete
      // receives null after the revision query.
      if (TokenIsValid)
      {
         OnQueryComplete(true, null, onComplete);
         return;
      }

      var wr = new Velrilix.Library.Web.WebRequest(QUERY_URL, 
         (response, reqObject)=>
      {
         OnQueryComplete(response.Success, response.ResponseText, onComplete);
      });

      wr.sendType = VelrilixRequestType.Manifest;

      WebController.SendRequest(wr);
   }

   /// <summary>
   /// Reads another user's public inventory; on failure only onFailed runs and onComplete is never
   /// called.
   /// </summary>
   public static void GetPlayerStats(string userId, Action<QueryResponse> onComplete, Action onFailed = null)
   {
      var wr = new Velrilix.Library.Web.WebRequest(PUBLIC_URL, 
         (response, reqObject)=>
      {
         if (response.Success)
            OnGetPlayerStatsResponse(true, response.ResponseText, onComplete);
         else
            onFailed.SafeInvoke();
      });

      wr.m_parameters["userId"] = userId;
      wr.sendType = VelrilixRequestType.Manifest;

      WebController.SendRequest(wr);
   }

   /// <summary>
   /// onComplete runs after the response has been merged into Revisions, whether or not the request
   /// succeeded.
   /// </summary>
   public static void QueryRevision(Action onComplete)
   {
      var wr = new Velrilix.Library.Web.WebRequest(REVISION_URL, 
         (response, req)=>
      {
         OnRevisionQueryComplete(response, req);
         onComplete.SafeInvoke();
      });

      wr.sendType = VelrilixRequestType.Manifest;

      WebController.SendRequest(wr);
   }

   /// <summary>
   /// A failed fetch copies InventoryToken into ServerToken, so TokenIsValid then rests only on the
   /// local token being non-empty. createNew selects the Normal send type; the default fetch uses
   /// Manifest.
   /// </summary>
   private static void GetToken(Action onTokenFetchComplete, bool createNew = false)
   {
      var req = new Velrilix.Library.Web.WebRequest(TOKEN_URL, 
         (response, request)=>
         {
            if (response.Success)
            {
               var tokenPayload = JsonPayload<InventoryTokenPayload>.Parse(response.ResponseText);
               ServerToken = tokenPayload.Token;
            }
            else
               ServerToken = InventoryToken;
            onTokenFetchComplete.SafeInvoke();

         });

      req.sendType = createNew ? VelrilixRequestType.Normal : VelrilixRequestType.Manifest;
      WebController.SendRequest(req);
   }

   private static void CreateNewToken(Action onComplete)
   {
      // A replacement is fetched only while the client holds the server's current token; otherwise
      // the mismatch is left for the next sync.
      if (ServerToken != InventoryToken)
      {
         onComplete.SafeInvoke();
         return;
      }

      GetToken(()=>
               {
         InventoryToken = ServerToken;
         onComplete.SafeInvoke();
      }, true);
   }

   private static void OnSendComplete(bool success, string jsonText)
   {
   }

   private static void OnQueryComplete(bool success, string jsonText, Action<QueryResponse> onComplete)
   {
      if (!success)
      {
         onComplete.SafeInvoke(null);
         return;
      }

      QueryResponse response = null;
      // A null or empty body, as from the valid-token shortcut, keeps response null and leaves
      // InventoryToken unchanged; a parsed response replaces the token even when its token field
      // is absent.
      if (!string.IsNullOrEmpty(jsonText))
      {
         response = JsonPayload<QueryResponse>.Parse(jsonText);
         if (response != null)
            InventoryToken = response.Token;
      }

      // Revisions are refreshed before the caller sees the inventory, on every successful path.
      QueryRevision(() => 
      {
         onComplete(response);
      });
   }

   private static void OnGetPlayerStatsResponse(bool success, string jsonText, Action<QueryResponse> onComplete)
   {
      if (!success)
      {
         onComplete.SafeInvoke(null);
         return;
      }

      QueryResponse response = null;
      if (!string.IsNullOrEmpty(jsonText))
      {
         response = JsonPayload<QueryResponse>.Parse(jsonText);
      }
      onComplete(response);
   }

   /// <summary>
   /// Failed requests and bodies that parse to null leave the cache untouched.
   /// </summary>
   private static void OnRevisionQueryComplete(WebResponse response, WebRequest sourceRequest)
   {
      if (!response.Success)
         return;

      var payload = JsonPayload<InventoryRevisionResponse>.Parse(response.ResponseText);
      if (payload == null || payload.Revisions == null)
         return;
      foreach(var revision in payload.Revisions)
      {
         if (Revisions.ContainsKey(revision.Id))
            continue;
         Revisions.Add(revision.Id, revision);
      }
   }

   /// <summary>
   /// Drops null values and strings longer than MAX_STRING_LENGTH: a 101-character string is
   /// removed, a 100-character one kept; other value types are never length-checked.
   /// </summary>
   private static void ValidateInventoryUpdates(Dictionary<string, Dictionary<string, System.Object>> updates)
   {
      if (updates == null)
         return;
      
      foreach(var entry in updates)
      {
         // Keys are gathered first and removed after the loop because removing from a Dictionary
         // while enumerating it throws InvalidOperationException.
         List<string> keysToRemove = null;
         foreach(var entryValue in entry.Value)
         {
            if (entryValue.Value == null || (entryValue.Value is string) && (entryValue.Value as string).Length > MAX_STRING_LENGTH)
            {
               if (keysToRemove == null)
                  keysToRemove = new List<string>();
               keysToRemove.Add(entryValue.Key);
            }
         }

         if (keysToRemove != null)
         {
            keysToRemove.ForEach((key) =>
            {
               entry.Value.Remove(key);  
            });
         }
      }
   } 
} // End of RemotePlayerDataManager class

/// <summary>
/// Parse turns any exception from JsonMapper into default(T), which is null for the reference types
/// used here, so callers check for null instead of catching.
/// </summary>
public class JsonPayload<T>
{
   public static T Parse(string json)
   {
      try
      {
         return VelrilixServices.LitJson.JsonMapper.ToObject<T>(json);
      }
      catch (Exception e)
      {
         return default(T);
      }
   }
}
