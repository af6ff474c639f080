/*
 * Shows one equipped armor set or snail charm as an icon, with a tooltip when selected. SetArmor
 * or SetSnail fills it, and the icon sprite is assigned in a callback from the asset manager. The
 * upgrade frame shows only for an upgraded armor set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BeastBreaker.AssetManagement;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using BeastBreaker.Data;

namespace BeastBreaker.Player.Armor {
    public class ArmorOrSnailView : ShowTooltipWhenSelected {
        public Image icon;
        public UnityEngine.GameObject upgradeFrame;
        private Data.Equipment.ArmorSetData armorSet;
        private SnailCharmData snailCharm;
        public void SetArmor(Data.Equipment.ArmorSetData armorSet) {
            this.armorSet = armorSet;
            upgradeFrame.SetActive(GlobalGameData.I.avatarData.equipment.IsEquipmentUpgraded(armorSet));
            BBAssetManager.I.Load<Sprite>(armorSet.icon, asset => { icon.sprite = asset; }, BBAssetGroup.UI, "icon for armor set \"" + armorSet.name + "\"");
        }        

        /// <summary>
        /// Armor is checked first, and its tooltip is built from the currently equipped armor
        /// instance in global data. Returns null when neither field is set.
        /// </summary>
        protected override TooltipDetail GetTooltipDetails() {
            if (armorSet != null) {
                return ArmorSetDataInstance.GetCurrent(GlobalGameData.I.avatarData.equipment).GetTooltipDetail();
            }
            if (snailCharm != null) {
                return snailCharm.GetTooltipDetail();
            }
            return null;
        }

        public void SetSnail(SnailCharmData snailCharm) {
            // Cleared so that GetTooltipDetails, which checks armorSet first, describes this
            // snail.
            this.armorSet = null;
            this.snailCharm = snailCharm;
            upgradeFrame.SetActive(false);
            BBAssetManager.I.Load<Sprite>(snailCharm.icon, asset => { icon.sprite = asset; }, BBAssetGroup.UI, "icon for snail charm \"" + snailCharm.name + "\"");
        }
    }
}
