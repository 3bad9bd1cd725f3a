/*
 * Synchronises player data and reference data with a remote service at startup, and uploads and
 * revises player data later on. BulkUpdate starts a player-data download and a reference-data
 * fetch, and counts the expected callbacks in shared static state. The last callback to finish
 * runs BulkUpdateComplete, which applies both results, migrates, applies revisions and stores the
 * inventory token. For a possible new user the two requests run one after the other, so a fresh
 * created_at value is stored before the reference request reads it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Model;
using VelrilixServices;
using VelrilixServices.LitJson;
using UnityEngine.Events;
using UnityEngine;

public static class RemoteDataUpdater
{
    public static bool DataConflictPresent { get; private set; }

    public static bool IsReadyForUpdate
    {
        get
        {
            return ReferenceDataStore.Loaded
                   && AuthenticationStore.IsAuthenticated
                   && AuthenticationStore.TokenIsValid
                   && !FTUEManager.TransactionInProgress;
        }
    }

    /// <summary>
    /// Number of callbacks BulkUpdate still waits for before BulkUpdateComplete may do its work.
    /// </summary>
    private static int bulkUpdatesPending = 0;
    /// <summary>
    /// Incremented for each revision query and decremented in that query's callback.
    /// </summary>
    private static int revisionRequestsWithoutResponses = 0;

    private static RemotePlayerDataManager.QueryResponse downloadedPlayerData;
    /// <summary>
    /// Set only when the download returned no items, and never reset afterwards.
    /// </summary>
    private static string createdAtDate;

    public static void BulkUpdate(bool potentialNewUser, UnityAction callback)
    {
        // With true the value is 1, and the single chained callback brings it to zero. With false
        // the value is 2, so the first of the two parallel callbacks returns early.
        bulkUpdatesPending = potentialNewUser ? 1 : 2;

        if (potentialNewUser)
        {
            // if no data retrieved, this is a new user
            RemotePlayerDataManager.SyncData(queryResponse =>
            {
                downloadedPlayerData = queryResponse;

                // A null response is not treated as a new user; only a non-null response with no
                // items is.
                if (downloadedPlayerData != null && downloadedPlayerData.Items.IsEmpty())
                {
                    createdAtDate = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                    UserDataStore.Set("created_at", createdAtDate, true);
                }

                // Chained inside the sync callback so the request sends the created_at value
                // stored just above.
                UpdateReferenceData(() => BulkUpdateComplete(callback));
            });
        }
        else
        {
            UpdateReferenceData(() => BulkUpdateComplete(callback));

            RemotePlayerDataManager.SyncData(queryResponse =>
            {
                downloadedPlayerData = queryResponse;
                BulkUpdateComplete(callback);
            });
        }
    }

    /// <summary>
    /// Returns false without applying anything if nothing was downloaded, or if an existing user
    /// still has unsent local changes, which also sets DataConflictPresent. Passing force skips
    /// that conflict check.
    /// </summary>
    public static bool ApplyDownloadedPlayerData(bool force = false)
    {
        if (downloadedPlayerData == null) { return false; }
        if (!force && !RemotePlayerDataManager.IsNewUser && PlayerData.GetDirtyCount() > 0)
        {
            DataConflictPresent = true;
            return false;
        }

        SingletonMonoBehaviour<MillionaireLogger>.Instance.RemoteDataApplied(RemotePlayerDataManager.InventoryToken);
        PlayerData.WriteEntries(downloadedPlayerData.Items);

        return true;
    }

    /// <summary>
    /// Returns true only when pending reference data was loaded.
    /// </summary>
    public static bool ApplyDownloadedRefdata()
    {
        if (ReferenceDataStore.UpdatePending)
        {
            ReferenceDataStore.Load(true);
            return true;
        }

        return false;
    }

    public static void UploadPlayerData(UnityAction callback = null)
    {
        SingletonMonoBehaviour<MillionaireLogger>.Instance.SendRemoteData(RemotePlayerDataManager.InventoryToken);

        // The JSON snapshot taken here, at send time, is what ClearDirtyFlags receives on success.
        var dirtyEntries = PlayerData.ReadAllDirty();
        var uploadedJson = new Dictionary<string, string>();
        foreach (var entry in dirtyEntries) { uploadedJson[entry.Key] = JsonMapper.ToJson(entry.Value); }

        RemotePlayerDataManager.SendInventory(
            dirtyEntries,
            success =>
            {
                SingletonMonoBehaviour<MillionaireLogger>.Instance.SendRemoteDataResponse(success, RemotePlayerDataManager.InventoryToken);

                if (success)
                {
                    // Applied revisions are cleared only while no revision query is still waiting
                    // for its response.
                    if (revisionRequestsWithoutResponses == 0)
                    {
                        PlayerDataReviser.ClearAppliedRevisions();
                    }

                    PlayerData.ClearDirtyFlags(uploadedJson);
                    // On failure, neither the flags are cleared nor the callback invoked, so the
                    // entries stay dirty.
                    callback.SafeInvoke();
                }
            },
            PlayerDataReviser.AppliedRevisions
        );
    }

    public static void UpdateReferenceData(UnityAction callback = null)
    {
        // If no created_at is stored, a fixed fallback date is sent.
        Dictionary<string, string> arguments = new Dictionary<string, string>
        {
            {"app_version", Application.version},
            {"created_at", UserDataStore.GetString("created_at", "2010-01-01T01:01:00+05:00")},
            {"user_id", AuthenticationStore.UserId},
            {"locale", LocaleManager.DeviceLocale},
            {"language", LocaleManager.LangKey}
        };

        RefdataUpdater.GetData(
            ReferenceDataStore.GetDepotReferences(),
            arguments,
            json =>
            {
                // A reply of two characters or fewer, such as "{}", is not saved, but the callback
                // still runs.
                if (json != null && json.Length > 2)
                {
                    ReferenceDataStore.SaveNewData(json, false);
                }

                callback.SafeInvoke();
            }
        );
    }

    public static void GetInventoryRevisions()
    {
        if (RemotePlayerDataManager.TokenIsValid)
        {
            revisionRequestsWithoutResponses++;

            RemotePlayerDataManager.QueryRevision(
                () =>
                {
                    PlayerDataReviser.ApplyMailRevisions(RemotePlayerDataManager.Revisions, Millionaire.Instance.User);
                    revisionRequestsWithoutResponses--;
                }
            );
        }
    }

    private static void BulkUpdateComplete(UnityAction callback)
    {
        // Pre-decrement: the body runs only for the call that brings the count to zero.
        if (--bulkUpdatesPending != 0) { return; }

        ApplyDownloadedRefdata();
        // force is true here, so downloaded entries are written even when local entries are dirty.
        ApplyDownloadedPlayerData(true);
        AuthenticationStore.UpdateAuthStateAfterSignIn();
        Millionaire.Instance.OnGameLoad();

        // saving the new created_at date after data has been applied (if data not downloaded for new player)
        if (createdAtDate != null)
        {
            UserDataStore.Set("created_at", createdAtDate, true);
        }
        
        PlayerDataMigrator.Migrate();

        // applying revisions after migration in case their business logic depends on migration to be completed
        bool revisionApplied = PlayerDataReviser.ApplyRevisions(RemotePlayerDataManager.Revisions, Millionaire.Instance.User);
        if (revisionApplied)
        {
            // reload player specific data if a revision was applied
            PlayerDataHelper.UnloadAll();
            PlayerDataHelper.LoadAll();
        }

        // The compound OR keeps the flag true once it has been set.
        StandAloneAuthHelper.HasSignedIntoFacebook |= AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider);
        StoreInventoryToken();

        callback.SafeInvoke();
    }
    
    private static void StoreInventoryToken()
    {
        UserDataStore.Set("inventory_token", RemotePlayerDataManager.InventoryToken, false);
    }
}
