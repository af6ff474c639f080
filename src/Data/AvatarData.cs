/*
 * Serializable progress of the avatar: the New Game Plus flag, renown experience and level,
 * equipment, the chosen and upgraded companions, and mote and spark counts.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data.AvatarEquipment;

namespace BeastBreaker.Data
{
    [Serializable]
    public class AvatarData
    {
        public bool isNewGamePlus;
        public int renownExp;
        public int renownLevel;
        public AvatarEquipmentData equipment = new AvatarEquipmentData();
        public List<CompanionData> selectedCompanions = new List<CompanionData>();
        public List<CompanionData> upgradedCompanions = new List<CompanionData>();
        public AvatarSparkData sparkData = new AvatarSparkData();

        // Only upgraded companions may join the final boss fight.
        public List<CompanionData> GetFinalBossCompanions()
        {
            // Returns a new list, so callers can change the result without touching
            // upgradedCompanions.
            return new List<CompanionData>(upgradedCompanions);
        }
    }
}
