/*
 * Equips an armor set object and its attached snail charms to an avatar, starting their effects'
 * listeners. It stops them all when the armor object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Player.Armor {
    public class ArmorSet : MonoBehaviour {
        public ArmorSetData data;
        private readonly List<SnailCharm> snails = new List<SnailCharm>();
        private ArmorEffect[] effects;

        /// <summary>
        /// Effects are gathered once from this GameObject, so EquipTo and OnDestroy rely on Awake
        /// having run.
        /// </summary>
        private void Awake() {
            effects = GetComponents<ArmorEffect>();
        }
        public void EquipTo(Avatar avatar) {
            transform.SetParent(avatar.transform);
            foreach (ArmorEffect effect in effects) {
                effect.avatar = avatar;
                effect.StartListeners();
            }
            foreach (SnailCharm snail in snails) {
                snail.StartListeners(avatar);
            }
        }

        private void OnDestroy() {
            foreach (ArmorEffect effect in effects) {
                effect.StopListeners();
            }
            foreach (SnailCharm snail in snails) {
                snail.StopListeners();
            }
        }

        /// <summary>
        /// Reparents the snail under this armor. Add snails before EquipTo, because only EquipTo
        /// starts their listeners.
        /// </summary>
        public void AddSnail(SnailCharm snailCharm) {
            snailCharm.transform.SetParent(transform);
            snails.Add(snailCharm);
        }
    }
}
