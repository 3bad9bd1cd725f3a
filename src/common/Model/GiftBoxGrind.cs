/*
 * Persists one player's gift box grind: a medal counter, filled from campaign stage rewards, that
 * pays out a "grind" gift box once it reaches a configured total. All state sits in one lazily
 * loaded static instance stored under "giftbox_grind" and written back after each change.
 * BeginGrindIfNecessary starts a grind, and AddNewProgressIfPossible adds points and sums each
 * point's stage offset below the max unlocked stage. CollectGiftBoxIfPossible then resets progress
 * and grants a box whose stage comes from the average offset. The COOLDOWN_ON_SPAWN_KEY setting
 * decides whether the cooldown starts at grind start or at collection.
 */
using System;
using VelrilixServices.LitJson;
using System.Linq;
using Logging;
using UnityEngine;
using VelrilixServices;

namespace Model
{
  [SQLiteModelName("giftbox_grind")]
  public class GiftBoxGrind : PlayerData
  {
    public const string COOLDOWN_ON_SPAWN_KEY = "giftbox_grind.cooldown_on_spawn";
    public const string HUS_ONLY_KEY = "giftbox_grind.HUS_only";
    private const string PROGRESS_ITEM_REFERENCE = "medals";

    /// <summary>
    /// Backing field for GrindInstance; it stays null until the first Load reads the stored record.
    /// </summary>
    private static GiftBoxGrind grindInstance;
    
    [JsonInclude, JsonAlias("grind_in_progress", false)]
    private bool grindInProgress;
    [JsonInclude, JsonAlias("max_progress", false)]
    private int maxProgress;
    /// <summary>
    /// Sum of the stage offset of every progress point; GetRewardGiftBoxStage divides it by
    /// progressMade to pick the reward stage.
    /// </summary>
    [JsonInclude, JsonAlias("total_stage_offsets_from_hus", false)]
    private int totalStageOffsets;
    [JsonInclude, JsonAlias("progress_made", false)]
    private int progressMade;
    [JsonInclude, JsonAlias("cooldown_end_time", false)]
    private DateTime cooldownEndTime;

    public GiftBoxGrind() : base("giftbox_grind")
    {
      // A new record takes its required progress from settings, and a stored max_progress value
      // may replace it when read.
      maxProgress = SettingsStore.GetInt("giftbox_grind.progress_required");
    }

    #region Properties

    [JsonIgnore]
    public static int MaxProgress
    {
      get { return GrindInstance.maxProgress; }
    }
    [JsonIgnore]
    public static int ProgressMade
    {
      get { return GrindInstance.progressMade; }
    }
    [JsonIgnore]
    public static float PercentageProgressMade
    {
      // Uses float division, e.g. 3 of 10 gives 0.3; a maxProgress of 0 yields infinity or NaN
      // rather than an exception.
      get { return (float)GrindInstance.progressMade / GrindInstance.maxProgress; }
    }
    [JsonIgnore]
    public static bool IsCompleted
    {
      get { return GrindInstance.progressMade >= GrindInstance.maxProgress; }
    }
    [JsonIgnore]
    public static DateTime CooldownEndTime
    {
      get { return GrindInstance.cooldownEndTime; }
    }
    [JsonIgnore]
    public static bool InCooldownForNextGrind
    {
      // Counts as cooling down whenever server time is unavailable; otherwise until Now passes
      // CooldownEndTime, with the end time inclusive.
      get { return !SystemTime.HasServerTime || SystemTime.Now <= CooldownEndTime; }
    }
    [JsonIgnore]
    public static bool GrindInProgress
    {
      // Needs both the A/B test and the stored flag, while BeginGrindIfNecessary checks only the
      // stored flag.
      get { return ABTests.IsActive("giftbox_grind") && GrindInstance.grindInProgress; }
    }
    [JsonIgnore]
    public static bool Loaded { get; private set; }

