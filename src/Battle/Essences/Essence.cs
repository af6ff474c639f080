/*
 * Base for projectile essences. SetAvatar attaches the essence to an avatar and subscribes to the
 * avatar's ability start and end events. Apply handles an impact and does nothing unless an avatar
 * and a projectile exist and the avatar has no StymiedStatus. It then calls OnImpact and passes
 * entities to the subclass's OnAoeOverlap, either through a spawned area of effect or directly
 * from the impact's hit list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using UnityEngine;
using Vodeo.AssetManagement;
using Vodeo.Attributes;
using BeastBreaker.Records;
using BeastBreaker.Data;
using FMODUnity;

namespace BeastBreaker.Battle.Essences
{
    public abstract class Essence : AddressableMonoBehaviour
    {
        public int numBounces = 1;

        public EssenceData data;

        public AreaOfEffect aoePrefab;

        protected Player.Avatar avatar;

        [EventRef]
        public string splashSound;


        public void SetAvatar(Player.Avatar avatar)
        {
            this.avatar = avatar;
            avatar.onAbilityStart += OnAbilityStart;
            avatar.onAbilityEnd += OnAbilityEnd;

            // Parented with worldPositionStays false and then zeroed, so the essence sits at the
            // avatar's origin and moves with it.
            transform.SetParent(avatar.transform, false);
            transform.localPosition = Vector3.zero;
        }

        private void OnDestroy()
        {
            // SetAvatar may never have run, in which case there is nothing to unsubscribe.
            if (avatar == null) return;

            avatar.onAbilityStart -= OnAbilityStart;
            avatar.onAbilityEnd -= OnAbilityEnd;
        }

        protected virtual async Task OnAbilityStart(Player.Ability.PlayerAbility ability)
        {
        }

        protected virtual async Task OnAbilityEnd(Player.Ability.PlayerAbility ability)
        {
        }

        protected virtual async Task OnImpact(ImpactRecord record)
        {
        }
        protected abstract Task OnAoeOverlap(List<Entity> entities);

        public async Task Apply(Projectile projectile, ImpactRecord impact)
        {
            if (avatar != null && projectile != null && avatar.GetStatusEffectOfType(typeof(StymiedStatus)) == null)
            {
                if (aoePrefab != null)
                {
                    SoundController.I.PlayOneShot(splashSound);
                    await OnImpact(impact);
                    // VFX
                    var aoeObj = Instantiate(aoePrefab);
                    aoeObj.transform.position = projectile.transform.position;
                    // The area of effect is oriented along the projectile's travel direction.
                    aoeObj.transform.up = projectile.moveDir;
                    aoeObj.onAddEntities += OnAoeOverlap;
                    await aoeObj.FlashAndDie();
                }
                else
                {
                    await OnImpact(impact);
                    await OnAoeOverlap(impact.hitEntities);
                }
            }
        }
    }
}
