/*
 * Turns the static methods below, each marked CommandHandler, into developer console commands that
 * inspect or change live game state. This covers A/B overrides, goals, achievements, items,
 * experts, events, leagues, time, scenes, VIP and more. Registration happens once in the static
 * constructor, which C# runs on the first touch of any member, so Awaken exists only to trigger
 * that touch. The item grants and consumes here share one TransactionData, so their changes carry
 * a console label. Many commands finish by firing an EventManager key such as GoalUpdate or
 * ExpertDataUpdated, refreshing the top bar or reloading the scene so open views show the change.
 * Several commands chain into others, for example ItemMakePoor, EventStart,
 * VIPEnableABTestsAndResetEverything and DebugSkipEarlyGame.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using Fabric.Crashlytics;
using com.adjust.sdk;
using VelrilixServices;
using VelrilixServices.LitJson;
using VelrilixServices.EventLogger;
using VelrilixServices.AutoLogout;
using VelrilixServices.Attribution;
using Utilities;
using MillionaireAssets;
using View;
using Model;
using Controller;
using UnityEngine.SceneManagement;
using GeekTools;
using Debug = UnityEngine.Debug;

public static class ConsoleCommands
{
    /// <summary>
    /// Reflection filter used by the component inspection commands. IgnoreCase lets typed member
    /// names match in any case, and DeclaredOnly leaves out members inherited from base types.
    /// Public and non-public instance members are included; static members are not.
    /// </summary>
    private const BindingFlags InterestingFlags = BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// One transaction record, passed to the item grants and consumes in this class so their
    /// inventory changes are labelled with the console source instead of a gameplay source.
    /// </summary>
    private static TransactionData transactionData = new TransactionData("console_command", "console_command");

    /// <summary>
    /// Runs once, before the first access to any member of this class, and hands the type to the
    /// command-handler system so its marked methods appear in the console. Without this call none
    /// of the commands below would be reachable.
    /// </summary>
    static ConsoleCommands()
    {
        CommandHandlers.RegisterCommandHandlers(typeof(ConsoleCommands));
    }

    /// <summary>
    /// Has no body; calling it still touches the type, which forces the static constructor above to
    /// run, so callers can choose when the commands get registered.
    /// </summary>
    public static void Awaken() { }

    [CommandHandler(Description="Print User Id")]
	public static void PrintUserId()
    {
		Debug.Log("User Id: " + AuthenticationStore.UserId);
    }

	[CommandHandler(Description="Print Ad ID")]
	public static void PrintAdId()
	{
        // The ad id arrives through the callback, so the log line can appear after the command has
        // already returned.
        Adjust.getGoogleAdId(adId =>
		{
			Debug.Log("Ad Id: " + adId);
		});
	}


	[CommandHandler(Description="Print A/B Assignments")]
	public static void PrintAB()
	{
		// Keys are copied to a list and sorted so the log lists tests in alphabetical order;
		// dictionary order itself is not guaranteed.
		var assignments = RefdataUpdater.AltCriteria;
        var keys = assignments.Keys.ToList();
        keys.Sort();
		foreach (var test in keys)
		{
			Debug.Log(test + ": " + assignments[test]);
		}
	}

	[CommandHandler(Description = "Print purchase stats")]
	public static void PrintPurchaseStats()
	{
		Debug.Log("Purchases: " + PlayerStats.GetUserInstance().PurchaseCount + ", total spent: " + PlayerStats.GetUserInstance().TotalSpent + ", largest: " + PlayerStats.GetUserInstance().LargestPurchase);
	}

	[CommandHandler(Description = "Print average payout tier")]
	public static void PrintAvgCorrect()
	{
		Debug.Log("Average final tier: " + PlayerStats.GetUserInstance().AverageFinalTier + ", average correct questions: " + PlayerStats.GetUserInstance().AverageCorrectQuestions);
	}

	[CommandHandler(Description = "Force Close All Modals")]
	public static void ForceCloseModals()
	{
		// Looks for one ModalView among active objects. Unity's object truth test fails both for
		// null and for a destroyed object, so nothing happens when no modal is open.
		var modal = UnityEngine.Object.FindObjectOfType<ModalView>();
		if (modal)
        {
            modal.ForceDismissAll();
        }
	}

    [CommandHandler(Description = "Print active purchases currently being processed by IAP Manager")]
    public static void IapPrintActivePurchases()
    {
        // The null-coalescing operator prints none when no purchase is in flight.
        Debug.Log("Active purchase: " + (IAPManager.Instance.ActivePurchase ?? "none"));
    }

    [CommandHandler(Description = "Print unmatched receipts in IAP Manager")]
    public static void IapPrintUnmatchedReceipts()
    {
        // string.Join over an empty collection yields an empty string, so with no unmatched
        // receipts nothing follows the colon.
        Debug.Log("Unmatched receipts: " + string.Join(", ", IAPManager.Instance.UnmatchedReceipts));
    }

    [CommandHandler(Description = "Disable IAP validation, leaving all native receipts unclaimed")]
    public static void IapToggleDisableValidation()
    {
    }

    [CommandHandler(Description = "Disable IAP fulfillment, leaving all purchases verified but unclaimed")]
    public static void IapToggleDisableFulfillment()
    {
    }

	[CommandHandler(Description = "force a user into an A/B assignment locally")]
	public static void ABAssign(string test, string group = "Alt_1")
	{
		// Local overrides live in PlayerPrefs as a JSON object mapping test name to group, and a
		// missing key reads as an empty object. The indexer adds or replaces, so ABAssign(x)
		// followed by ABAssign(x, Alt_2) leaves x mapped to Alt_2.
		var assignments = JsonMapper.ToObject<Dictionary<string, string>>(PlayerPrefs.GetString("local_ab_assignments", "{}"));
		assignments[test] = group;
		PlayerPrefs.SetString("local_ab_assignments", JsonMapper.ToJson(assignments));
	}

	[CommandHandler(Description = "remove local A/B test assignments")]
	public static void ABClear(string test = "All")
	{
		// The default literal All deletes the whole PlayerPrefs key. Any other value removes only
		// that test, and the JSON is rewritten only when the test was present.
		if (test == "All")
		{
            PlayerPrefs.DeleteKey("local_ab_assignments");
		}
		else
		{
    		var assignments = JsonMapper.ToObject<Dictionary<string, string>>(PlayerPrefs.GetString("local_ab_assignments", "{}"));
            if (assignments.ContainsKey(test))
            {
		        assignments.Remove(test);
		        PlayerPrefs.SetString("local_ab_assignments", JsonMapper.ToJson(assignments));
            }
            else
            {
            }
		}
	}

	[CommandHandler(Description = "reset rewarded ads watched")]
	public static void AdsReset()
	{
		AdTracker.DebugReset();
	}

	[CommandHandler(Description = "print tracking data for watching rewarded ads")]
	public static void AdsPrintWatched()
    {
		AdTracker.DebugPrint();
	}

	[CommandHandler(Description = "Log the current state of the specified goal placement")]
    public static void GoalPlacementLog([Autocomplete(typeof(GoalPlacementStore), "AllKeys")] string goalpoolRef)
    {
		// Only the placement's active goals are listed; inactive ones are filtered out by
		// WhereActive before logging.
		var gp = GoalPlacementStore.Get(goalpoolRef);
		var goals = gp.AssociatedPlayerGoals.WhereActive.ToList();
		foreach (var playerGoal in goals)
		{
			Debug.Log(playerGoal.GoalReference + ": " + playerGoal.Progress + "/" + playerGoal.ProgressRequirement + ", claimed: " + playerGoal.RewardClaimed + ", expires: " + playerGoal.ExpirationDate);
		}
    }

	[CommandHandler(Description = "Log the current state of all player goals associated with the specified goal")]
	public static void GoalLog([Autocomplete(typeof(PlayerGoalStore), "AllActiveGoalModelReferences")] string goalRef)
	{
		// One goal model can back several player goals, one per placement, so each line is
		// labelled with its placement reference.
		var associatedGoals = PlayerGoalStore.GetAllAssociatedWithGoal(goalRef);
		foreach (var playerGoal in associatedGoals)
		{
			Debug.Log(playerGoal.GoalPlacementReference + ": " + playerGoal.Progress + "/" + playerGoal.ProgressRequirement + ", claimed: " + playerGoal.RewardClaimed + ", expires: " + playerGoal.ExpirationDate);
		}
	}

	[CommandHandler(Description = "Apply progress to a goal")]
	public static void GoalApplyProgress([Autocomplete(typeof(PlayerGoalStore), "AllActiveGoalModelReferences")] string goalRef, int progress)
	{
        // Progress goes to every player goal built from this model. GoalUpdate fires once after
        // the loop, so listeners refresh after all goals have changed rather than once per goal.
        var goals = PlayerGoalStore.GetAllAssociatedWithGoal(goalRef);
        foreach (var goal in goals)
        {
			PlayerGoalHelper.AddApplyAndLogProgress(goal, progress);
		}
		EventManager.Trigger(EventKeys.GoalUpdate, false);
	}

	[CommandHandler(Description = "Set a goal to be almost expired, does nothing for retention goals")]
	public static void GoalSetDailyAlmostExpired([Autocomplete(typeof(PlayerGoalStore), "AllActiveGoalModelReferences")] string goalRef)
	{
		// cannot expire the retention goal
		if (GoalPlacementStore.DailyGoalIsRetentionGoals)
		{
			return;
		}
        // The last refresh is set back one goal duration from a point five seconds ahead, so last
        // refresh plus duration equals newExpiration. With a 24 hour duration and the clock at
        // 12:00:00, newExpiration is 12:00:05 and the last refresh becomes 12:00:05 the day
        // before.
        var duration = GoalPlacementSchedulerStore.CoreDailyGoalPlacementScheduler.GoalDuration;
		var newExpiration = SystemTime.Now + TimeSpan.FromSeconds(5);
        var prevRefresh = newExpiration - duration;
		GoalPlacementStore.DailyGoalPlacement.CurrentPlayerData.SetLastRefreshDate(prevRefresh);
		var goals = PlayerGoalStore.GetAllAssociatedWithGoal(goalRef);
		foreach (var goal in goals)
		{
            // Each associated goal gets the same instant as the placement, so goals and placement
            // run out together.
            goal.SetExpirationDate(newExpiration);
		}
		EventManager.Trigger(EventKeys.GoalUpdate, false);
	}

	[CommandHandler(Description = "Set expiration time for specified player goal")]
    public static void PlayerGoalSetExpiryDate([Autocomplete(typeof(PlayerGoalStore), "AllGoalModelReferences")] string goalRef, int day, int hour, int minute = 0, int second = 0, int month = -1)
    {
		var goals = PlayerGoalStore.GetAllAssociatedWithGoal(goalRef);
		// Only the first associated player goal is changed. First throws InvalidOperationException
		// when the reference has no player goals.
		var firstGoal = goals.First();
		var expDate = firstGoal.ExpirationDate;
		// The year always comes from the current expiry, and so does the month unless a positive
		// month is passed; the default of -1 keeps it. The DateTime constructor throws
		// ArgumentOutOfRangeException for an impossible date such as day 31 in a 30-day month.
		var year = expDate.Year;
		var month_ = month > 0 ? month : expDate.Month;
		firstGoal.SetExpirationDate(new DateTime(year, month_, day, hour, minute, second));
    }

	[CommandHandler(Description = "Expire all goals in goal placement")]
	public static void GoalExpirePlacement([Autocomplete(typeof(GoalPlacementStore), "AllKeys")] string goalpoolRef)
	{
		var gp = GoalPlacementStore.Get(goalpoolRef);
		// Moving the last refresh back one full interval makes the placement due at once. For
		// example, RefreshIntervalHours 24 run at 09:00 sets the last refresh to 09:00 the
		// previous day.
		var amount = TimeSpan.FromHours(gp.RefreshIntervalHours);
		var newLastRefresh = SystemTime.Now - amount;
		gp.CurrentPlayerData.SetLastRefreshDate(newLastRefresh);
		// do not expire goals if this is the retention goal
		if (!GoalPlacementStore.DailyGoalIsRetentionGoals || gp != GoalPlacementStore.DailyGoalPlacement)
        {
			// Reached for every placement except the daily one while daily goals are retention
			// goals.
			var goals = gp.AssociatedPlayerGoals.WhereActive.ToList();
			foreach (var playerGoal in goals)
			{
				// Expiry is set five seconds in the past, so the active goals already count as
				// expired when the schedulers run below.
				playerGoal.SetExpirationDate(SystemTime.Now - TimeSpan.FromSeconds(5));
			}
		}
		// Every scheduler is asked to update using the current user and stats, so replacement
		// goals can be issued straight after the expiry above.
		foreach (var scheduler in GoalPlacementSchedulerStore.All)
		{
			scheduler.UpdateIfNecessary(Millionaire.Instance.User, PlayerStats.GetUserInstance());
		}
		EventManager.Trigger(EventKeys.GoalUpdate, false);
	}

	[CommandHandler(Description = "Retire specified goal")]
    public static void GoalRetire([Autocomplete(typeof(PlayerGoalStore), "AllActiveGoalModelReferences")] string goalRef)
    {
		var goals = PlayerGoalStore.GetAllAssociatedWithGoal(goalRef);
		foreach (var goal in goals)
		{
			// Each associated player goal gets its own retire call, and one GoalUpdate follows the
			// whole loop.
			goal.RetireAndLogIfNecessary();
		}
		EventManager.Trigger(EventKeys.GoalUpdate, false);
    }

    [CommandHandler(Description = "Record progress towards an achievement. " +
        "Some achievements require an additional parameter: Eg. `reach_stage` requires the parameter to be the stage's reference. " +
        "Also, some achievements will 'set' their progress instead of adding it: Eg. This command will set `play_x_days_in_a_row`'s progress instead of adding to it. " +
        "Check in the `Achievement` table to see how each achievement works when recording progress.")]
    public static void AchievementRecordProgress([Autocomplete(typeof(AchievementStore), "AllReferences")] string reference, int progress = 1, string parameter = null)
    {
		// Progress is recorded against the achievement's required action rather than its
		// reference. The optional parameter is forwarded for actions that need one, such as a
		// stage reference.
		var achievement = AchievementStore.Get(reference);
		PlayerAchievementStore.RecordAction(achievement.ActionRequired, progress, parameter);
		EventManager.Trigger(EventKeys.GoalUpdate, false);
    }

    [CommandHandler(Description = "Reset the progress of all enabled visible achievements.")]
    public static void AchievementResetAllVisible()
    {
        // Only achievements that are both visible and enabled pass the filter; removing their
        // player records drops their recorded progress.
        AchievementStore.All(achievement => achievement.Visible && achievement.Enabled).ForEach(achievement =>
        {
            PlayerAchievementStore.Remove(achievement.Reference);
        });
		EventManager.Trigger(EventKeys.GoalUpdate, false);
    }

	[CommandHandler(Description = "Apply progress to a meta goal")]
	public static void MetaGoalApplyProgress(int progress)
	{
		// When no meta goal is active, nothing is changed and no update event fires.
		var goal = PlayerMetaGoalHelper.GetActiveMetaGoal();
		if (goal != null)
		{
			PlayerMetaGoalHelper.AddProgress(goal.Reference, progress);
			EventManager.Trigger(EventKeys.GoalUpdate, false);
		}
	}

	[CommandHandler(Description = "Start a new meta goal (Leave argument blank for active goal)")]
	public static void MetaGoalStartNew()
	{
        // Every goal in the pool is reset before a new one is started, so the new goal does not
        // inherit old progress.
        PlayerMetaGoalHelper.ResetAllGoalsInPool(true, true);
		PlayerMetaGoalHelper.StartNewMetaGoal();
        EventManager.Trigger(EventKeys.GoalUpdate, false);
	}

    [CommandHandler(Description = "Sets the meta goal to almost complete")]
    public static void MetaGoalAlmostRefresh()
    {
        var metaGoalPool = PlayerMetaGoalHelper.ActiveMetaGoalPool;
        // The pool is set to expire five seconds from now and then written back, so the refresh
        // can be observed within moments.
        metaGoalPool.ExpirationTime = SystemTime.Now + TimeSpan.FromSeconds(5);
        metaGoalPool.Write(true);
        EventManager.Trigger(EventKeys.GoalUpdate, false);
    }

	[CommandHandler(Description = "Grant a lot of everything")]
	public static void ItemMakeRich()
	{
		// Fixed amounts: a million soft currency, a hundred thousand hard currency, 100 energy and
		// 20 of each of four powerups. TopBar.UpdateValues then redraws the shown balances.
		Millionaire.Instance.User.UnsafeGrant("soft_currency", transactionData, 1000000);
		Millionaire.Instance.User.UnsafeGrant("hard_currency", transactionData, 100000);
		Millionaire.Instance.User.UnsafeGrant("energy", transactionData, 100);
		Millionaire.Instance.User.UnsafeGrant("powerup_fifty_fifty", transactionData, 20);
		Millionaire.Instance.User.UnsafeGrant("powerup_audience", transactionData, 20);
		Millionaire.Instance.User.UnsafeGrant("powerup_question_swap", transactionData, 20);
		Millionaire.Instance.User.UnsafeGrant("powerup_extra_life", transactionData, 20);
		TopBar.UpdateValues(true);
	}

	[CommandHandler(Description = "Grant an item")]
	public static void ItemGrant([Autocomplete(typeof(ItemStore), "AllKeys")] string item, int quantity)
	{
		// UnsafeGrant gives the quantity as typed, and the top bar refreshes afterwards.
		Millionaire.Instance.User.UnsafeGrant(item, transactionData, quantity);
		TopBar.UpdateValues(true);
	}

	[CommandHandler(Description = "Consume an item")]
	public static void ItemConsume([Autocomplete(typeof(ItemStore), "AllKeys")] string item, int quantity)
	{
		// Math.Min clamps the request to what the user holds, so asking for 50 with 12 owned
		// consumes 12.
		Millionaire.Instance.User.Consume(item, transactionData, Math.Min(quantity, Millionaire.Instance.User.ItemCount(item)));
		TopBar.UpdateValues(true);
	}

	[CommandHandler(Description = "Consume experts, powerups, and currency")]
	public static void ItemMakePoor()
	{
		// Runs three consume-all commands in order: currency, then experts, then powerups.
		CurrencyConsumeAll();
		ExpertConsumeAll();
		PowerupConsumeAll();
	}

	[CommandHandler(Description = "Consume all currency")]
	public static void CurrencyConsumeAll()
	{
		// Each quantity is read from PlayerItemStore at the moment of the call, so exactly the
		// held amount is consumed and the balance ends at zero.
		Millionaire.Instance.User.Consume("soft_currency", transactionData, PlayerItemStore.GetQuantity("soft_currency"));
		Millionaire.Instance.User.Consume("hard_currency", transactionData, PlayerItemStore.GetQuantity("hard_currency"));
		TopBar.UpdateValues(true);
	}

	[CommandHandler(Description = "Consume all powerups")]
	public static void PowerupConsumeAll()
	{
		// Covers six powerup kinds, two more than ItemMakeRich grants. Unlike the currency
		// command, this one does not refresh the top bar.
		Millionaire.Instance.User.Consume("powerup_fifty_fifty", transactionData, PlayerItemStore.GetQuantity("powerup_fifty_fifty"));
		Millionaire.Instance.User.Consume("powerup_audience", transactionData, PlayerItemStore.GetQuantity("powerup_audience"));
		Millionaire.Instance.User.Consume("powerup_question_swap", transactionData, PlayerItemStore.GetQuantity("powerup_question_swap"));
		Millionaire.Instance.User.Consume("powerup_extra_life", transactionData, PlayerItemStore.GetQuantity("powerup_extra_life"));
		Millionaire.Instance.User.Consume("powerup_milestone_maker", transactionData, PlayerItemStore.GetQuantity("powerup_milestone_maker"));
		Millionaire.Instance.User.Consume("powerup_expert_item", transactionData, PlayerItemStore.GetQuantity("powerup_expert_item"));
	}

	[CommandHandler(Description = "Grant all experts")]
	public static void ExpertGrantAll()
	{
		// Legendary experts are skipped, and each other expert is granted once. ExpertDataUpdated
		// then tells listeners to rebuild their expert data.
		var experts = ExpertStore.All(expert => !expert.Legendary);
		foreach (var expert in experts)
		{
			Millionaire.Instance.User.UnsafeGrant(expert.Reference, transactionData, 1);
		}
		EventManager.Trigger(EventKeys.ExpertDataUpdated, true);
	}

	[CommandHandler(Description = "Grant and max out all (non-legendary) experts. This command takes a while to run.")]
	public static void ExpertGrantAndMaxOutAll()
	{
		var user = Millionaire.Instance.User;
		var experts = ExpertStore.All(expert => !expert.Legendary);
		foreach (var expert in experts)
		{
			user.UnsafeGrant(expert.Reference, transactionData, 1);
			var playerExpert = PlayerExpertStore.Get(expert.Reference);
			var levelInfo = ExpertLevelInfoStore.Get(expert.LevelInfoReference);
			// Runs one upgrade per step for StatLevel.Length - 1 passes, so an array of 5 entries
			// gives 4 upgrades. UpgradeCost is read afresh on every pass, and each cost entry is
			// granted before upgrading, so the cost follows whatever the expert reports at its
			// current level.
			for (int i = 0; i < (levelInfo.StatLevel.Length - 1); i++)
			{
				foreach (var costEntry in playerExpert.UpgradeCost)
				{
					user.UnsafeGrant(costEntry.Key, transactionData, costEntry.Value);
				}
				playerExpert.Upgrade(user, string.Empty);
			}
		}
		EventManager.Trigger(EventKeys.ExpertDataUpdated, true);
	}

	[CommandHandler(Description = "Consume all experts")]
	public static void ExpertConsumeAll()
	{
		var experts = ExpertStore.All();
		foreach (var expert in experts)
		{
			// Each expert item is consumed and its stored quantity is then forced to 0.
			Millionaire.Instance.User.Consume(expert.Reference, transactionData, Millionaire.Instance.User.ItemCount(expert.Reference));
			PlayerItemStore.SetQuantity(expert.Reference, 0);
		}
		// After the loop every PlayerExpert record is deleted and the store is reloaded, so no
		// in-memory expert state outlives the deletion.
		PlayerData.DeleteAll<PlayerExpert>();
		PlayerExpertStore.Load(true);
		EventManager.Trigger(EventKeys.ExpertDataUpdated, true);
	}

	[CommandHandler(Description = "Ready all experts")]
	public static void ExpertRecoverAll()
	{
		var experts = PlayerExpertStore.All();
		foreach (var expert in experts)
		{
			// The expert's CompleteCost in hard currency is granted first, so the user can afford
			// the quick completion that follows.
			Millionaire.Instance.User.UnsafeGrant("hard_currency", transactionData, expert.CompleteCost);
			expert.QuickComplete(Millionaire.Instance.User);
		}
	}

	[CommandHandler(Description = "Ready expert")]
    public static void ExpertRecover([Autocomplete(typeof(PlayerExpertStore), "AllKeys")] string expertReference, int secsToRecover = 0)
    {
		var experts = PlayerExpertStore.Get(expertReference);
        // secsToRecover defaults to 0 and is passed unchanged to the expert.
        experts.DebugSetToRecover(secsToRecover);
    }

	[CommandHandler(Description = "Set all experts on cooldown")]
	public static void ExpertCooldownAll()
	{
		var experts = PlayerExpertStore.All();
		foreach (var expert in experts)
		{
			// Each player expert is used once, which puts it on cooldown.
			expert.Use();
		}
	}

	[CommandHandler(Description = "Reset all experts to level 1")]
	public static void ExpertResetLevelAll()
	{
		var experts = PlayerExpertStore.All();
		foreach (var expert in experts)
		{
			expert.ResetLevel();
		}
		EventManager.Trigger(EventKeys.ExpertDataUpdated, true);
	}

	[CommandHandler(Description = "Trigger the legendary unlock event for stage")]
	public static void ExpertGrantLegendaryForStage([Autocomplete(typeof(StageStore), "AllKeys")] string stage)
	{
		// Takes every expert unlocked at the stage, and Find picks the first legendary one. The
		// stage must have a legendary expert, because its Reference is read below.
		var experts = ExpertStore.All(expert => expert.UnlockStageReference == stage);
		var legendary = experts.Find(expert => expert.Legendary);
		var rewards = new List<ItemAmountWithData>();
		foreach (var expert in experts)
		{
			// Non-legendary experts are stripped from the inventory and queued as one-each
			// rewards, so the grant below can hand them back as a bundle.
			if (!expert.Legendary)
			{
				Millionaire.Instance.User.Consume(expert.Reference, transactionData, Millionaire.Instance.User.ItemCount(expert.Reference));
				rewards.Add(new ItemAmountWithData(expert.Reference, 1));
			}
		}
		// The legendary expert is stripped too. The bundle then goes through Grant rather than
		// UnsafeGrant, so its result can feed the obtain-rewards view.
		Millionaire.Instance.User.Consume(legendary.Reference, transactionData, Millionaire.Instance.User.ItemCount(legendary.Reference));
		GrantedRewards granted = Millionaire.Instance.User.Grant(rewards, transactionData);
		EventManager.Trigger(EventKeys.ShowObtainRewardsView, new ObtainRewardsView.Data(granted));
	}

	[CommandHandler(Description = "Set the cash value for the stage mastery star")]
    public static void StageMasterySetCashTotal([Autocomplete(typeof(StageStore), "AllKeys")] string stage, int value)
    {
        PlayerStageDataManager.SetCashTotalForStage(stage, value);
    }

	[CommandHandler(Description = "Collect all Boxes")]
	public static void BoxCollectAll()
	{
		var boxes = GiftBoxCellStore.All();
		foreach (var box in boxes)
		{
			// Empty cells are skipped, and each collection is tagged with the source string
			// console.
			if (!box.IsEmpty) box.CollectRewards(Millionaire.Instance.User, "console");
		}
	}

	[CommandHandler(Description = "Set the number of boxes granted for forced draw purposes")]
	public static void BoxSetGrantedCount(int count)
	{
		GiftBoxForcedDrawTracker.HardSetBoxesOpened(count);
	}

	[CommandHandler(Description = "Reset the forced gift box draw tracker")]
	public static void BoxResetForceDraws()
	{
		GiftBoxForcedDrawTracker.Reset();
	}

    [CommandHandler(Description = "Display the forced draws which will affect the next opened box")]
    public static void BoxPrintForcedDrawsForNextBox()
    {
		// Select maps each forced draw to its item reference, so the log shows the references
		// joined by commas.
		Debug.Log("Forced draws for next box: " + string.Join(", ", GiftBoxForcedDrawTracker.GetForcedDrawsForNextBox().Select(draw => draw.ItemReference)));
    }

    [CommandHandler(Description = "Display some useful info about the Giftbox Extra Ad Card feature")]
    public static void BoxExtraAdCardPrintInfo()
    {
        var user = Millionaire.Instance.User;
		Debug.Log("Bonus card from ad: " + GiftboxExtraAdCardHelper.EligibleForBonusCardFromAd(user) + ", from hard currency: " + GiftboxExtraAdCardHelper.EligibleForBonusCardFromHardCurrencySpend(user) + ", chance forced to 100: " + GiftboxExtraAdCardHelper.DebugAlwaysRollTrueForExtraCard);
    }

    [CommandHandler(Description = "Toggle whether or not to force the chances of drawing a bonus ad card in a giftbox to be 100.")]
    public static void BoxExtraAdCardToggleForceChanceToBe100()
    {
        // Flips the debug flag that BoxExtraAdCardPrintInfo reports as the chance forced to 100.
        GiftboxExtraAdCardHelper.DebugAlwaysRollTrueForExtraCard = !GiftboxExtraAdCardHelper.DebugAlwaysRollTrueForExtraCard;
    }

    [CommandHandler(Description =
        "Enable the AB test, enable toggles for ad & hard currency spend, and force the chance to be 100 for all bonus giftbox cards. " +
        "Use this if you want to quickly test the feature without having to enable each setting individually.")]
    public static void BoxExtraAdCardEnableWithMaximumChance()
    {
        // Goes through SetSetting, the same path as the console command. It writes 1 to the A/B
        // test and three feature settings, then forces every roll to succeed.
        SetSetting("ab_test.box_extra_card", "1");
        SetSetting("box_extra_card.impulse_purchase_enabled", "1");
        SetSetting("box_extra_card.rewarded_ad_enabled", "1");
        SetSetting("box_extra_card.allow_draws_if_ineligible_for_rewarded_ad", "1");
        GiftboxExtraAdCardHelper.DebugAlwaysRollTrueForExtraCard = true;
    }

	[CommandHandler(Description = "Grant Enough XP To Almost Level ")]
	public static void XPAlmostLevel()
	{
		// The grant is the gap between the pair's two values minus one. With First 1000 and Second
		// 1500 the user receives 499 XP.
		Pair<int, int> xpForCurrentLevel = Millionaire.Instance.User.XpForCurrentLevel;
        long currentLevelDiffXP = xpForCurrentLevel.Second - xpForCurrentLevel.First;
		Millionaire.Instance.User.UnsafeGrant("xp", transactionData, currentLevelDiffXP - 1);
	}

	[CommandHandler(Description = "Increase Level by X")]
	public static void XPLevel(int levels = 1)
	{
		for (int i = 0; i < levels; i++)
		{
			// The pair is read again on each pass, so every grant uses the gap reported after the
			// previous grant.
			Pair<int, int> xpForCurrentLevel = Millionaire.Instance.User.XpForCurrentLevel;
			long currentLevelDiffXP = xpForCurrentLevel.Second - xpForCurrentLevel.First;
			Millionaire.Instance.User.UnsafeGrant("xp", transactionData, currentLevelDiffXP);
		}
	}

	[CommandHandler(Description = "Reset XP")]
	public static void XPReset()
    {
		// Consumes the full held XP, bringing it to zero. The level is not touched here;
		// XPResetFull sets it to 1 afterwards.
		Millionaire.Instance.User.Consume("xp", transactionData, PlayerItemStore.GetQuantity("xp"));
	}

    [CommandHandler(Description = "Reset XP and Levels")]
    public static void XPResetFull()
    {
        XPReset();
        Millionaire.Instance.User.Level = 1;
    }

    [CommandHandler(Description = "Reset LTOs")]
    public static void LTOReset()
    {
        // Clears player offer records, sets total spent in purchase stats to 0, and resets the
        // offer criteria helper.
        PlayerOfferStore.Reset();
        PlayerStats.UpdatePurchaseStats(0);

        OfferCriteriaHelper.Reset();
    }

    [CommandHandler(Description = "Print Active LTOs")]
    public static void LTOPrintActive()
    {
		// With no active offers the command returns before logging anything.
		var currentOffers = OfferManager.CurrentlyActiveOffers;
		if (currentOffers.IsEmpty())
		{
			return;
		}
		foreach (var playerOffer in currentOffers)
		{
			Debug.Log(playerOffer.OfferReference + " expires in " + playerOffer.TimeRemaining);
		}
    }

    [CommandHandler(Description = "Start LTO")]
    public static void LTOStartOffer([Autocomplete(typeof(OfferStore), "AllKeys")] string reference)
    {
        // Unknown references return null and do nothing. Otherwise the offer is provided with
        // Trigger.None, meaning no gameplay trigger.
        var offer = OfferStore.Get(reference);
        if (offer != null)
        {
            OfferManager.Provide(offer, OfferGroup.Trigger.None);
        }
    }

    [CommandHandler(Description = "End currently active LTO")]
    public static void LTOEndOffer([Autocomplete(typeof(PlayerOfferStore), "AllKeys")] string reference)
    {
		// Looks up the player's offer record, and only an existing record is ended.
		var offer = PlayerOfferStore.Get(reference);
		if (offer != null)
		{
			OfferManager.EndOffer(offer);
		}
    }

    [CommandHandler(Description = "Check if an lto is ready to be activated when triggered")]
	public static void LTOEligibility([Autocomplete(typeof(OfferStore), "AllKeys")] string reference)
	{
		var offer = OfferStore.Get(reference);
		if (offer == null) { return; }

		// Log Criteria Failures
		bool verboseOld = OfferCriteriaHelper.VerboseLogging;
		// Verbose logging is forced on for just this one criteria check and then restored to its
		// earlier value, so failing criteria get logged without changing the stored flag.
		OfferCriteriaHelper.VerboseLogging = true;
		bool result = OfferCriteriaHelper.IsOfferCriteriaMet(offer, Millionaire.Instance.User);
		OfferCriteriaHelper.VerboseLogging = verboseOld;
		if (!result) { return; }


		// Active LTO Checking
		// This is all a bit if heavy, but it should mimic activation pretty closely
		if (!OfferManager.CheckIfReadyForNewOffer()) { return; }

		// Each following check returns silently on failure, so a printed trigger line means every
		// check passed.
		var group = offer.Group;

		// The offer is blocked when a higher-priority group is already active, unless its own
		// group overrides priority. Top priority 5 against group priority 3 returns; group
		// priority 5 or an override lets it continue.
		int topGroupPriority = OfferManager.GetTopGroupPriority();
		if ((topGroupPriority > group.Priority) && 
			!group.PriorityOverride) { return; }

		// The group must also be within its active time window.
		if (!group.WithinActiveTime) { return; }

		// Player offer data is keyed by the group's reference. With no record, the
		// activation-limit and cooldown checks are skipped.
		var playerOffer = PlayerOfferStore.Get(group.Reference);
		if (playerOffer != null)
		{
			if (!playerOffer.WithinActivationLimit) { return; }
			if (!playerOffer.PastCoolDown) { return; }
		}

		// One line is logged for each trigger that can activate the group.
		for (int i = 0; i < group.Triggers.Length; i++)
		{
			Debug.Log(reference + " is ready to activate on trigger " + group.Triggers[i]);
		}
	}

    [CommandHandler(Description = "Toggle Verbose Logging For Offer Criteria Checks")]
    public static void LTOVerboseLogging()
    {
        OfferCriteriaHelper.VerboseLogging = !OfferCriteriaHelper.VerboseLogging;
    }

	[CommandHandler(Description = "Toggles visibility of Sony PII logging.")]
	public static void TogglePIILogging()
	{
		// Takes the first data-collection component found in the scene and flips its logging flag.
		var sonyDataCollection = GameObject.FindObjectsOfType<Sony.DataCollection>()[0];
		sonyDataCollection.loggingEnabled = !sonyDataCollection.loggingEnabled;
	}

	[CommandHandler(Description = "Reset FTUE")]
	public static void FTUEReset([Autocomplete(typeof(FTUEStore), "AllKeys")] string reference = null)
	{
		// With a null reference, every FTUE key is removed from PlayerAchievementStore, where FTUE
		// completion is kept; otherwise only the given step is removed. In both cases purchase
		// stats are then zeroed.
		if (reference == null)
        {
            foreach (var key in FTUEStore.AllKeys())
            {
                PlayerAchievementStore.Remove(key);
            }
        }
        else
        {
			PlayerAchievementStore.Remove(reference);
        }
		PlayerStats.UpdatePurchaseStats(0);
	}

    [CommandHandler(Description = "Complete FTUE")]
    public static void FTUEComplete([Autocomplete(typeof(FTUEStore), "AllKeys")] string reference = null)
    {
		// With null, every FTUE key is marked complete and FTUEManager.Abort runs on each pass.
		// With a reference, only that step is marked and no abort is made.
		if (reference == null)
		{
			foreach (var key in FTUEStore.AllKeys())
			{
				PlayerAchievementStore.MarkComplete(key);
				FTUEManager.Abort();
			}
		}
		else
		{
			PlayerAchievementStore.MarkComplete(reference);
		}
    }

	[CommandHandler(Description = "Print Event Progress")]
	public static void EventPrintProgress([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference)
	{
		Debug.Log(reference + " progress: " + PlayerEventProgressStore.Get(reference).Progress + ", applied: " + PlayerEventProgressStore.Get(reference).AppliedProgress);
	}

	[CommandHandler(Description = "Reset Event Progress")]
	public static void EventProgressReset([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference)
	{
		// Unknown references return silently. Otherwise the event's progress is restarted with
		// SetNewEvent under the same reference.
		IEvent @event = EventHelper.GetEvent(reference);
		if (@event == null)
		{
			return;
		}
		var progress = @event.GetProgress();
		progress.SetNewEvent(reference);
	}

	[CommandHandler(Description = "Add Event Progress")]
	public static void EventAddProgress([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference, int amount)
	{
		var progress = PlayerEventProgressStore.Get(reference);
		progress.AddProgress(amount);
	}

	[CommandHandler(Description = "Move the start time for an event to a specified amount of minutes in the future. Setting a new duration is also required.")]
	public static void EventMoveStartTime([Autocomplete(typeof(EventHelper), "GetAllEventKeys")] string reference, int minutesInFuture, int newDurationMins)
    {
		IEvent @event = EventHelper.GetEvent(reference);

		// The start moves minutesInFuture ahead of now, and the end is measured from the new
		// start. Arguments 10 and 30 give a window from now+10 to now+40 minutes. The feature is
		// enabled and content prepared, so the event is ready when the start arrives.
		@event.StartTime = SystemTime.Now.AddMinutes(minutesInFuture);
        @event.EndTime = @event.StartTime.AddMinutes(newDurationMins);
		if (@event.Feature != null)
		{
			@event.Feature.Enabled = true;
		}
		@event.PrepareContent();
    }

	[CommandHandler(Description = "Make an event start right away")]
    public static void EventStart([Autocomplete(typeof(EventHelper), "GetAllEventKeys")] string reference)
    {
        var @event = EventHelper.GetEvent(reference);

        //If tug of war, force a fake event instead
        if (@event is CollectionEvent && ((CollectionEvent)@event).Type == CollectionEvent.Types.TugOfWar)
        {
            // Tug-of-war events are not edited in place; instead a fake copy lasting 60 minutes
            // with 20 fake entries is started.
            TOWFake(reference, 60, 20);
            return;
        }

        // A start one hour ago and an end ten hours ahead put the present inside the event window.
        @event.StartTime = SystemTime.Now.AddHours(-1);
        @event.EndTime = SystemTime.Now.AddHours(10);
        
        if (@event.Feature != null)
        {
            @event.Feature.Enabled = true;
        }
		// Progress is reset before content is prepared, so the event starts from zero.
		EventProgressReset(@event.Reference);
		@event.PrepareContent();

        if (@event is FlashEvent && ((FlashEvent)@event).Type == FlashEvent.Types.Finigacha)
        {
            // Finigacha events also need every machine's content prepared.
            FinigachaMachineStore.All().ForEach(machine => machine.PrepareContent());
        }

        // Disable matchmaking progress
        if (@event is FlashEvent && ((FlashEvent)@event).RivalEventData != null)
        {
            // For rival events, progress is cleared first, which reloads the scene. Matchmaking
            // then ends six hours from now.
            RivalsResetProgress(@event.Reference);
            ((FlashEvent)@event).RivalEventData.MatchmakingEndTime = SystemTime.Now.AddHours(6);
        }
	}

	[CommandHandler(Description = "Stop an event")]
	public static void EventStop([Autocomplete(typeof(EventHelper), "GetAllActiveEventKeys")] string reference, int seconds = 0)
    {
		IEvent @event = EventHelper.GetEvent(reference);
        
		// The start goes to DateTime.MinValue. With seconds above zero, the end is that many
		// seconds ahead so the event winds down; otherwise the end is also MinValue.
		// UpdateContentReadiness then re-evaluates the event.
		@event.StartTime = DateTime.MinValue;
        if (seconds > 0)
        {
            @event.EndTime = SystemTime.Now.AddSeconds(seconds);
        }
        else
        {
            @event.EndTime = DateTime.MinValue;
        }
		@event.UpdateContentReadiness();
	}

	[CommandHandler(Description = "Stop all running events")]
    public static void EventStopAll()
    {
        foreach (var key in EventHelper.GetAllActiveEventKeys())
        {
            // EventStop runs with its default of zero seconds, so each active event ends at once.
            EventStop(key);
        }
    }

    [CommandHandler(Description = "Set an event's asset bundle name and version")]
    public static void SetEventBundle([Autocomplete(typeof(EventHelper), "GetAllEvents")] string key, string bundleName, int bundleVersion)
    {
        var evnt = EventHelper.GetEvent(key);
        // Points the event at the new bundle name and version, then unloads any loaded copy of
        // that bundle name with true passed as the second argument.
        evnt.AssetBundleName = bundleName;
        evnt.AssetBundleVersion = bundleVersion;
        AssetBundles.AssetBundleManager.UnloadAssetBundle(bundleName, true);
    }

    [CommandHandler(Description =
        "Add progress to the active target blaster event. This command just calls `EventAddProgress`, " +
        "but it also applies the progress so that claimed rewards are also updated in the context of a target blaster event.")]
    public static void TargetBlasterAddProgress([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference, int amount)
    {
		var progress = PlayerEventProgressStore.Get(reference);
		// Unlike EventAddProgress, ApplyProgress follows the add, so claimed rewards update in the
		// same call.
		progress.AddProgress(amount);
        progress.ApplyProgress();
    }

    [CommandHandler(Description =
        "Print all relevant target blaster settings and their values.")]
    public static void TargetBlasterPrintSettings()
    {
        var setting = SettingsStore.GetInt("target_blaster.final_tier_complete_behaviour");
        // Maps the stored integer to a label: 0 is reset_progress, 1 is maintain_top, 2 is
        // end_event, and any other value prints invalid.
        var setString = setting == 0 ? "reset_progress" : setting == 1 ? "maintain_top" : setting == 2 ? "end_event" : "invalid";
		Debug.Log("target_blaster.final_tier_complete_behaviour: " + setString);
    }

    [CommandHandler(Description = "Reset progress for the rivals event of a given reference (reloads the scene).")]
    public static void RivalsResetProgress([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference)
    {
        // Returns unless the reference names a flash event with rival data.
        var flashEvent = FlashEventStore.Find(evnt => evnt.Reference == reference);
        if (flashEvent == null || flashEvent.RivalEventData == null) { return; }

        // The rival helper's progress is cleared and the event progress restarted. The scene
        // reload comes last, so views rebuild from the cleared state.
        var rivalsEvent = RivalEventHelper.GetInstance(flashEvent);
        rivalsEvent.DebugClearProgress();
        var progress = PlayerEventProgressStore.Get(reference);
        progress.SetNewEvent(reference);

        DebugReloadScene();
    }

    [CommandHandler(Description = "Add progress to the rivals event of a given reference.")]
    public static void RivalsAddProgress([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference, int progress)
    {
        var flashEvent = FlashEventStore.Find(evnt => evnt.Reference == reference);
        if (flashEvent == null || flashEvent.RivalEventData == null) { return; }

        var rivalsEvent = RivalEventHelper.GetInstance(flashEvent);
        // Returns silently for events without rival data; otherwise the value is recorded as a
        // player score.
        rivalsEvent.RecordPlayerScore(progress);
    }

    [CommandHandler(Description = "Print some state info about the specified rivals event.")]
    public static void RivalsPrintState([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference)
    {
        var flashEvent = FlashEventStore.Find(evnt => evnt.Reference == reference);
        if (flashEvent == null || flashEvent.RivalEventData == null) { return; }

        // The event is fetched again with Get before the helper is asked for its state.
        var freshFlashEvent = FlashEventStore.Get(reference);
        var helper = RivalEventHelper.GetInstance(freshFlashEvent);
        var state = helper.GetState();
        if (state == RivalEventHelper.State.ActiveRivalry)
        {
            ActiveRivalry outcome = helper.GetActiveRivalry();
        }

        var teamColorSetting = SettingsStore.GetInt("rivals_event.team_color");
        // Same 0, 1, 2 mapping style as the target blaster setting: random colour, blue, red,
        // otherwise invalid.
        var teamColorString = teamColorSetting == 0 ? "player_is_random_color" : teamColorSetting == 1 ? "player_blue" : teamColorSetting == 2 ? "player_red" : "invalid";
		Debug.Log(reference + " state: " + state + ", rivals_event.team_color: " + teamColorString);
    }

	[CommandHandler(Description = "Reset progress and stock for the shop event. Reloads the scene.")]
	public static void ShopEventReset([Autocomplete(typeof(PlayerEventProgressStore), "AllEventReferences")] string reference)
	{
        // Only collection events with shop reward tiers continue. Helper state is reset before
        // event progress, and the scene reload comes last.
        var shopEvent = CollectionEventStore.Find(evnt => evnt.Reference == reference);
        if (shopEvent == null || shopEvent.ShopEventRewardTiers == null) { return; }

		ShopEventHelper.DebugResetState();
		EventProgressReset(shopEvent.Reference);

		DebugReloadScene();
	}

	[CommandHandler(Description = "Set a user data value")]
	public static void SetUserData([Autocomplete(typeof(UserDataStore), "AllKeys")] string reference, string value)
	{
		UserDataStore.Set(reference, value, true);
	}

	[CommandHandler(Description = "Set user data for when user was created at")]
	public static void SetUserDataCreatedAt(int year, int month, int day, int hour)
    {
        // Hour precision; minutes and seconds are zero. The value is stored in the round-trip o
        // format with the invariant culture, giving yyyy-MM-ddTHH:mm:ss.fffffff with no offset
        // because the kind is unspecified.
        var createdAt = new DateTime(year, month, day, hour, 0, 0);
		UserDataStore.Set("created_at", createdAt.ToString("o", System.Globalization.CultureInfo.InvariantCulture), true);
	}

	[CommandHandler(Description = "Sets the value of total spent to the purchase stats")]
	public static void SetTotalSpent(int value)
	{
		// Sets total spent to the value outright; AddPurchaseToPurchaseStats adds to it instead.
		PlayerStats.UpdatePurchaseStats(value);
	}

	[CommandHandler(Description = "Adds a purchase of price value to the purchase stats")]
	public static void AddPurchaseToPurchaseStats(int value)
	{
		// Adds on top of the current total: total 20 plus value 5 stores 25.
		PlayerStats.UpdatePurchaseStats(PlayerStats.GetUserInstance().TotalSpent + value);
	}

	[CommandHandler(Description = "MoneyPotReady")]
	public static void MoneyPotReady()
	{
		// Setting ReadyTime to now makes the pot ready at the current clock, including any
		// travelled time.
		MoneyPot.ReadyTime = SystemTime.Now;
	}

	[CommandHandler(Description = "Create full fake leaderboards")]
	public static void LeaderboardsFake()
	{
		// Every fake entry shares this one JSON payload, built once before the loop.
		string dataJSON = new LeaderboardHelper.EntityData("Bob", "1234567",
															null, null, null, null).AsJson();
		foreach (var script in LeaderboardHelper.LeaderboardScores.Values)
		{
			// Integer Random.Range excludes its upper bound, so the user's own slot r falls in [0,
			// MaxEntries) and their rank is r+1.
			int r = UnityEngine.Random.Range(0,LeaderboardHelper.MaxEntries);
			// Scores rise linearly from 100 toward 10000 by position. With MaxEntries 100,
			// position 50 gets Lerp(100, 10000, 0.5) = 5050.
			int score = (int)Mathf.Lerp(100,10000, r / (float)LeaderboardHelper.MaxEntries);
			script.SelfEntity = LeaderboardHelper.SelfEntity(score, r + 1);
			// The list is rebuilt with MaxEntries entries. The user's own entity goes at index r,
			// and every other index i gets a fake entity ranked i+1.
			script.TopEntities.Clear();
			for (int i = 0; i < LeaderboardHelper.MaxEntries; i++)
			{
				if (i != r)
				{
					score = (int)Mathf.Lerp(100, 10000, i / (float)LeaderboardHelper.MaxEntries);
					LeaderboardManager.Entity entity = new LeaderboardManager.Entity("doesnt matter", dataJSON, score, i + 1);
					script.TopEntities.Add(entity);
				}
				else
				{
					script.TopEntities.Add(script.SelfEntity);
 				}
			}
		}
	}

	[CommandHandler(Description = "Send Progress Towards a Leaderboard")]
	public static void LeaderboardProgress([Autocomplete(typeof(LeaderboardStore), "AllKeys")] string leaderboard, int value)
	{
		// Sends to the shard_1 copy of the leaderboard, with the user's own entity carrying the
		// value as score and 0 as rank.
		LeaderboardManager.Leaderboard serverBoard = LeaderboardStore.Get(leaderboard).GetSendableLeaderboard("shard_1");
		LeaderboardManager.Entity entity = LeaderboardHelper.SelfEntity(value, 0);
		LeaderboardManager.SendProgress(new List<LeaderboardManager.Leaderboard> { serverBoard }, entity, false);
	}

	[CommandHandler(Description = "Toggles disabling interstitial ads")]
	public static void AdsDisableToggle()
	{
		Ads.InterstitialAdsDisabled = !Ads.InterstitialAdsDisabled;
	}

	[CommandHandler(Description = "Displays interstitial ads status")]
	public static void PrintAdsDisableStatus()
	{
		Debug.Log("Interstitial ads disabled: " + Ads.InterstitialAdsDisabled);
	}

	[CommandHandler(Description = "Toggles displaying correct answer during game")]
	public static void GameToggleCheats()
	{
		// A missing key reads as 0, so the first use stores 1; 1 minus the old value then flips
		// between 0 and 1.
		int oldValue = PlayerPrefs.GetInt("Debug_DisplayCorrectAnswer");
		int newValue = 1 - oldValue;
		PlayerPrefs.SetInt("Debug_DisplayCorrectAnswer", newValue);
	}

	[CommandHandler(Description = "Set timescale; helps speed up animations but they may not work correctly.")]
	public static void GameSetTimeScale(float scale)
	{
		// A scale of 0 pauses time-scaled updates, and values above 1 speed them up.
		Time.timeScale = scale;
	}

    [CommandHandler(Description = "Set the target frame rate; helps debug animations and bugs caused by low performance.")]
    public static void GameFrameRateSet(int fps)
	{
		Application.targetFrameRate = fps;
		// VSync is switched off so that targetFrameRate, rather than the display refresh, sets the
		// pace.
		QualitySettings.vSyncCount = 0;
	}

	[CommandHandler(Description = "Toggle fast game mode")]
	public static void GameFast()
	{
		// Mathf.Approximately absorbs float error. A scale near 1 becomes 4.3, and any other
		// scale, including one set by GameSetTimeScale, returns to 1.
		Time.timeScale = Mathf.Approximately(Time.timeScale, 1.0f) ? 4.3f : 1.0f;
	}

	[CommandHandler(Description = "Enable debugging logs by type")]
	public static void LogEnable([Autocomplete(typeof(Log), "AllLogTypes")] string logType)
	{
		// The key is log_ plus the lowercased type, so enable and disable match in any case.
		// Disabling deletes the key instead of storing 0.
		PlayerPrefs.SetInt("log_" + logType.ToLower(), 1);
	}

	[CommandHandler(Description = "Disable debugging logs by type")]
	public static void LogDisable([Autocomplete(typeof(Log), "AllLogTypes")] string logType)
	{
		PlayerPrefs.DeleteKey("log_" + logType.ToLower());
	}

	[CommandHandler(Description = "Enable all debugging logs")]
	public static void LogEnableAll()
	{
		// Walks every known log type and applies the same key rule as LogEnable.
		foreach (var logType in Log.LogTypes)
		{
			PlayerPrefs.SetInt("log_" + logType.ToLower(), 1);
		}
	}

	[CommandHandler(Description = "Disable all debugging logs")]
	public static void LogDisableAll()
	{
		foreach (var logType in Log.LogTypes)
		{
			PlayerPrefs.DeleteKey("log_" + logType.ToLower());
		}
	}

	[CommandHandler(Description = "Delete all local data")]
    public static void DeleteLocalData()
    {
		// The order matters: sign out first, then clear reference data, every PlayerPrefs key and
		// the database. An empty database is then loaded and the app goes to the Splash scene
		// through the loader, so startup runs from a fresh state.
		AuthenticationStore.SignOutOfAllAccounts();
		ReferenceDataStore.Delete();
        PlayerPrefs.DeleteAll();
		Database.Delete();
		Database.Load(false);
		Millionaire.Instance.TransitionToScene("Splash", LevelManager.TransitionScene.Loader);
	}

	[CommandHandler(Description = "Keep local refdata")]
	public static void KeepLocalRefdata(bool keep = true)
	{
		// Clears current reference data and stores the keep flag as 1 or 0.
		ReferenceDataStore.Delete();
		PlayerPrefs.SetInt("keep_local_data", keep ? 1 : 0);
	}

	[CommandHandler(Description = "Unlink Facebook Account from current user")]
	public static void UnlinkFB()
	{
        FacebookManager.AuthProvider.UnlinkAccount(success =>
        {
        });
	}

	[CommandHandler(Description = "Unlink native fames account from current user")]
	public static void UnlinkNative()
	{
		NativeGamesPlatform.AuthProvider.UnlinkAccount(success =>
		{
		});
	}

	[CommandHandler(Description = "Get details about server connection")]
	public static void AuthStatus()
	{
		Debug.Log("Auth status: " + AuthenticationStore.AuthStatus + ", authenticated: " + AuthenticationStore.IsAuthenticated + ", token expires in " + AuthenticationStore.SecondsUntilTokenExpires + "s");
	}

    [CommandHandler(Description = "Expire the auth token")]
    public static void AuthForceTokenExpiration(bool invalidateRefreshToken)
	{
        AuthenticationStore.InvalidateAuthToken(invalidateRefreshToken);
	}

	[CommandHandler(Description = "Travel through time")]
    public static void ServerTimeAdjust(int hours = 1, int minutes = 0, int seconds = 0)
    {
        // The span is passed to SystemTime.Travel; negative arguments move backwards. The
        // time-change event fires and the new time is printed.
        SystemTime.Travel(new TimeSpan(hours, minutes, seconds));
        EventManager.Trigger(UtilitiesEventKeys.ServerTimeStateChange, false);
        ServerTimeDisplay();
    }

    [CommandHandler(Description = "Freezes time")]
    public static void ServerTimeFreeze()
    {
        // Unlike Travel and Return, Freeze fires no ServerTimeStateChange event.
        SystemTime.Freeze();
        ServerTimeDisplay();
    }

    [CommandHandler(Description = "Return time to the real present")]
    public static void ServerTimeReturn()
    {
        SystemTime.Return();
        EventManager.Trigger(UtilitiesEventKeys.ServerTimeStateChange, false);
        ServerTimeDisplay();
    }

    [CommandHandler(Description = "Displays system time")]
    public static void ServerTimeDisplay()
    {
		Debug.Log("System time: " + SystemTime.Now + ", server time: " + SystemTime.HasServerTime);
    }

    [CommandHandler(Description = "Forget server time")]
    public static void ServerTimeForget()
    {
        SystemTime.RemoveServerTime();
    }

    [CommandHandler(Description =
        "Modify a setting value in SettingsStore at runtime.")]
    public static void SetSetting([Autocomplete(typeof(SettingsStore), "AllKeys")] string key, string val)
    {
        SettingsStore.SetValue(key, val);
    }

    [CommandHandler(Description =
        "Enable a feature in FeatureStore at runtime.")]
    public static void EnableFeature([Autocomplete(typeof(FeatureStore), "AllKeys")] string key, bool val)
    {
        var feature = FeatureStore.Get(key);
        // The flag is set on the object returned by FeatureStore.Get, so code that reads Enabled
        // sees the new value.
        feature.Enabled = val;
    }

	[CommandHandler(Description = "Fake Invite Reward.")]
	public static void FakeInviteReward(bool fbLinked)
    {
		// Doubled braces are string.Format escapes, so the template produces a JSON object with a
		// value field and reason 2.
		var revisionJson = "{{ \"value\": \"user_id_not_important::{0}\", \"reason\": 2}}";
		// The placeholder gets a numeric suffix when fbLinked is true, and otherwise an encoded
		// name followed by the separator.
		revisionJson = string.Format(revisionJson, fbLinked ? "::10000000000000001" : "Bob".EncodeToBase64() + "::");
		
		var revision = JsonMapper.ToObject<RemotePlayerDataManager.InventoryRevision>(revisionJson);
		var revisions = new Dictionary<string, RemotePlayerDataManager.InventoryRevision>();
		revisions.Add("fake key", revision);

		// The single revision is applied to the current user, and the record of applied revisions
		// is then cleared.
		PlayerDataReviser.ApplyRevisions(revisions, Millionaire.Instance.User);
		PlayerDataReviser.ClearAppliedRevisions();
    }

	[CommandHandler(Description = "Crash the game")]
	public static void DebugCrash(bool fatal = true)
	{
		// true calls Crashlytics.Crash; false reports a non-fatal error through ThrowNonFatal.
		if (fatal)
		{
			Crashlytics.Crash();
		}
		else
		{
			Crashlytics.ThrowNonFatal();
		}
	}

	[CommandHandler(Description = "Load a scene (Game, Lobby)")]
	public static void DebugLoadScene(string sceneName)
	{
		Millionaire.Instance.TransitionToScene(sceneName, LevelManager.TransitionScene.Loader);
	}

	[CommandHandler(Description = "Reloads the current scene")]
	public static void DebugReloadScene()
	{
		// Transitions to the active scene's own name through the loader. Several commands here
		// call this to rebuild views after changing state.
		Millionaire.Instance.TransitionToScene(SceneManager.GetActiveScene().name, LevelManager.TransitionScene.Loader);
	}

	[CommandHandler(Description = "The next scene transition will finish on the loading screen for profiling purposes.")]
	public static void DebugDontLoadNextScene()
    {
		// Stores a PlayerPrefs flag that the next scene transition checks.
		PlayerPrefs.SetInt("Debug_DontLoadNextScene", 1);
    }

	[CommandHandler(Description = "Mock a force update")]
	public static void ForceUpdate()
	{
		Millionaire.Instance.ShouldForceUpdate = true;
	}

	[CommandHandler(Description = "Force reload all the reference data")]
	public static void DebugReloadRefData()
	{
		Millionaire.Instance.ForceReload();
	}

	private static List<GameObject> ObjectsWithName(string name)
	{
		// FindObjectsOfType returns only active objects, so an object that is already inactive is
		// not found. Matches are exact, and several objects can share a name.
		var objects = new List<GameObject>(UnityEngine.Object.FindObjectsOfType<GameObject>());

		return objects.Filter(o => o.name == name);
	}

	[CommandHandler(Description = "Find the active state of a particular object from its name")]
	public static void DebugGetStateForGameObjectByName(string name)
	{
		var objects = ObjectsWithName(name);
	    
		// An empty result logs a single not-found line instead of per-object states.
		if (objects.Count == 0)
		{
			Debug.Log("No object named " + name);
		}
		else
		{
			foreach (var o in objects)
			{
				Debug.Log(o.name + " active: " + o.activeSelf);
			}
		}
	}

	[CommandHandler(Description = "Set the active state on an object")]
	public static void DebugSetStateForGameObjectByName(string name, bool active)
	{
		var objects = ObjectsWithName(name);

		if (objects.Count == 0)
		{
		}
		else
		{
            // Every object with the name gets the same active state.
            foreach (var o in objects)
            {
                o.SetActive(active);
            }
		}
	}

	private static Type FindType(string name)
	{
		// Looks first in the assembly holding MonoBehaviour and then in this class's assembly.
		// GetType needs the full name, including any namespace, and returns null when nothing
		// matches.
		return typeof(MonoBehaviour).Assembly.GetType(name) ?? typeof(ConsoleCommands).Assembly.GetType(name);
	}

	[CommandHandler(Description = "Print all the fields in a component")] 
	public static void DebugPrintComponentFields(string componentName)
	{
		var type = FindType(componentName);
		// Unknown type names return without printing anything.
		if (type == null)
		{
		    return;
		}

        var fields = type.GetAllFields(InterestingFlags);

	    foreach (FieldInfo field in fields)
	    {
			Debug.Log(field.FieldType.Name + " " + field.Name);
	    }
	}

	[CommandHandler(Description = "Print all the properties in a component")]
	public static void DebugPrintComponentProperties(string componentName)
	{
		var type = FindType(componentName);
		if (type == null)
		{
			return;
		}

		// With DeclaredOnly, only properties declared on the type itself are listed, both public
		// and non-public.
		var properties = type.GetProperties(InterestingFlags);

		foreach (PropertyInfo property in properties)
		{
			Debug.Log(property.PropertyType.Name + " " + property.Name);
		}
	}

	[CommandHandler(Description = "Print the value of a property or field on a component for a game object")]
	public static void DebugGameObjectComponentEvaluate(string objectName, string componentName, string fieldName)
	{
		var objects = ObjectsWithName(objectName);

	    foreach (GameObject o in objects)
	    {
	        // GetComponent by string returns null when the object lacks that component, and such
	        // objects are skipped.
	        var component = o.GetComponent(componentName);
	        if (component == null)
	        {
	            continue;
	        }

	        // The name is tried as a field and then as a property. Because of IgnoreCase, a field
	        // and a property differing only in case can both match, and then both lines print.
	        var field = component.GetType().GetField(fieldName, InterestingFlags);
	        if (field != null)
	        {
				Debug.Log(o.name + "." + componentName + "." + fieldName + " = " + field.GetValue(component));
	        }

	        var property = component.GetType().GetProperty(fieldName, InterestingFlags);
	        if (property != null)
	        {
				// The null argument means no index values, which suits a plain non-indexed
				// property.
				Debug.Log(o.name + "." + componentName + "." + fieldName + " = " + property.GetValue(component, null));
	        }
	    }
	}

	[CommandHandler(Description = "Print the manufacturer's model identifier for the current device")]
	public static void DebugPrintDeviceModel()
    {
		Debug.Log("Device model: " + SystemInfo.deviceModel);
    }

	[CommandHandler(Description = "Complete the FTUE, grant currency, set level to 10, set game count to 10, and load into the lobby.")]
	public static void DebugSkipEarlyGame()
    {
        // Steps run in order: FTUE completed, currencies granted, ten levels added through XPLevel
        // and the game count set. The Lobby loads last, so it builds from the new state.
        ConsoleCommands.FTUEComplete(null);
        ConsoleCommands.ItemMakeRich();
        ConsoleCommands.XPLevel(10);
        PlayerStats.SetGameCount(10);
        ConsoleCommands.DebugLoadScene("Lobby");
    }

    [CommandHandler(Description = "Schedule a debug local notification (iOS / Android). As with other notifications, please background or exit the game to see it.")]
    public static void NotificationScheduleLocal(int inSeconds, string message)
    {
        // The time is measured from SystemTime.Now, so a travelled or frozen clock shifts the
        // schedule too.
        DebugNotificationCreator.TimeScheduled = SystemTime.Now + new TimeSpan(0, 0, inSeconds);
        DebugNotificationCreator.Message = message;
    }

    [CommandHandler(Description = "Cancel all currently scheduled local notifications (iOS / Android) using the usual method for doing so. This should not be necessary since the game should cancel when backgrounded, but it may be useful for debugging.")]
    public static void NotificationCancelAllScheduledLocal()
    {
        LocalNotificationManager.Instance.CancelAll();
    }

    [CommandHandler(Description = "Reset all notification usage counts in `PlayerNotificationVariantTracker`.")]
    public static void NotificationResetVariantTracker()
    {
        PlayerNotificationVariantTracker.DebugReset();
    }

    [CommandHandler(Description = "Print all notification usage counts in `PlayerNotificationVariantTracker`. Note that it only tracks notifications that have variants.")]
    public static void NotificationPrintVariantUsages()
    {
        // Each usage line from the tracker is logged on its own.
        PlayerNotificationVariantTracker.DebugGetListOfAllNotificationUsages().ForEach(line =>
        {
			Debug.Log(line);
        });
    }

    [CommandHandler(Description = "Print the device properties that influence the vertical safe area.")]
    public static void SafeAreaPrintDeviceProperties()
    {
        var deviceType = DeviceTypes.GetDeviceType();
		Debug.Log("Safe area top margin: " + deviceType.SafeAreaTopMargin + ", bottom margin: " + deviceType.SafeAreaBottomMargin + ", canvas scaler match width or height: " + deviceType.CanvasScalerMatchWidthOrHeight + ", debug: " + deviceType.IsDebug);
    }

    [CommandHandler(Description = "Override the device properties used for safe area calculation. Reloads the scene.")]
    public static void SafeAreaSetDevicePropertiesCustom(float topMargin, float bottomMargin, float canvasScalerMatchWidthOrHeight)
    {
        // Every override is followed by a scene reload, so the layout is rebuilt with the new
        // margins and scaler match value.
        DeviceTypes.SetDebugDeviceType(new DeviceType(topMargin, bottomMargin, canvasScalerMatchWidthOrHeight, true));
        DebugReloadScene();
    }

    [CommandHandler(Description = "Override the device properties used for safe area calculation to 'IPAD_PRO'. Reloads the scene.")]
    public static void SafeAreaSetDevicePropertiesIPadPro()
    {
        DeviceTypes.SetDebugDeviceType(DeviceTypes.IPAD_PRO);
        DebugReloadScene();
    }

    [CommandHandler(Description = "Override the device properties used for safe area calculation to 'VERY_TALL_GENERIC'. Reloads the scene.")]
    public static void SafeAreaSetDevicePropertiesVeryTallGeneric()
    {
        DeviceTypes.SetDebugDeviceType(DeviceTypes.VERY_TALL_GENERIC);
        DebugReloadScene();
    }

    [CommandHandler(Description = "Override the device properties used for safe area calculation to 'DEFAULT'. Reloads the scene.")]
    public static void SafeAreaSetDevicePropertiesDefault()
    {
        DeviceTypes.SetDebugDeviceType(DeviceTypes.DEFAULT);
        DebugReloadScene();
    }

    [CommandHandler(Description = "Reset the device properties used for safe area calculation to those for the current device. Reloads the scene.")]
    public static void SafeAreaResetDeviceProperties()
    {
        // Clears the override, so the current device's own properties apply again after the
        // reload.
        DeviceTypes.ClearDebugDeviceType();
        DebugReloadScene();
    }

    [CommandHandler(Description = "Print whether or not the current user is eligible for Leagues")]
    public static void LeaguesCheckEligible()
    {
		// Eligibility is decided from the user's current level alone.
		Debug.Log("Eligible for leagues: " + LeaguesHelper.EligibleForLeagues(Millionaire.Instance.User.Level));
    }

    [CommandHandler(Description = "Post a score delta for the current user")]
    public static void LeaguesSendScore(int scoreDelta)
    {
        LeaguesHelper.SendScore(scoreDelta, success =>
        {
        });
    }

    [CommandHandler(Description = "Report that the user has seen their rank and score as the parameters to this command")]
    public static void LeaguesRankSeenReport(int score, int rank)
    {
        LeaguesHelper.ReportScoreAndRankSeen(score, rank);
    }

    [CommandHandler(Description = "Check if the season has rolled over, and if so, print some information about the user's tier changes and final rank/score.")]
    public static void LeaguesCheckSeasonRollover()
    {
        LeaguesHelper.CheckSeasonRollover(
            rolloverData =>
            {
            },
            () => { },
            () => { });
    }

    [CommandHandler(Description = "Fetch and print some information about the currently active league (from the backend).")]
    public static void LeaguesPrintInfo()
    {
        LeaguesHelper.GetLeagueDisplayData(
            displayData =>
            {
				Debug.Log("League: " + displayData.League.Reference + ", tier: " + displayData.LeagueTier.Reference + ", entries: " + displayData.Entries.Count + ", season ends: " + displayData.SeasonEndTime);
            },
            () => { });
    }

    [CommandHandler(Description = "Fetch and print entries from the current tier and bucket of the league using the same data that is used to display them.")]
    public static void LeaguesPrintLeaderboard()
    {
        LeaguesHelper.GetLeagueDisplayData(
            displayData =>
            {
                foreach (var entry in displayData.Entries)
                {
					Debug.Log(entry.Rank + ". " + entry.UserName + ": " + entry.Score);
                }
            },
            () => { });
    }

    [CommandHandler(Description = "Post scores for a number of dummy users to the active league.")]
    public static void LeaguesSendDummyEntries(int numUsers, int score, int scoreDiffBetweenUsers)
    {
        for (var i = 0; i < numUsers; i++)
        {
            // Scores rise by scoreDiffBetweenUsers per user: score 100 with diff 10 and three
            // users sends 100, 110 and 120. Each dummy gets a new GUID as entity id, a name built
            // from score and index, and no primary reward.
            int curScore = score + i * scoreDiffBetweenUsers;
            LeaguesManager.SendEntity(new LeaguesManager.Entity(
                Guid.NewGuid().ToString(), // random entity id
                new LeaderboardHelper.EntityData( // entity data json
                    "TestUser-" + curScore + "-" + i, null, null, null, null, null).AsJson(),
                curScore, // score
                0 // primary reward does not exist
            ), success => { });
        }
    }

    [CommandHandler(Description = "Post scores for users in the current leaderboard. Specify the start and end indices to send scores for the users currently in those positions.")]
    public static void LeaguesSendScoresForOthers(int startIndex, int endIndex, int score, int scoreDiffBetweenUsers)
    {
        LeaguesHelper.GetLeagueDisplayData(
            data =>
            {
                // Both indices must be below the entry count or nothing is sent. The loop is
                // inclusive, so indices 2 to 4 send three scores: score, score+diff and
                // score+2*diff, under each entry's existing id and name.
                if (endIndex >= data.Entries.Count || startIndex >= data.Entries.Count)
                {
                    return;
                }

                var curScore = score;
                for (var i = startIndex; i <= endIndex; i++)
                {
                    LeaguesManager.SendEntity(new LeaguesManager.Entity(
                        data.Entries[i].EntityId,
                        new LeaderboardHelper.EntityData( // entity data json
                            data.Entries[i].UserName, null, null, null, null, null).AsJson(),
                        curScore, // score
                        0 // primary reward does not exist
                    ), success => { });

                    curScore += scoreDiffBetweenUsers;
                }
            },
            () => { });
    }

    [CommandHandler(Description = "Queue Fake Rollover Data")]
    public static void LeaguesFakeRollover(int previousRank)
    {
        LeaguesHelper.GetLeagueDisplayData(
            displayData =>
            {
                // Ranks above 66 move one tier toward the end of the array with value -1, and
                // ranks below 33 move one toward the start with value 1. Ranks 33 through 66 keep
                // the tier with value 0.
                var tiers = displayData.League.Tiers;
                var newTier = displayData.LeagueTier;
                var promoDemoValue = 0;

                // calculate new fake tier and promo/demo value based on provided previous rank
                if (previousRank > 66)
                {
                    // At either end the index is clamped and the value stays 0. With three tiers
                    // and the user at index 1, rank 80 gives index 2 and -1; at index 2 it stays
                    // at 2 with 0.
                    int newTierIdx = Array.IndexOf(tiers, displayData.LeagueTier) + 1;
                    promoDemoValue = newTierIdx >= tiers.Length ? 0 : -1; // demoted, or stayed if in bottom
                    newTier = tiers[Math.Min(tiers.Length - 1, newTierIdx)];
                }
                else if (previousRank < 33)
                {
                    var newTierIdx = Array.IndexOf(tiers, displayData.LeagueTier) - 1;
                    promoDemoValue = newTierIdx < 0 ? 0 : 1; // promoted, or stayed if in top
                    newTier = tiers[Math.Max(0, newTierIdx)];
                }

                // Builds rollover data with empty display data, the new and old tier references,
                // the given rank, two fixed values of 100 and the promotion value, then writes it.
                new LeaguesHelper.LeagueSeasonRolloverData(
                    default(LeaguesHelper.LeagueDisplayData),
                    newTier.Reference,
                    displayData.LeagueTier.Reference,
                    previousRank,
                    100,
                    100,
                    promoDemoValue, // score - need this for it to be marked as queued
                    0).Write(true); // reward, no longer used
            },
            () => { });
    }

	[CommandHandler(Description = "Start a fake tug-of-war event")]
	public static void TOWFake([Autocomplete(typeof(CollectionEventStore), "AllKeys")] string eventToDup, int lengthInMinutes, int fakeEntries)
	{
		// The copy gets a unique reference made of the source key, FAKE and the current epoch
		// seconds, and it runs from now for lengthInMinutes.
		var fakeEvent = EventHelper.DuplicateCollectionEvent(eventToDup, eventToDup + "FAKE" + SystemTime.Now.SecondsSinceEpoch(), SystemTime.Now, SystemTime.Now.AddMinutes(lengthInMinutes));
		fakeEvent.Feature.Enabled = true;

		var campaignEvents = CollectionEventStore.All();

        // expire all of the other campaign events
        campaignEvents.ForEach(evnt =>
        {
            // Campaign events that affect every stage end now, leaving the fake copy as the one
            // running.
            if (evnt.AffectsAllCampaignStages)
            {
                evnt.EndTime = SystemTime.Now;
            }
        });

		
		// The fake copy is appended and the store refilled from the whole list, then EventHelper
		// is initialised again so the new event is picked up.
		campaignEvents.Add(fakeEvent);

		CollectionEventStore.AddFromList(campaignEvents.ToArray());
		EventHelper.Initialize();

		var info = fakeEvent.TugOfWarBoards;
		var teamBoards = TugOfWarBoardInfo.LeaderboardAsList(info.TeamBoard(fakeEvent));
		var vsBoard = TugOfWarBoardInfo.LeaderboardAsList(info.VsBoard(fakeEvent));
		var league = LeaguesHelper.GetActiveLeague();

		// Each fake entry i sends score i*100 to the team boards under id i. Its JSON holds a
		// guest name, a random id and a random league tier. The same score is also sent for the
		// user's team on the versus board, so 20 entries send scores 0 to 1900.
		for (int i = 0; i < fakeEntries; i++)
		{
			string guest = "Guest " + i;
			string fbid = FacebookManager.GenerateRandomFacebookId();
			var leagueTier = league.GetTierByIndex(UnityEngine.Random.Range(0, league.Tiers.Length));
			string json = string.Format("{{\"name\":\"{0}\",\"fbid\":\"{1}\",\"league_tier\":\"{2}\"}}", guest, fbid, leagueTier.Reference);

			LeaderboardManager.SendProgress(teamBoards, new LeaderboardManager.Entity(i.ToString(), json, i * 100), false);
			LeaderboardManager.SendProgress(vsBoard, new LeaderboardManager.Entity(info.Team, string.Empty, i * 100), false);
		}
	}

	[CommandHandler(Description = "Add progress to one of the tug-of-war teams")]
	public static void TOWTeamProgress(int progress, bool otherTeam)
	{
		var evnt = EventHelper.GetActiveCampaignCollectionEvent();
		var info = evnt.TugOfWarBoards;
		var team = info.Team;
		if (otherTeam)
		{
			// team_a and team_b swap, and any other team name becomes team_a.
			team = team == "team_a" ? "team_b" : "team_a";
		}

		LeaderboardManager.SendProgress(TugOfWarBoardInfo.LeaderboardAsList(info.VsBoard(evnt)), new LeaderboardManager.Entity(team, string.Empty, progress), false);
	}

	[CommandHandler(Description = "Fake progress from the current user")]
	public static void TOWSelfProgress(int progress)
	{
		var evnt = EventHelper.GetActiveCampaignCollectionEvent();
		evnt.TugOfWarBoards.SendProgress(progress, evnt);
	}

	[CommandHandler(Description = "Fake progress from the fake team mate")]
	public static void TOWNewTeamMateProgress(int progress)
	{
		var evnt = EventHelper.GetActiveCampaignCollectionEvent();
		var info = evnt.TugOfWarBoards;
		var teamBoards = TugOfWarBoardInfo.LeaderboardAsList(info.TeamBoard(evnt));
		// The current epoch seconds become the entity id, so each call makes a new team mate
		// unless two calls land in the same second.
		LeaderboardManager.SendProgress(teamBoards, new LeaderboardManager.Entity(SystemTime.Now.SecondsSinceEpoch().ToString(), string.Empty, progress), false);
	}

	[CommandHandler(Description = "Display the score for active tug of war teams")]
	public static void TOWInfo()
	{
		var evnt = EventHelper.GetActiveCampaignCollectionEvent();
		// Returns when the versus board has no score data or no entries.
		if (evnt.TugOfWarBoards.VsBoardScore == null || evnt.TugOfWarBoards.VsBoardScore.TopEntities.Count == 0)
		{
			return;
		}
		foreach (var entity in evnt.TugOfWarBoards.VsBoardScore.TopEntities)
		{
			Debug.Log(entity.EntityId + ": " + entity.Score);
		}
	}

	[CommandHandler(Description = "Reset FTUE Events")]
	public static void FtueEventReset()
	{
		FtueEventManager.ResetAllEvents();
	}

	[CommandHandler(Description = "Print FTUE Event information")]
	public static void FtueEventsInfo()
	{
		var events = EventHelper.GetAllFtueEvents();
		foreach (var evnt in events)
		{
			Debug.Log(evnt.Reference + " (ftue order " + evnt.FtueOrder + "): " + evnt.StartTime + " - " + evnt.EndTime);
		}
	}

	[CommandHandler(Description = "Display the device Locale and the Locale the game is actually using")]
	public static void PrintLocale()
	{
		LocaleManager.LogLocaleDetails();
	}

	[CommandHandler(Description = "set the users current Locale used to fetch question content (example: en_US")]
	public static void SetLocale(string locale)
    {
		LocaleManager.Locale = locale;
    }

	[CommandHandler(Description = "set the users current language (example: en)]")]
	public static void SetLangKey(string langKey)
    {
		LanguageUpdater.SetLanguage(langKey);
	}

	[CommandHandler(Description = "Add fake facebook friends")]
	public static void FacebookFakeFriends()
	{
		FriendManager.AddFriendsFromService("facebook", new List<string> {
			"100000000000001",
			"100000000000002",
			"100000000000003",
			"100000000000004",
			"100000000000001"}, null);
	}

	[CommandHandler(Description = "ClearFriendExpertUses")]
	public static void FriendExpertClearUses()
	{
		FriendExpertManager.ClearFriendExpertUseHistory();
	}

	[CommandHandler(Description = "DisplayFriendInfo")]
	public static void DisplayFriendInfo()
	{
		foreach (FriendExpertManager.FriendExpertInfo expertInfo in FriendExpertManager.FriendExperts.Values)
		{
			// The friends lookup falls back to "not a friend" when the user id is absent.
			FriendManager.SocialFriend friend = FriendManager.Friends.ContainsKey(expertInfo.UserId) ? FriendManager.Friends[expertInfo.UserId] : null;
			Debug.Log(expertInfo.UserId + " (" + (friend != null ? friend.DisplayName : "not a friend") + "): " + expertInfo.TotalStars + " stars, last login " + expertInfo.LastLoginTime + ", last used " + expertInfo.LastTimeUsed);
		}
	}

	[CommandHandler(Description = "Sets Player Stats game count for current active user")]
	public static void PlayerStatsSetGameCount(int gameCount)
	{
		PlayerStats.SetGameCount(gameCount);
	}

	[CommandHandler(Description = "Sets the PlayerStreaksProgress current login streak for the current active user")]
	public static void PlayerStreaksSetLoginStreak(int loginStreak)
	{
		PlayerStreaksProgress.Instance.DebugSetCurrentLoginStreak(loginStreak);
	}

    [CommandHandler(Description =
        "Change the active league to a different entry in the `League` refdata for the remainder of the session. " +
        "If this command is not active, the first entry in `League` refdata is used. " +
        "There needs to be a matching league defined in Bridge. " +
        "Can use this command plus a definiton on the backend to switch to a debug league with a quicker rollover time.")]
    public static void LeaguesChangeActive([Autocomplete(typeof(LeagueStore), "AllFriendlyReferences")] string overrideLeagueFriendlyRef)
    {
        // Maps the friendly reference to the league's stored reference, then clears the
        // registration flag and season end time.
        LeaguesHelper.DebugOverrideActiveLeagueReference = LeagueStore.GetByFriendlyReference(overrideLeagueFriendlyRef).Reference;

        // Force a re-register with new endTime
        LeaguesHelper.UserRegistered = false;
        LeaguesHelper.CurSeasonEndTime = 0;
    }

    [CommandHandler(Description =
        "Resets rating prompt appearance count")]
    public static void RatingPromptResetAppearanceCount()
    {
        RatingPromptTracker.ResetRatingPromptAppearanceCount();
    }

    [CommandHandler(Description =
        "Show the rating prompt modal without taking into account any triggers or restrictions.")]
    public static void RatingPromptShow()
    {
        // Fires the qualifying event directly with a DebugTrigger, so the prompt appears without
        // the usual checks.
        EventManager.Trigger<RatingPrompt.RatingPromptTrigger>(EventKeys.RatingPromptQualified, new RatingPrompt.DebugTrigger());
    }

    [CommandHandler(Description =
       "New Mailbox Message")]
    public static void MailboxCreate([Autocomplete(typeof(ItemStore), "AllKeys")] string item, int quantity)
    {
        Model.MailboxMessage newMsg = Model.MailboxMessage.NewAdminGrantItem(item, quantity);
        MailboxMessageStore.AddNewMessage(newMsg);
    }

    [CommandHandler(Description =
       "Check the user's current eligibility for the daily calendar feature.")]
    public static void CalendarPrintEligibility()
    {
		Debug.Log("Calendar eligibility: " + DailyCalendarHelper.EligibleForCalendar(Millionaire.Instance.User));
    }

    [CommandHandler(Description =
       "Print some info about the current calendar and the user's progress.")]
    public static void CalendarPrintInfo()
    {
        CalendarDisplayData displayData = DailyCalendarHelper.GetDisplayData();
        // The current day is looked up by its number within the display data.
        CalendarDisplayDataDay currentDayInfo = displayData.GetDayByNumber(displayData.CurrentDay);
		Debug.Log("Calendar " + displayData.CalendarReference + ", day " + displayData.CurrentDay + ", claimed: " + currentDayInfo.IsClaimed + ", reward: " + currentDayInfo.Reward.Amount + " " + currentDayInfo.Reward.ItemReference + ", next day at " + displayData.DayRolloverTime);
    }

    [CommandHandler(Description =
       "Reset any claims of the daily calendar.")]
    public static void CalendarResetClaims()
    {
        DailyCalendarHelper.DebugResetClaims();
    }

    [CommandHandler(Description =
       "Mark the current day claimed and grant rewards. Will show the obtain rewards view if it's possible to do so.")]
    public static void CalendarClaimCurrentDay()
    {
        CalendarDisplayData displayData = DailyCalendarHelper.GetDisplayData();
        ItemAmountWithData reward = displayData.GetDayByNumber(displayData.CurrentDay).Reward;
        GrantedRewards rewardResult = DailyCalendarHelper.ClaimAndGrantCurrentDayReward();
        // A null result means nothing was granted, so no rewards view is shown.
        if (rewardResult == null) { return; }
        EventManager.Trigger(EventKeys.ShowObtainRewardsView, new ObtainRewardsView.Data(rewardResult));
    }

    [CommandHandler(Description =
        "Print some debug info about the user's current VIP status.")]
    public static void VIPPrintInfo()
    {
        // Logs the active flag, then each active benefit with its type, then the targeted
        // messaging tracking lines.
        var vipIsActiveBasedOnExpiry = VIPHelper.CheckIfVipIsActiveAndUpdateExpiryTracking();
		Debug.Log("VIP active: " + vipIsActiveBasedOnExpiry);
        var benefits = VIPHelper.GetActiveBenefits();
        foreach (var t in benefits) { Debug.Log("VIP benefit: " + t.Reference + " (" + t.Type + ")"); }

        var targetedMessageTrackingLines = PlayerVIPTargetedMessagingTracker.DebugGetListOfAllMessageTrackingData();
        foreach (var line in targetedMessageTrackingLines) { Debug.Log(line); }
    }

    [CommandHandler(Description =
        "Begin the IAP purchase flow for the default simple VIP purchase. This does not show any vip modals.")]
    public static void VIPMakeIAP()
    {
        // Ineligible users get nothing, and no purchase flow starts.
        if (!VIPHelper.EligibleToPurchaseVIPTime) { return; }
        var vipPurchase = VIPHelper.GetSimpleVIPPurchase();
        VIPHelper.BeginVipIapPurchaseFlow(vipPurchase, "console_command");
    }

    [CommandHandler(Description =
        "Add minutes to the user's VIP time. Note that this uses the same logic as purchasing simple VIP time, " +
        "so it will make the player ineligble to claim the free trial, etc.")]
    public static void VIPAddMinutes(int minutes)
    {
        if (!VIPHelper.EligibleToPurchaseVIPTime) { return; }
        if (minutes <= 0) { return; }
        // Copies the simple VIP product's reference, tier and free-trial flag with the requested
        // minutes and redeems it. Zero or negative minutes return before this point.
        var simpleVIPProduct = VIPHelper.GetSimpleVIPPurchase().Output[0].VipProductIfApplicable;
        var vipProduct = new VIPProduct(simpleVIPProduct.Reference, simpleVIPProduct.VipTierReference, minutes, simpleVIPProduct.IsFreeTrial);
        VIPHelper.RedeemVipProduct(vipProduct);
    }

    [CommandHandler(Description =
        "Claim the simple VIP free trial programmatically. This won't work if the user is ineligible for the free trial for any reason.")]
    public static void VIPClaimFreeTrialIfEligible()
    {
        VIPHelper.RedeemVipProduct(VIPHelper.GetSimpleVIPFreeTrialProduct());
    }

    [CommandHandler(Description =
        "Completely reset all progress related to the VIP system and reload the scene. The user will lose their VIP status and any record of them ever having it. " +
        "Free trial will work again, etc.")]
    public static void VIPResetEverything()
    {
        VIPHelper.DebugResetEverything();
        DebugReloadScene();
    }

    [CommandHandler(Description =
        "Reset all tracking related to VIP targeted messaging. Other VIP features are not affected.")]
    public static void VIPResetTargetedMessageTracking()
    {
        VIPTargetedMessagingHelper.DebugResetTargetedMessagingTracking();
    }

    [CommandHandler(Description =
        "Enable the VIP ab test and the VIP targeted messaging ab test, then call `VIPResetEverything`.")]
    public static void VIPEnableABTestsAndResetEverything()
    {
        // Both A/B settings are written before the full reset, which reloads the scene.
        SetSetting("ab_test.vip", "1");
        SetSetting("ab_test.vip_targeted_modals", "1");
        VIPResetEverything();
    }

    [CommandHandler(Description =
        "Show a VIP targeted message for the given benefit type if eligible. " +
        "A sample retroactive bonus amount (of 1500 soft currency) will be used if the benefit type would normally be eligible for a retroactive bonus (of any type).")]
    public static void VIPShowTargetedMessage([Autocomplete(typeof(VIPBenefit), "AllTypes")] string benefitType)
    {
        // Enum.Parse without the ignoreCase argument is case sensitive, and it throws
        // ArgumentException for an unknown name.
        var benefitTypeAsEnum = (VIPBenefit.Types)Enum.Parse(typeof(VIPBenefit.Types), benefitType);
        var eligible = VIPTargetedMessagingHelper.EligibleToShowTargetedMessageForBenefitType(benefitTypeAsEnum);
        if (!eligible) { return; }
        var relatedBenefit = VIPTargetedMessagingHelper.GetBenefitThatWillBeUsedForTargetedMessageOfType(benefitTypeAsEnum);
        VIPTargetedMessagingHelper.ShowTargetedMessageModalForBenefitType(
            benefitTypeAsEnum,
            () => { // onContinueClicked
            },
            relatedBenefit.TargetedMessagingData.ApplyRetroactively ? new ItemAmountWithData("soft_currency", 1500) : null); // sample retroactive bonus if applicable, else no bonus (sample value)
    }

    [CommandHandler(Description =
        "Set a `forceDisable` toggle for VIP targeted message retroactive bonuses. " +
        "If `forceDisable = true`, no retroactive bonuses will be offered with VIP targeted messages. " +
        "If it is `false`, they will be offered normally according to refdata.")]
    public static void VIPSetRetroactiveBonusesDisabled(bool forceDisable)
    {
        VIPTargetedMessagingHelper.DebugDisableAllRetroactiveBonuses = forceDisable;
        if (forceDisable)
        {
        }
        else
        {
        }
    }

    [CommandHandler(Description =
        "Pull all items from the Finigacha machine of the specified reference. Can also optionally claim the completion reward. " +
        "May need to re-enter the Finigacha machine view or reload the scene to see changes.")]
    public static void FinigachaPullAllItems([Autocomplete(typeof(FinigachaMachineStore), "AllKeys")] string machineReference, bool alsoClaimMachineCompleteReward)
    {
        var user = Millionaire.Instance.User;
        // The machine manager is built for the highest stage unlocked at the user's level, and
        // that same index goes to every pull.
        int maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex(user.Level);
        var machine = new FinigachaMachineManager(machineReference, PlayerFinigachaMachineStore.Instance, maxUnlockedStageIndex);
        // The remaining count is read once before the loop, so the loop pulls exactly the capsules
        // that were left.
        var itemsRemaining = machine.GetViewData(maxUnlockedStageIndex).NumCapsulesRemaining;
        for (var i = 0; i < itemsRemaining; i++)
        {
            machine.PullItem(user, maxUnlockedStageIndex);
        }
        // The completion reward is claimed only when it was asked for and the machine reports it
        // claimable.
        if (alsoClaimMachineCompleteReward && machine.MachineCompleteRewardClaimable())
        {
            machine.ClaimMachineCompleteReward(user);
        }
        TopBar.UpdateValues(true);
    }

    [CommandHandler(Description =
        "Pull n items from the Finigacha machine of the specified reference. " +
        "May need to re-enter the Finigacha machine view or reload the scene to see changes.")]
    public static void FinigachaPullNItems([Autocomplete(typeof(FinigachaMachineStore), "AllKeys")] string machineReference, int numItemsToPull)
    {
        var user = Millionaire.Instance.User;
        int maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex(user.Level);
        var machine = new FinigachaMachineManager(machineReference, PlayerFinigachaMachineStore.Instance, maxUnlockedStageIndex);
        // Pulls exactly numItemsToPull times, using the same stage index for each pull.
        for (var i = 0; i < numItemsToPull; i++)
        {
            machine.PullItem(user, maxUnlockedStageIndex);
        }
        TopBar.UpdateValues(true);
    }

    [CommandHandler(Description =
        "Reset all progress towards the specified Finigacha machine. All items will be claimable again " +
        "(although any items you previously claimed will remain in your inventory).")]
    public static void FinigachaResetProgress([Autocomplete(typeof(FinigachaMachineStore), "AllKeys")] string machineReference)
    {
        int maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex(Millionaire.Instance.User.Level);
        var machine = new FinigachaMachineManager(machineReference, PlayerFinigachaMachineStore.Instance, maxUnlockedStageIndex);
        // Resets progress for the highest stage unlocked at the user's level; items already in the
        // inventory are kept.
        machine.DebugResetProgress(maxUnlockedStageIndex);
    }

	[CommandHandler(Description = "Cosmetics Grant All by Slot")]
	public static void CosmeticsGrantBySlot([Autocomplete(typeof(EquippableItemStore), "AllSlots")] EquippableItem.Slots slot)
	{
		// Only items not yet owned in the slot are granted, one each, so owned items keep their
		// count.
		var equipment = EquippableItemStore.All(item => item.Slot == slot);
		foreach (var upgrade in equipment)
		{
			if (PlayerItemStore.GetQuantity(upgrade.Reference) == 0)
			{
				Millionaire.Instance.User.UnsafeGrant(upgrade.Reference, transactionData, 1);
			}
		}
	}

	[CommandHandler(Description = "Cosmetics Consume All by Slot")]
	public static void CosmeticsConsumeBySlot([Autocomplete(typeof(EquippableItemStore), "AllSlots")] EquippableItem.Slots slot)
	{
		var equipment = EquippableItemStore.All(item => item.Slot == slot);
		foreach (var upgrade in equipment)
		{
			// Consumes the held count and forces the stored quantity to 0. After the loop the slot
			// is recorded as seen.
			Millionaire.Instance.User.Consume(upgrade.Reference, transactionData, Millionaire.Instance.User.ItemCount(upgrade.Reference));
			PlayerItemStore.SetQuantity(upgrade.Reference, 0);
		}
		EquippedItems.RecordNewItemSeen(slot);
	}

    [CommandHandler(Description = "Equip an Item.")]
	public static void EquipItem([Autocomplete(typeof(EquippableItemStore), "AllKeys")] string item)
	{
		EquippedItems.EquipItem(EquippableItemStore.Get(item));
	}

	[CommandHandler(Description = "Unequip an Item.")]
	public static void UnEquipItem([Autocomplete(typeof(EquippableItemStore), "AllSlots")] string slot)
	{
		// The slot name is parsed case-sensitively, and an unknown name throws ArgumentException.
		EquippedItems.UnEquipSlot((EquippableItem.Slots) Enum.Parse(typeof(EquippableItem.Slots), slot));
	}

    [CommandHandler(Description = "Reset the free giftbox streak system.")]
    public static void FreeBoxStreakReset()
    {
        FreeGiftboxStreak.Instance.Reset();
    }

    [CommandHandler(Description = "Simulate X free giftbox claims towards the streak bonus.")]
    public static void FreeBoxStreakAdvance(int claims = 1)
    {
        // Increments once per claim, so claims of 0 or less do nothing.
        for (var i = 0; i < claims; i++)
        {
            FreeGiftboxStreak.Instance.IncrementProgress();
        }
    }

	[CommandHandler(Description = "Force Temp asset bundle to return not ready")]
	public static void TempAssetToggleForceNotReady()
	{
		TempAssetBundle.DebugForceNotReady = !TempAssetBundle.DebugForceNotReady;
	}

	[CommandHandler(Description = "Mark all global question content as seen")]
	public static void QuestionMarkAllGlobalSeen()
	{
		QuestionStore.ForceAllGlobalSeen();
	}

	[CommandHandler(Description = "force low content flag")]
	public static void QuestionForcePackRequired()
	{
		QuestionStore.ForceNewPackRequired();
	}

	[CommandHandler(Description = "fetch a global question pack")]
	public static void QuestionFetchGlobalPack()
	{
		// The low-content flag is forced first, so the following fetch sees a pack as required.
		QuestionStore.ForceNewPackRequired();
		QuestionStore.FetchPackIfRequired();
	}

	[CommandHandler(Description = "fetch all global packs")]
	public static void QuestionFetchAllGlobalPacks()
	{
		QuestionStore.FetchAllGlobalPacks();
	}

	[CommandHandler(Description = "corrupt the specified question with wrong question and answer text, and set the wrong entry as correct")]
	public static void QuestionCorrupt(string questionReference)
	{
		var question = QuestionStore.GetQuestion(questionReference);
        if (question == null) { return; }
        question.Text = "Bad Question Text";
        // The new first answer gets bad text and the inverse of the old first answer's
        // correctness, so a correct first answer becomes wrong and a wrong one becomes correct.
        // The question needs at least four answers; answers 1 to 3 are kept.
        var wrongEntry = new Model.Answer("bad answer text", !question.Answers[0].Correct);
        question.Answers = new[] { wrongEntry, question.Answers[1], question.Answers[2], question.Answers[3] };
        // Saved by its reference key, with seen and starting_question passed in the set given to
        // Database.Save.
        Database.Save(question, "reference", new HashSet<string>
        {
            "seen",
            "starting_question"
        });
	}

    [CommandHandler(Description = "set the version of the specified pack")]
	public static void QuestionSetPackVersion(string packReference, int version)
    {
		// @0 binds the version and @1 the pack reference, so both values are passed as parameters
		// rather than spliced into the SQL text.
		Database.NonQuery(
		@"UPDATE question_packs SET active_version = @0
        WHERE reference = @1
        ;", version, packReference);
	}

    [CommandHandler(Description = "Logs the amount of progress made on the grind giftbox system")]
    public static void GiftboxGrindLog()
    {
		Debug.Log("Grind progress: " + GiftBoxGrind.ProgressMade + "/" + GiftBoxGrind.MaxProgress + ", cooldown ends: " + GiftBoxGrind.CooldownEndTime);
    }

    [CommandHandler(Description = "Grants specified amount of GiftBox progress as if played on specified stage")]
    public static void GiftboxGrindProgress([Autocomplete(typeof(StageStore), "AllKeys")] string stageReference, int count = 1)
    {
        var stage = StageStore.Get(stageReference);
		// Progress is added at the user's level on the given stage, with -1 and true passed as
		// given. The log call afterwards shows the result.
		GiftBoxGrind.AddNewProgressIfPossible(Millionaire.Instance.User.Level, stage, count, -1, true);
        GiftboxGrindLog();
    }

	[CommandHandler(Description = "Resets Grind Giftbox Progress")]
	public static void GiftboxGrindResetProgress()
    {
		GiftBoxGrind.ResetProgress();
		GiftboxGrindLog();
    }

	[CommandHandler(Description = "Sets Grind Giftbox cooldown to start at current time")]
	public static void GiftboxGrindSetCooldown(int hoursAgo = 0, int minutesAgo = 0)
    {
		// The cooldown start is set back by the given hours and minutes; 2 and 30 start it two and
		// a half hours ago.
		GiftBoxGrind.StartCooldown(SystemTime.Now - new TimeSpan(hoursAgo, minutesAgo, 0));
		GiftboxGrindLog();
    }

	[CommandHandler(Description = "Forces a new round of Grind Giftbox to begin regardless of cooldown")]
    public static void GiftboxGrindBegin()
    {
        GiftBoxGrind.BeginGrindIfNecessary();
	}

	[CommandHandler(Description = "Attempts to collect Grind Giftbox if possible")]
	public static void GiftboxGrindCollect()
    {
        GiftBoxGrind.CollectGiftBoxIfPossible(Millionaire.Instance.User);
    }

    [CommandHandler(Description = "Print info regarding currently active IAP segment")]
    public static void IapSegmentLog()
    {
		var segment = IAPSegmentHelper.GetSegmentForShop(PlayerStats.GetUserInstance());
		// Prints none when no segment applies to the user's stats.
		Debug.Log("IAP segment: " + (segment != null ? segment.Reference : "none"));
    }

	[CommandHandler(Description = "Open the soft currency mini store.")]
	public static void MiniStoreOpenSoftCurrency()
    {
        OpenMiniStoreForItem("soft_currency");
	}

	[CommandHandler(Description = "Open the hard currency mini store.")]
	public static void MiniStoreOpenHardCurrency()
	{
		OpenMiniStoreForItem("hard_currency");
	}

	private static void OpenMiniStoreForItem(string itemReference)
	{
		// Wraps a mini store request for the item, tagged console_command, in GoToStoreData and
		// fires GoToStore so the store view opens.
		var data = new GoToStoreData(new MiniStoreData(itemReference, "console_command"));
		EventManager.Trigger(EventKeys.GoToStore, data);
	}
}
