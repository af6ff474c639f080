/*
 * Keeps completed quests in a set, so completing a quest twice adds nothing beyond a second log
 * line.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker
{
    // Which quests the player has completed.
    public class QuestManager
    {
        private readonly HashSet<QuestData> completedQuests = new HashSet<QuestData>();

        public bool IsQuestComplete(QuestData quest)
        {
            return completedQuests.Contains(quest);
        }

        public void CompleteQuest(QuestData quest, bool notify)
        {
            completedQuests.Add(quest);
            Debug.Log($"Quest \"{quest.name}\" completed");
        }

        public void UncompleteQuest(QuestData quest)
        {
            // Removing a quest that was never completed changes nothing, but the log line is still
            // written.
            completedQuests.Remove(quest);
            Debug.Log($"Quest \"{quest.name}\" not completed");
        }
    }
}
