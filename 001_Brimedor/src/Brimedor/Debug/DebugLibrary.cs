/*
 * Static debug helpers that push game progress forward or damage enemies without playing. The
 * completion methods mark levels done through Levels.Complete and then refresh CampaignPanel so
 * the map shows the new state; when a stage is being played they first kill all vikings. Most
 * methods check for the singletons they need first and do nothing when those are missing.
 */
using System.Collections.Generic;
using Brimedor.Campaign;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Debug {
    public static class DebugLibrary {
        public static void Reset() {
            GameProgress.Instance.DebugReset();
        }

        public static void CompleteNextCampaignLevel() {
            if (CampaignPanel.HasInstance()) {
                CampaignChapterRule chapter = CampaignController.Instance.CampaignChapter;
                if(chapter == null) {
                    Log.Error("Debug", ErrorCode.VOID_NOT_EXPECTED, "Current Chapter is null. This is madness!");
                    return;
                }

                // The chapter's last played stage is treated as the next level to complete, and
                // the panel is redrawn around it.
                string nextLevel = GameProgress.GetLastPlayedStageName(chapter.CampaignName);
                Levels.Complete(nextLevel, 1);

                CampaignPanel.Instance.UpdateLayout(nextLevel);
            }
        }

        public static void CompleteCurrentLevel(int score) {
            // During play the stage finishes the level itself with the given score; outside play
            // the stage's level rule is completed directly, and score is not used in that branch.
            if (Stage.HasInstance() && Stage.Instance.GameState != null && Stage.Instance.GameState.State == GameState.GameStateType.Playing) {
                Stage.KillAllVikings();
                Stage.Instance.DebugCompleteCurrentLevel(score);
            } else if (CampaignPanel.HasInstance() && Stage.HasInstance() && Stage.Instance.LevelRule != null) {
                LevelRule currentLevel = Stage.Instance.LevelRule;

                string currentLevelName = currentLevel.Name;
                Levels.Complete(currentLevelName, 1);

                CampaignPanel.Instance.UpdateLayout(currentLevelName);
            }
        }

        public static void CompleteCampaign() {
            // Not an else: vikings are killed during play and the campaign is still completed
            // below when the panel exists.
            if (Stage.HasInstance() && Stage.Instance.GameState != null && Stage.Instance.GameState.State == GameState.GameStateType.Playing) {
                Stage.KillAllVikings();
            } 
            if (CampaignPanel.HasInstance()) {
                CampaignChapterRule chapter = CampaignController.Instance.CampaignChapter;
                if (chapter == null) {
                    Log.Error("Debug", ErrorCode.VOID_NOT_EXPECTED, "Current Chapter is null. This is madness!");
                    return;
                }

                // Every level name of the campaign that Levels.GetCampaign returns for this
                // chapter is completed.
                CampaignRule campaign = Levels.GetCampaign(chapter);
                foreach (string levelName in campaign.LevelNames) {
                    Levels.Complete(levelName, 1);
                }

                string lastLevel = GameProgress.GetLastPlayedStageName(campaign.Name);
                CampaignPanel.Instance.UpdateLayout(lastLevel);
            }
        }

        public static void CompleteChapter() {
            if (Stage.HasInstance() && Stage.Instance.GameState != null && Stage.Instance.GameState.State == GameState.GameStateType.Playing) {
                Stage.KillAllVikings();
            } 
            if (CampaignPanel.HasInstance()) {
                CampaignChapterRule chapter = CampaignController.Instance.CampaignChapter;
                if(chapter == null) {
                    Log.Error("Debug", ErrorCode.VOID_NOT_EXPECTED, "Current Chapter is null. This is madness!");
                    return;
                }

                // Only this chapter's levels are completed; the panel is then refreshed with the
                // campaign's last played stage.
                foreach (string levelName in chapter.LevelNames) {
                    Levels.Complete(levelName, 1);
                }

                string lastLevel = GameProgress.GetLastPlayedStageName(chapter.CampaignName);
                CampaignPanel.Instance.UpdateLayout(lastLevel);
            }
        }

        public static void NullProgressData() {
            if (!GameProgress.HasInstance()) return;
            GameProgress.ClearProgress();
        }

        public static void InflictDamageAllVikings(int damage) {
            if(!Stage.HasInstance() || Stage.Instance.Registry == null) return;
            List<Viking> vikings = Stage.Instance.Registry.FindVikings();
            foreach (Viking viking in vikings) {
                // Null entries in the registry's list are skipped.
                if (viking != null) {
                    viking.Hit(new HitArgs {Damage = damage});
                }
            }
        }

        public static void Inflict200Boss() {
            Viking boss = Stage.Instance.Boss;
            // Does nothing when the stage has no boss.
            if (boss != null) {
                boss.Hit(new HitArgs{Damage = 200});
            }
        }
    }
}
