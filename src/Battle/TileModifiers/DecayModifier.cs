/*
 * Deals damage to the owning Beast each time it finishes regrowing parts, playing a sound and
 * pausing briefly per hit, and removes itself when its tile's entity dies. Event hooks are added
 * in StartEvents and dropped in StopEvents, both skipped for redirect entities.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// This modifier makes this tile damage Beasts every time they regrow.
    /// </summary>
    public class DecayModifier : TileModifier
    {
        [SerializeField] int damage;

        [FMODUnity.EventRef]
        [SerializeField] string damageSound;
        
        [SerializeField] MeshGenerator meshGenerator;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);

            if (!isRedirectEntity)
            {
                beastPart.beast.onPostRegrowParts += OnBeastPostRegrow;
                beastPart.entity.onDie += OnPartDie;
            }
        }

        protected override void StopEvents()
        {
            // Nothing to unhook if the part or beast is gone, or if this redirect entity never
            // subscribed.
            if (beastPart == null || beastPart.beast == null || isRedirectEntity)
                return;
            
            beastPart.beast.onPostRegrowParts -= OnBeastPostRegrow;       
            beastPart.entity.onDie -= OnPartDie;
        }

        async Task OnBeastPostRegrow()
        {
            // Unity's == treats a destroyed component as null, so a regrow after destruction does
            // nothing.
            if (this != null)
            {
                SoundController.I.PlayOneShot(damageSound);
            
                // Damage the Beast
                await beastPart.entity.Damage(damage, null);

                // Add some wait
                await Await.Seconds(.125f);
            }
        }
        
        async Task OnPartDie(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
