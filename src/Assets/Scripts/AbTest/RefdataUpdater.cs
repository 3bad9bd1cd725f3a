/*
 * Fetches reference-data depots tailored to the player's A/B test groups. GetData first asks the
 * A/B service for assignments, records which tests have an assigned group against the copy kept in
 * PlayerPrefs, and builds AltCriteria from device details plus each live test's group. GetRefdata
 * then asks for a checksum of the depots under those criteria and downloads the depots only when
 * that checksum differs from the one saved under CHECKSUM_KEY. The result reaches onComplete as
 * the depot JSON, or as null when nothing new was fetched or a request failed.
 */
using System;
using System.Collections.Generic;
using VelrilixServices;
using VelrilixServices.LitJson;
using Velrilix.Legacy;
using Velrilix.Library.Web;
using UnityEngine;

public static class RefdataUpdater
{
   public const string CHECKSUM_KEY = "refdata_checksum";
   /// <summary>
   /// Rebuilt on each successful assignment response, with version, platform, locale and language
   /// first and then one entry per kept test name; the same dictionary is sent with both the
   /// checksum and the depot requests.
   /// </summary>
   public static Dictionary<string, string> AltCriteria { get; private set; }

   private const string DEPOT_URL = "/refds/depots";
   private const string CHECKSUM_URL = "/refds/depots/checksum";
   private const string ABTEST_URL = "/jingot/assignments/roll_all";
   private const string AB_ASSIGNMENTS_KEY = "ab_assignments";

   /// <summary>
   /// filterCriteria goes only to the assignment request; onComplete runs asynchronously after up
   /// to three chained requests.
   /// </summary>
   public static void GetData(List<string> depotReferences, Dictionary<string, string> filterCriteria, Action<string> onComplete) 
   {
      GetABAssignments((abTestResponse) =>
      {
         // A failed assignment request ends the chain here with null and leaves AltCriteria as it
         // was after any earlier call.
         if (!abTestResponse.Success)
            onComplete(null);
         else
         {
            AltCriteria = new Dictionary<string, string>() 
               { 
               {"version", Application.version}, 
               {"platform", VelrilixDevice.GetPlatform()},
               {"locale", LocaleManager.DeviceLocale},
               {"language", LocaleManager.LangKey}
            };
            var abTests = JsonMapper.ToObject<List<ABAssignmentResponse>>(abTestResponse.ResponseText);
            LogTestAssignments(abTests);
            // Tests with no group name, or in state STOPPED, add no criterion, so they have no
            // effect on which depot values are served.
            abTests = abTests.Filter((assignment) => 
            {
               return !string.IsNullOrEmpty(assignment.GroupName) && assignment.State != "STOPPED";
            });
            abTests.ForEach((assignment) => 
            {
               AltCriteria.Add(assignment.TestName, assignment.GroupName); 
            });
            GetRefdata(depotReferences, AltCriteria, onComplete);
         }
      }, filterCriteria);
   }

   /// <summary>
   /// Logging keys on AssignedGroup, not GroupName, compares against the list saved on the previous
   /// run (an empty JSON array the first time), then overwrites that saved list with the current
   /// one.
   /// </summary>
   private static void LogTestAssignments(List<ABAssignmentResponse> assignments)
   {
      var assignedTests = assignments.Filter((assignment) =>
         {
            return !string.IsNullOrEmpty(assignment.AssignedGroup);
         });
      var cachedTestsString = PlayerPrefs.GetString(AB_ASSIGNMENTS_KEY, "[]");
      MillionaireLogger.Instance.AbTestChanges(assignedTests, JsonMapper.ToObject<List<ABAssignmentResponse>>(cachedTestsString));
      PlayerPrefs.SetString(AB_ASSIGNMENTS_KEY, JsonMapper.ToJson(assignedTests));
   }

   /// <summary>
   /// Hands onComplete the parsed checksum, or null when the request fails or the body parses to
   /// nothing.
   /// </summary>
   private static void GetChecksum(List<string> depotReferences, Dictionary<string, string> altCriteria, Action<string> onComplete)
   {
      var wr = new Velrilix.Library.Web.WebRequest(CHECKSUM_URL, 
         (response, req)=>
      {
         if (!response.Success)
            onComplete(null);
         else
            onComplete(ChecksumResponse.Parse(response.ResponseText));
      });
      wr.m_parameters.Add("depots", depotReferences);
      wr.m_parameters.Add("alt_value_criteria", altCriteria);
      wr.sendType = VelrilixRequestType.Normal;
      WebController.SendRequest(wr);
   }
   
   private static void GetRefdata(List<string> depotReferences, Dictionary<string, string> altCriteria, Action<string> onComplete)
   {
      // Null passed to onComplete on the matching-checksum path tells the caller to keep the
      // depots it already has.
      GetChecksum(depotReferences, altCriteria, (checksum) =>
      {
         // Checksum same, no need to update anything
         if (PlayerPrefs.HasKey(CHECKSUM_KEY) && checksum == PlayerPrefs.GetString(CHECKSUM_KEY)) {
            onComplete(null);
         }  else {
            var wr = new Velrilix.Library.Web.WebRequest(DEPOT_URL, 
               (response, req)=> {
               OnGetDataResponse(response, checksum, onComplete);
            });
            wr.m_parameters.Add("depots", depotReferences);
            wr.m_parameters.Add("alt_value_criteria", altCriteria);
            wr.sendType = VelrilixRequestType.Normal;

            WebController.SendRequest(wr);
         }
      });
   }
   
   private static void GetABAssignments(Action<WebResponse> onComplete, Dictionary<string, string> filterCriteria)
   {
      var wr = new Velrilix.Library.Web.WebRequest(ABTEST_URL, 
         (response, req)=>
      {
         onComplete(response);
      });

      if (filterCriteria == null)
         filterCriteria = new Dictionary<string, string>();
      wr.m_parameters.Add("filter_criteria", filterCriteria);
      wr.sendType = VelrilixRequestType.Normal;
      WebController.SendRequest(wr);
   }
   
   /// <summary>
   /// A null result here means the caller falls back to its cached depots.
   /// </summary>
   private static void OnGetDataResponse(WebResponse response, string checksum, Action<string> onComplete)
   {
      if (!response.Success) {
         // Encounters error and will use the latest cached depot as the fallback
         onComplete(null);
         return;
      }
      onComplete(response.ResponseText);
      // The checksum is saved only after a successful download and after onComplete returns, so a
      // failed download or a throwing callback keeps the old checksum and the depots are requested
      // again next time.
      PlayerPrefs.SetString(CHECKSUM_KEY, checksum);
   }

   private class ChecksumResponse
   {
      [JsonAlias("checksum")]
      public readonly string Checksum;

      public static string Parse(string json) 
      {
         var response = JsonMapper.ToObject<ChecksumResponse>(json);
         // A body that maps to null gives a null checksum, which GetChecksum passes on unchanged.
         return response == null ? null : response.Checksum;
      }
   }

   /// <summary>
   /// Public because LogTestAssignments hands lists of it to the logger and serialises them into
   /// PlayerPrefs.
   /// </summary>
   public class ABAssignmentResponse
   {
      [JsonAlias("assignedGroup")]
      public readonly string AssignedGroup;

      [JsonAlias("groupName")]
      public readonly string GroupName;   

      [JsonAlias("state")]
      public readonly string State;   

      [JsonAlias("testName")]
      public readonly string TestName;   
   }
}
