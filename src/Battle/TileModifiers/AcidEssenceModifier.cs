/*
 * Damages the Beast that owns this tile each time it finishes regrowing its parts, and removes
 * itself once the tile's own entity dies. StartEvents draws the overlay and, only for a
 * non-redirect part, hooks the beast's post-regrow event and the part's death event; StopEvents
 * unhooks that same pair.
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
    public class AcidEssenceModifier : TileModifier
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
            // Returns early when the part or beast is already gone, or when StartEvents never
            // subscribed because this is a redirect entity.
            if (beastPart == null || beastPart.beast == null || isRedirectEntity)
                return;
            
            beastPart.beast.onPostRegrowParts -= OnBeastPostRegrow;
            beastPart.entity.onDie -= OnPartDie;
        }

        async Task OnBeastPostRegrow()
        {
            // Unity's overloaded null check is false once the component is destroyed, so a late
            // regrow callback does nothing.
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
