/*
 * Decides which push message rules become local notifications and hands them to an
 * ILocalPushClient. On start the service creates the Android client, cancels pending notifications
 * and schedules the rules marked for start. When the app pauses it schedules every eligible rule,
 * and when it resumes it cancels them again. Rules are filtered by their conditions and by a
 * static set of categories, so only the first accepted rule of a category is scheduled until
 * CancelAll clears the set. Each rule's action chooses the fire times. The last Schedule overload
 * drops disabled types and past times before it calls the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brimedor;
using Polyglot;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;
using UnityEngine;

public class LocalPushService : ServiceSingleton<LocalPushService>
{
    /// <summary>
    /// Set in InitializeService. While it is null, CancelAll returns early and Schedule logs an
    /// error.
    /// </summary>
    private static ILocalPushClient current;
    /// <summary>
    /// Categories already taken by accepted rules. The set is static and only CancelAll clears it.
    /// </summary>
    private static List<string> Categories = new List<string>();

    /// <summary>
    /// Payload of the notification that opened the app. OpenedAppFromPush ignores null, so the last
    /// non-null payload stays until something overwrites it.
    /// </summary>
    public static PushData LocalPushData = null;

    #region Static Properties
    
    /// <summary>
    /// The static getters below report no data unless a service instance exists, even when
    /// LocalPushData is set.
    /// </summary>
    public static bool HasLocalPushData
    { 
        get
        {
            return Singleton<LocalPushService>.HasInstance()
                   && LocalPushData != null;
        }
    
    }

    public static string LocalPushDataUpgradeName
    {
        get
        {
            return Singleton<LocalPushService>.HasInstance() && LocalPushData != null
                ? LocalPushData.UpgradeName : null;
        }
    }

    public static bool HasLocalPushDataUpgrade
    {
        get { return !string.IsNullOrEmpty(LocalPushDataUpgradeName); }
    }

    public static PushType LocalPushDataType
    {
        // With no instance or no payload, this falls back to the PushType whose value is 0.
        get { return Singleton<LocalPushService>.HasInstance() && LocalPushData != null ? LocalPushData.Type : 0; }
    }

    public static Upgrade LocalPushDataUpgrade
    {
        get
        {
            if (!Singleton<LocalPushService>.HasInstance() || LocalPushData == null)
            {
                return null;
            }
            return Singleton<Upgrades>.Instance.Upgrade(LocalPushDataUpgradeName);
        }
    }
    
    #endregion

    #region FSMService
    protected override void InitializeService()
    {
        // The client is set up before PushEnabled, so the cancel and schedule calls that follow
        // can reach it.
        current = new AndroidLocalPushClient();
        current.Initialize();
        PushEnabled();
    }

    #endregion

    #region public
    
    public static void OpenedAppFromPush(PushData data)
    {
        if (data == null)
        {
            return;
        }

        LocalPushData = data;
    }
    
    public void PushEnabled()
    {
        // If rules or progress are not ready, CancelAll returns without doing anything, but start
        // rules are still scheduled below.
        CancelAll();

        DoAction(FindPushMessagesToSchedule(true));
    }

    /// <summary>
    /// Walks every rule in Rules.PushMessages. onStart keeps only the rules flagged
    /// ScheduleOnStart. Each rule that passes CanUsePush reserves its category at once, so with two
    /// eligible rules in one category the first one met in enumeration wins and the second is
    /// dropped.
    /// </summary>
    private List<PushMessageRule> FindPushMessagesToSchedule(bool onStart)
    {
        List<PushMessageRule> pushMessageRules = new List<PushMessageRule>();
        foreach (var ruleEntry in Rules.PushMessages)
        {
            PushMessageRule pushMessageRule = ruleEntry.Value;
            if (onStart && !pushMessageRule.ScheduleOnStart)
            {
                continue; // Only schedule on start if set to true.
            }

            if (CanUsePush(pushMessageRule))
            {
                // Block multiple pushes that are in same category, also check that this push is only
                // added if it has not been specified before.
                Categories.Add(pushMessageRule.Category);
                pushMessageRules.Add(pushMessageRule);
            }
        }   
        return pushMessageRules;

    }


    #endregion

    #region private(needed for onApplicationPause)

    /// <summary>
    /// A rule qualifies only when its category is not yet taken and every condition passes
    /// Tutorials.CheckCondition. A null condition list counts as met, and an empty one passes All.
    /// </summary>
    private static bool CanUsePush(PushMessageRule pushMessageRule)
    {
        if (Categories.Contains(pushMessageRule.Category))
        {
            return false;
        }
        var conditions = pushMessageRule.Conditions;
        return conditions == null || conditions.All(conditionRule => Tutorials.CheckCondition(conditionRule));
    }

    private void CancelAll()
    {
        // Neither categories nor notifications are touched until rules and progress are ready and
        // a client exists.
        if (!WaitForRulesAndProgress.Ready)
        {
            return;
        }

        if (current == null)
        {
            return;
        }

        Categories.Clear();
        current.CancelAllNotifications();
    }

    /// <summary>
    /// Debug path: cancels everything, then schedules every eligible rule, not only the start
    /// rules, with debugImmediate set.
    /// </summary>
    public void DebugNotifyNow()
    {
        CancelAll();
        ScheduleAll(true);
    }

    [UsedImplicitly]
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Only schedule all if we are going to pause the app,
            // if we were pushed into the game we only cancel locals.
            ScheduleAll();
        }
        else
        {
            CancelAll();
        }
    }

    #endregion
    
    /// <summary>
    /// Unlike PushEnabled, this returns before scheduling anything while rules and progress are not
    /// ready.
    /// </summary>
    private void ScheduleAll(bool debugImmediate = false)
    {
        if (!WaitForRulesAndProgress.Ready)
        {
            return;
        }

        DoAction(FindPushMessagesToSchedule(false), debugImmediate);
    }

    /// <summary>
    /// Rules without an Action are skipped.
    /// </summary>
    private void DoAction(List<PushMessageRule> pushMessages, bool debugImmediate = false)
    {
        for (int index = 0; index < pushMessages.Count; index++)
        {
            PushMessageRule pushMessageRule = pushMessages[index];
            {
                if (pushMessageRule.Action != null)
                {
                    DoAction(pushMessageRule, pushMessageRule.Action, debugImmediate);
                }
            }
        }
    }

    /// <summary>
    /// Maps the action id to its scheduler. Ids not listed here schedule nothing.
    /// </summary>
    private void DoAction(PushMessageRule rule, PushActionRule action, bool debugImmediate = false)
    {
        switch (action.Id)
        {
            case ActionId.ScheduleOnTime:
                var pushData = new PushData() {Source = PushSource.Local, Type = PushType.TimedReminder};
                // A null Time, or one whose days, hours, minutes and seconds are all zero, is
                // logged as an error and not scheduled.
                if (rule.Time == null ||
                    rule.Time.Days == 0 && 
                    rule.Time.Hours == 0 &&
                    rule.Time.Minutes == 0 &&
                    rule.Time.Seconds == 0)
                {
                    Log.ErrorNullRef("Push", "Time for " + rule.Name, this);
                }
                else
                {
                    Schedule(rule.Time.Time(Clock.UtcNow), rule, pushData, debugImmediate);
                }
                break;
            case ActionId.ScheduleStartedUpgrades:
                ScheduleCollectableUpgrades(rule, action.UpgradeType, debugImmediate);
                break;
            case ActionId.ScheduleFullMines:
                ScheduleFullMines(rule, action.Currency, debugImmediate);
                break;
            case ActionId.ScheduleLeagueTicket:
                ScheduleLeagueTicket(rule, debugImmediate);
                break;
            case ActionId.ScheduleLeagueFinished:
                ScheduleLeagueFinished(rule, debugImmediate);
                break;
        }
    }

    #region Schedule Functions

    /// <summary>
    /// Schedules one notification per matching mine, at the time BuildingService reports for it.
    /// Currency None or Tickets leaves Type at its default value.
    /// </summary>
    private void ScheduleFullMines(PushMessageRule rule, Currency currency, bool debugImmediate = false)
    {
        var pushData = new PushData() {Source = PushSource.Local};
        switch (currency)
        {
            case Currency.None:
            case Currency.Tickets:
                break;
            case Currency.Gold:
                pushData.Type = PushType.HarvestGold;
                break;
            case Currency.Supply:
                pushData.Type = PushType.HarvestSupply;
                break;
            case Currency.Gems:
                pushData.Type = PushType.HarvestGems;
                break;
        }

        // Takes the current upgrades that Harvest.IsCurrencyMine accepts for this currency;
        // whether they are already full is not checked here.
        IEnumerable<Upgrade> filledMines = Upgrades.CurrentUpgrades.Where(upgrade => Harvest.Instance.IsCurrencyMine(upgrade, currency));
        foreach (Upgrade upgrade in filledMines)
        {
            // The same PushData object is reused for every mine, with UpgradeName overwritten just
            // before each Schedule call.
            pushData.UpgradeName = upgrade.UpgradeName;
            Schedule(BuildingService.CurrencyFilledUtcTime(upgrade), rule, pushData, debugImmediate);
        }
    }
    /// <summary>
    /// Covers upgrades that are started but not completed and whose Type shares at least one flag
    /// with the requested type, so a mask of two flags matches upgrades that carry either flag.
    /// Each fires at NextLevelEndTime with text formatted for that upgrade.
    /// </summary>
    private void ScheduleCollectableUpgrades(PushMessageRule rule, UpgradeType type, bool debugImmediate = false)
    {
        var pushData = new PushData() {Source = PushSource.Local, Type = PushType.CollectUpgrade};
        IEnumerable<Upgrade> inProgressUpgrades
            = Upgrades.Instance.InProgressUpgrades
                .Where(data => data.Started && !data.Completed)
                .Where(data => (data.Type & type) != 0);
        foreach (Upgrade upgrade in inProgressUpgrades)
        {
            Schedule(upgrade.NextLevelEndTime, rule, pushData, upgrade, debugImmediate);
        }
    }

    private void ScheduleLeagueFinished(PushMessageRule rule, bool debugImmediate = false)
    {
        DbLeagueGroup group = League.Instance.Group;
        // Schedules only while the group's FinishAt is still ahead of DateTime.UtcNow. With no
        // group, nothing is scheduled.
        if (group != null && group.FinishAt > DateTime.UtcNow)
        {
            var pushData = new PushData() {Source = PushSource.Local, Type = PushType.CollectLeague};
            Schedule(group.FinishAt, rule, pushData, debugImmediate);
        }
    }

    private void ScheduleLeagueTicket(PushMessageRule rule, bool debugImmediate = false)
    {
        var player = LoginServer.Instance.Account;
        DbPlayerLeagueGroup leagueGroup = player.LeagueGroup;
        // Nothing is scheduled for a player without a league group or with a ticket time already
        // reached. This uses the same CollectLeague type as the league-finished push, so one
        // enable setting covers both.
        if (leagueGroup != null && leagueGroup.NextTicketAt > DateTime.UtcNow)
        {
            var pushData = new PushData() { Source = PushSource.Local, Type = PushType.CollectLeague };
            Schedule(leagueGroup.NextTicketAt, rule, pushData, debugImmediate);
        }
    }
    #endregion

    #region Scheduling Utility Methods

    /// <summary>
    /// Tags the payload with the upgrade name. The three localized texts are formatted with the
    /// upgrade name as argument 0 and its level as argument 1.
    /// </summary>
    private void Schedule(DateTime time, PushMessageRule pushMessageRule, PushData pushData, Upgrade upgrade, bool debugImmediate = false)
    {
        pushData.UpgradeName = upgrade.UpgradeName;
        object[] format = {upgrade.UpgradeName, upgrade.Level};
        Schedule(time,
            Localization.GetFormat(pushMessageRule.NameLocalizationKey,format),
            Localization.GetFormat(pushMessageRule.DescLocalizationKey, format),
            Localization.GetFormat(pushMessageRule.ActionLocalizationKey, format),
            pushData, debugImmediate);
    }

    /// <summary>
    /// The rule's keys are localized without format arguments.
    /// </summary>
    private void Schedule(DateTime time, PushMessageRule pushMessageRule, PushData pushData, bool debugImmediate = false)
    {
        Schedule(time, 
            Localization.Get(pushMessageRule.NameLocalizationKey), 
            Localization.Get(pushMessageRule.DescLocalizationKey),
            Localization.Get(pushMessageRule.ActionLocalizationKey),
            pushData, debugImmediate);
    }

    /// <summary>
    /// Last gate for every scheduling path. Types the player turned off and times already past are
    /// dropped silently, and a missing client or payload is logged instead of scheduled.
    /// </summary>
    private void Schedule(DateTime time, string titleLoc, string descriptionLoc, string actionLoc, PushData pushData, bool debugImmediate = false)
    {
        if (!Singleton<LocalSettings>.Instance.IsPushEnabled(pushData.Type))
        {
            return;
        }

        if (time < Clock.UtcNow)
        {
            return;
        }

        if (current == null)
        {
            Log.ErrorNullRef("Push", "current", this);
            return;
        }
        if (pushData == null)
        {
            Log.ErrorNullRef("Push", "pushData", this);
            return;
        }
        current.ScheduleNotification(time, titleLoc, descriptionLoc, actionLoc, pushData);
    }
    #endregion
}
