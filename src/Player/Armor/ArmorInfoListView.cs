/*
 * Fills a pooled list with one view for the equipped armor set, if there is one, followed by one
 * view per equipped snail charm. All of this is read from the global avatar equipment data.
 */
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Player.Armor {
    public class ArmorInfoListView : MonoBehaviour {
        [SerializeField] private PrefabPool viewPool;

        public void SetAvatar(Avatar avatar) {
            BeastBreaker.Data.AvatarEquipment.AvatarEquipmentData equipment = GlobalGameData.I.avatarData.equipment;
            if (equipment.equippedArmorSet != null) {
                viewPool.Spawn<ArmorOrSnailView>().SetArmor(equipment.equippedArmorSet);
            }
            foreach (SnailCharmData snail in equipment.equippedSnails) {
                viewPool.Spawn<ArmorOrSnailView>().SetSnail(snail);
            }
        }
    }
}
