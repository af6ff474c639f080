using System;

namespace BeastBreaker.Data
{
    [Serializable]
    public class ExpeditionBeast
    {
        public BeastIdentity identity;
        public int level = 1;
    }

    // The selected expedition. A quest expedition built from just the quest (as FightManager does
    // when chaining) takes its biome and beast from that quest.
    [Serializable]
    public class ExpeditionData
    {
        public QuestData quest;
        public string locationName;
        public MusicTrack musicTrack;

        private BiomeData biomeOverride;
        private ExpeditionBeast beastOverride;

        public BiomeData biome
        {
            get { return biomeOverride != null ? biomeOverride : (quest != null ? quest.biome : null); }
            set { biomeOverride = value; }
        }

        public ExpeditionBeast beast
        {
            get
            {
                if (beastOverride != null || quest == null)
                {
                    return beastOverride;
                }
                return new ExpeditionBeast { identity = quest.beastIdentity, level = quest.beastLevel };
            }
            set { beastOverride = value; }
        }
    }
}
