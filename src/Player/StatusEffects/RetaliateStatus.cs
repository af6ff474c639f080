using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Records;
using System;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	/// <summary>
	/// Each real attack on the avatar is answered with damage equal to the beast's current
	/// strength.
	/// </summary>
	public class RetaliateStatus : StatusEffect
	{
		public ShakeDefinition damageShake;
		public GameObject retaliateEffect;

		[FMODUnity.EventRef]
		public string retaliateSound;
		
		protected override void StartListeners()
		{
			avatar.entity.onAttacked += OnAttacked;
		}

        protected override void StopListeners()
        {
			if(avatar != null && avatar.entity != null)
				avatar.entity.onAttacked -= OnAttacked;
        }

        private async Task OnAttacked(AttackRecord record)
		{
            //prevent retaliation on status field ticks or other things with no attacker
            if (record.attacker is StatusFieldEffect || record.attacker == null)
                return;

            //Re-check the strength amount in case we are attacked multiple times in a frame
            int strengthAmount = VoSingleton<FightManager>.I.beast.stats.strength.amount;
            // Stamp, animation, effect and sound start together; the delays below keep the hits in
            // step with the animation.
            SingletonManager<VoStampManager>.I.Stamp("RETALIATE", Color.cyan, VoSingleton<FightManager>.I.avatar.transform.position, VisualSettings.I.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);

            // Play the avatar's retaliation animation
            VoSingleton<FightManager>.I.avatar.view.animator.SetTrigger("TripleSwordSlash");

            // Help tell the player that their avatar is doing something
            _ = Instantiate(retaliateEffect, VoSingleton<FightManager>.I.avatar.transform);

            // Played twice, 0.33 s apart, once per audible slash.
            SoundController.I.PlayOneShot(retaliateSound);

            // We need to do these actions at a specific point in the animation
            await Await.Seconds(.33f);
            SoundController.I.PlayOneShot(retaliateSound);

            // Retaliate and then give our avatar back control
            await Await.Seconds(.33f);
            PlayActivateSound();
            // Shake strength scales with the strength read when the attack arrived.
            VoSingleton<WorldCamera>.I.shaker.Shake(damageShake, strengthAmount);

            // This damage uses the strength value at this moment, which may differ from
            // strengthAmount.
            await record.attackingEntity.Damage((int)VoSingleton<FightManager>.I.beast.stats.strength,avatar.entity);

            await Await.Seconds(0.75f);

            // Zeroing only after the attacker dies means a surviving attacker still deals its
            // damage.
            if (record.attacker != null && !record.attackingEntity.isAlive)
            {//if we killed the attacker, remove their attacks
                await record.damage.SetAmount(0);
            }

            VoSingleton<FightManager>.I.avatar.view.animator.SetTrigger("Idle");
		}
	}
}
