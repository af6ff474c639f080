/*
 * Base for armor and snail charm effects. The owner assigns avatar first, then calls
 * StartListeners on equip and StopListeners on removal.
 */
using UnityEngine;
using BeastBreaker.AssetManagement;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Battle.TileModifiers;

namespace BeastBreaker.Player.Armor {
    public abstract class ArmorEffect : MonoBehaviour {
        public Avatar avatar { get; set; }
        public abstract void StartListeners();
        public abstract void StopListeners();
    }
}
