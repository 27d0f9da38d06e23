/*
 * Enumerates tutorial action identifiers, from navigation such as Back and OpenShop to collecting,
 * upgrading and push prompts. Values are implicit and count up from 0 in declaration order, so
 * inserting or reordering a member renumbers every member after it.
 */
namespace TrollsModel.TutorialRules
{
    public enum ActionId
    {
        Back,
        Close,
        Collect,
        CollectAchievement,
        CollectCurrency,
        CollectUpgrade,
        HurryUpgrade,
        Open,
        OpenAchievements,
        OpenCampaign,
        OpenInfo,
        OpenReminder,
        OpenShop,
        OpenSpells,
        OpenUltimates,
        OpenUnits,
        OpenUpgrades,
        OpenVillage,
        OpenLeague,
        PlayStage,
        Select,
        SelectBuilding,
        SelectCampaign,
        SelectStage,
        Start,
        StartUpgrade,
        Guide,
        PlayMovie,
        OpenAccountName,
        EnterAccountName,
        SelectAnyCompletedUpgrade,
        AskForPush,
        CollectLocalPushDataUpgrade,
        SelectLocalPushDataUpgrade,
        SkipLevel,
        ShowTutorialAtBuyBundleButton,
        DEPLOY_WIZARD,
        UPGRADE_TOWNHALL_BUTTON,
        /// <summary>
        /// REMOVED_9 keeps its slot, so later members retain their numbers.
        /// </summary>
        REMOVED_9,
        WEAPON_SMITHY_INFO,
        FLOPPERY_POST_INFO,
        SELECT_WEAPON_SMITHY,
        BUY_ITEM,
        SELECT_WEAPONS_FROM_SHOP,
        OPEN_BUY_INFO,
        OPEN_COLLECT_PANEL,
    }
}