    [JsonIgnore]
    private static GiftBoxGrind GrindInstance
    {
      get
      {
        if (grindInstance == null)
        {
          Load();
        }

        return grindInstance;
      }
    }
    [JsonIgnore]
    private static bool CanMakeProgressIfIncomplete
    {
      get
      {
        return SystemTime.HasServerTime && GrindInProgress;
      }
    }

    #endregion

    #region Members

    public static void Load(bool force = false)
    {
      // Reloads only when forced, not yet loaded, or without an instance. After Unload,
      // GrindInstance still returns the old instance, because it calls Load only when the field is
      // null.
      if (Loaded && !force && grindInstance != null)
      {
        return;
      }
      Loaded = true;
      // Dependent stores and the database are loaded before the record is read.
      GiftBoxStore.Load(force);
      StageStore.Load(force);
      SettingsStore.Load(force);
      Database.Load();

      grindInstance = Read<GiftBoxGrind>("giftbox_grind", new GiftBoxGrind());
    }

    public static void Unload()
    {
      Loaded = false;
    }

    public static void BeginGrindIfNecessary()
    {
      if (GrindInstance.grindInProgress)
      {
        return;
      }

      GrindInstance.grindInProgress = true;

      // With cooldown-on-spawn, the cooldown starts as the grind begins and StartCooldown writes
      // the record; otherwise the cooldown starts at collection.
      if (SettingsStore.GetBool(COOLDOWN_ON_SPAWN_KEY))
      {
        StartCooldown();
      }
      else
      {
        GrindInstance.Write();
      }
    }

    public static void StartCooldown(DateTime? startTimeOverride = null)
    {
      DateTime startTime = startTimeOverride.HasValue ? startTimeOverride.Value : SystemTime.Now;
      // Example: a start of 12:00 with cooldown_minutes 90 gives an end of 13:30, since the
      // TimeSpan constructor accepts minutes above 59.
      GrindInstance.cooldownEndTime = startTime + new TimeSpan(hours: 0, minutes: SettingsStore.GetInt("giftbox_grind.cooldown_minutes"), seconds: 0);
      GrindInstance.Write();
    }

    public static int ProgressEarnedIfBoxEarned(int userLevel, string boxRef, Stage progressStage)
    {
      bool canMakeProgress = CanMakeGrindProgressOnStage(userLevel, progressStage, out int progressStageOffsetFromHUS);
      // Points equal the 1-based position of the box's reward tier on the stage, so the third tier
      // gives 3. An unmatched box gives FindIndex -1 plus 1, which is 0.
      return !canMakeProgress ? 0 : Array.FindIndex(progressStage.RewardTiers, rewardTier => rewardTier.GiftBoxReference == boxRef) + 1;
    }

    public static int AddNewProgressIfPossible(int userLevel, Stage progressStage, int progressToMake, int finalTierIndex, bool log = true)
    {
      bool canMakeProgress = CanMakeGrindProgressOnStage(userLevel, progressStage, out int progressStageOffsetFromHUS);

      if (!canMakeProgress)
      {
        return 0;
      }

      var progressToMakeActuallyMade = 0;
      // Adds one point at a time so progress stops at maxProgress, and every added point adds the
      // same stage offset.
      for (var i = 0; i < progressToMake; i++)
      {
        if (IsCompleted)
        {
          break;
        }

        GrindInstance.totalStageOffsets += progressStageOffsetFromHUS;
        GrindInstance.progressMade++;
        progressToMakeActuallyMade++;
      }

      if (log)
      {
        TransactionData progressTransactionData = new TransactionData("grind_box_add_pts", progressStage.Reference, null);
        progressTransactionData.Data
          .SetMatchId(SingletonMonoBehaviour<MillionaireLogger>.Instance.MatchId)
          .SetItem(PROGRESS_ITEM_REFERENCE)
          .SetBoxId(Guid.NewGuid().ToString())
          .SetQuestionNumber(finalTierIndex + 1);

        // Logs the amount actually added and the balance before it, which is the new total minus
        // the amount added; this runs even when nothing was added.
        SingletonMonoBehaviour<MillionaireLogger>.Instance.Transaction(PROGRESS_ITEM_REFERENCE, progressToMakeActuallyMade, GrindInstance.progressMade - progressToMakeActuallyMade, progressTransactionData);
      }

      if (progressToMakeActuallyMade > 0)
      {
        // Persists only when progress changed.
        GrindInstance.Write();
      }

      return progressToMakeActuallyMade;
    }

