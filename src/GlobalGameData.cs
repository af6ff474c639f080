/*
 * Exposes one instance through I, which each Awake sets to itself and OnDestroy clears only while
 * it still points there. isValid reports whether such an instance exists.
 */
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using UnityEngine;

namespace BeastBreaker
{
    // The game-wide state that outlives scenes: the avatar, the chosen expedition, quests and
    // dialogue.
    public class GlobalGameData : MonoBehaviour
    {
        public static GlobalGameData I { get; private set; }
        public static bool isValid => I != null;

        public AvatarData avatarData = new AvatarData();
        public ExpeditionData selectedExpedition;
        public QuestManager questManager = new QuestManager();
        public DialogueManager dialogueManager = new DialogueManager();

        private void Awake()
        {
            // The newest instance wins: a second copy replaces the first in I, and the first copy
            // is left alive.
            I = this;
        }

        private void OnDestroy()
        {
            if (I == this)
            {
                I = null;
            }
        }
    }
}
