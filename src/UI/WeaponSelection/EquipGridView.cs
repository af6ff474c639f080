using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Data.AvatarEquipment;
using UnityEngine;

namespace BeastBreaker.UI.WeaponSelection
{
    // Grid of the weapons the avatar has equipped for the selected weapon type; each entry knows
    // whether the weapon is still new (has not won a fight yet).
    public class EquipGridView : MonoBehaviour
    {
        public List<EquipGridWeaponView> activeWeaponViews { get; } = new List<EquipGridWeaponView>();

        public void ShowEquipped()
        {
            foreach (EquipGridWeaponView view in activeWeaponViews)
                Destroy(view.gameObject);
            activeWeaponViews.Clear();

            AvatarEquipmentData equipment = GlobalGameData.I.avatarData.equipment;
            foreach (Weapon weapon in equipment.GetEquippedWeapons(equipment.selectedWeapon))
            {
                GameObject entry = new GameObject(weapon.name);
                entry.transform.SetParent(transform, false);
                EquipGridWeaponView view = entry.AddComponent<EquipGridWeaponView>();
                view.SetWeapon(weapon, equipment.IsWeaponNew(weapon));
                activeWeaponViews.Add(view);
            }
        }
    }

    public class EquipGridWeaponView : MonoBehaviour
    {
        public Weapon weapon { get; private set; }
        public bool isNew { get; private set; }

        public void SetWeapon(Weapon weapon, bool isNew)
        {
            this.weapon = weapon;
            this.isNew = isNew;
        }
    }
}