    /// <summary>
    /// Returns whether or not the provided stage can make a grind progress.
    /// If it can make grind progress, the stage offset from HUS is output in stageOffsetFromHUS. 
    /// </summary>
    /// <param name="stageOffsetFromHUS"> 0 if progressStage is HUS, -1 if progressStage is (HUS - 1) etc.</param>
    public static bool CanMakeGrindProgressOnStage(int userLevel, Stage progressStage, out int stageOffsetFromHUS)
    {
      stageOffsetFromHUS = 0;

      if (!progressStage.IsCampaignStage)
      {
        return false;
      }

      if (!CanMakeProgressIfIncomplete)
      {
        return false;
      }

      // Example: a max unlocked index of 7 and a stage index of 5 give an offset of 2.
      stageOffsetFromHUS = StageStore.GetMaxUnlockedStageIndex(userLevel) - StageStore.GetIndex(progressStage.Reference);

      // With HUS_ONLY_KEY set, only offset 0 qualifies; otherwise any campaign stage qualifies,
      // including one whose index is above the max unlocked index, which gives a negative offset.
      return !SettingsStore.GetBool(HUS_ONLY_KEY) || stageOffsetFromHUS == 0;
    }

    public static void CollectGiftBoxIfPossible(User u)
    {
      if (!IsCompleted)
      {
        return;
      }

      // The reward stage is read before ResetProgress zeroes the totals it averages.
      string rewardGiftBoxStageRef = GetRewardGiftBoxStage(u.Level).Reference;

      ResetProgress();

      if (!SettingsStore.GetBool(COOLDOWN_ON_SPAWN_KEY))
      {
        StartCooldown();
      }

      GiftBox.GetRewardsResult rewards = GiftBoxStore.Get("grind").GetRewardsAndRecordBoxOpened(StageStore.GetIndex(rewardGiftBoxStageRef));
      ItemsToGrant itemsToGrant = rewards.ItemsToGrant;

      TransactionData grantTransactionData = new TransactionData("gift_box_reward_receive", rewardGiftBoxStageRef, null);
      grantTransactionData.Data.SetGiftbox("grind").SetLocation("lobby");
      LoggingDataHelper.RecordGiftboxTransaction(grantTransactionData, null);
      GrantedRewards grantedRewards = u.Grant(itemsToGrant, grantTransactionData);
      // The UI payload carries only the grind box rewards, with empty item amounts.
      GrantedRewards uiRewards = new GrantedRewards(new ItemAmounts(), null, new GiftBoxRewards());
      uiRewards.GiftBoxRewards.AddRewards("grind", grantedRewards.GrantedItems);

      EventManager.Trigger(EventKeys.GiftBoxCollectRewards, uiRewards);
    }

    public static void ResetProgress()
    {
      GrindInstance.totalStageOffsets = 0;
      GrindInstance.progressMade = 0;
      GrindInstance.grindInProgress = false;
      GrindInstance.Write();
    }

    public static Stage GetRewardGiftBoxStage(int userLevel)
    {
      if (SettingsStore.GetBool(HUS_ONLY_KEY))
      {
        return StageStore.GetMaxUnlockedStage(userLevel);
      }
      else
      {
        // Example: offsets totalling 5 over 3 points average 1.67, which is ceiled to 2. Min caps
        // the amount at the max unlocked index.
        int averageStageOffsetFromHUS = Mathf.CeilToInt(GrindInstance.totalStageOffsets / (float)GrindInstance.progressMade);
        int amountToSubtractFromHUS = Mathf.Min(averageStageOffsetFromHUS, StageStore.GetMaxUnlockedStageIndex(userLevel));

        return StageStore.GetHighestUnlockedStageMinusX(userLevel, amountToSubtractFromHUS);
      }
    }

    #endregion
  }
}
