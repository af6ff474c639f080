/*
 * Adds extra mote drops to its tile once, when the modifier starts, by copying random entries from
 * the tile's MoteDropper list. It removes itself when the part dies, with event hooks present only
 * for a non-redirect part.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Adds extra mote drops to this tile.
    /// </summary>
    public class LootModifier : TileModifier
    {
        [SerializeField] MeshGenerator meshGenerator;

        [SerializeField] float moteBonus = 0.75f;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);
            
            if (!isRedirectEntity)
            {
                beastPart.entity.onAttacked += OnAttacked;
                beastPart.entity.onDie += OnDied;
            }

            // Sits outside the redirect check, so redirect entities also add extra drops.
            var moteDropper = beastPart.GetComponent<MoteDropper>();
            if (moteDropper != null)
            {
                // Multiply the mote drops
                var extraMotes = Mathf.CeilToInt(moteDropper.motesToDrop.Count * moteBonus);

                for (int i = 0; i < extraMotes; i++) 
                    moteDropper.AddMoteDrop(moteDropper.motesToDrop.PickRandom());
            }
            else
            {
                // The overlay stays, but this tile gets no extra drops.
                Debug.LogWarning("WARNING: Loot attached to tile without mote dropper!");
            }
        }

        protected override void StopEvents()
        {
            if (beastPart == null || isRedirectEntity)
                return;
            
            beastPart.entity.onAttacked -= OnAttacked;
            beastPart.entity.onDie -= OnDied;
        }
        
        async Task OnAttacked(AttackRecord record)
        {

        }

        async Task OnDied(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
