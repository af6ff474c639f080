/*
 * Bonus tile that, on its resolving hit, stamps "+Mote!" and spawns one random mote pickup at the
 * tile's center. The type is drawn from the motes the fight data lists for the current biome, the
 * beast's identity and the New Game Plus flag.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Drops a random Mote pickup from the tile.
    /// </summary>
    public class BonusMoteModifier : BaseBonusModifier
    {
        /// <summary>
        /// Shared spread ranges handed to the dropper: any angle from 0 to 360 and a distance from
        /// 200 to 1000.
        /// </summary>
        static readonly FloatRange angleRandomize = new(0, 360);
        static readonly FloatRange scatterDistance = new(200.0f, 1000.0f);

        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved)
                return;
            
            await base.OnDamaged(record);
            
            SingletonManager<VoStampManager>.I.Stamp($"+Mote!", Color.white,
                transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);

            var randomMote =
                FightManager.I.moteData.GetDroppedMoteTypes(FightManager.I.biome, beastPart.beast.identity,
                    GlobalGameData.I.avatarData.isNewGamePlus).PickRandom();

            TileShape tile = beastPart.tile.GetComponent<TileShape>();

            // The cast result is used right away, so the prefab stored for the chosen type must be
            // a MotePickup.
            var mote = PickupDropper.SpawnPickup(FightManager.I.motePrefabs[randomMote], tile.GetCenter(), angleRandomize, scatterDistance) as MotePickup;

            mote.OnJustSpawned();
        }
    }
}
