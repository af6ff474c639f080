using System;
using BeastBreaker.Data;

namespace BeastBreaker
{
    // What the tracking phase hands to the battle scene (through SceneData).
    [Serializable]
    public class TrackingData
    {
        public BeastIdentity beastIdentity;
        public BeastStats beastStats;
        public ConsumableData[] consumables = new ConsumableData[0];
        public EssenceData essenceData;
        public bool didPlayerStartFight;
        public StatData[] stats = new StatData[0];

        public bool didFindClue;
        public QuestData clueQuest;
        public int clueIndex;
    }
}
