/*
 * Plays the sequence that follows the loss of a beast's last vital core. First comes a warm-up
 * with vortex particles, camera shake and a glow on the core's tile. Then each other living part
 * of the beast is killed one at a time, in random order. A hold, a second glow and a pause follow,
 * and the sequence ends in an explosion. Every phase is stretched when the beast's identity asks
 * for a slower sequence. The public flags show how far the sequence has got, so other code can
 * poll them.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts
{
	[RequireComponent(typeof(Beast))]
	public class BeastDeathEffect : MonoBehaviour
	{
		/// <summary>
		/// Set as soon as the sequence starts; the other two flags are set at the explosion and at
		/// the end.
		/// </summary>
		public bool hasBegunDeathAnimation { get; private set; }
		public bool didBigExplosion { get; private set; }
		public bool hasCompletedDeathAnimation { get; private set; }
		public BeastCore lastVitalCore { get; private set; }
		/// <summary>
		/// Passed to the sound controller with each blink-out sound and raised once per pop; this
		/// class never resets it, so it keeps counting across calls.
		/// </summary>
		public int popCountAt;
		
		/// <summary>
		/// Wait multipliers for the first ten pops, so the earliest pops are spaced widely and
		/// later ones speed up; every pop after the tenth uses 1.
		/// </summary>
		static readonly float[] TILE_POP_INTERVALS = {5f, 4f, 3f, 2.1f, 1.6f, 1.25f, 1.15f, 1.1f, 1.05f, 1f};
		private static readonly float WARMUP_PHASE_DURATION = 0.9f;
		private static readonly float TILE_POP_PHASE_DURATION = 1.9f;
		private static readonly float HOLD_PHASE_DURATION = 0.5f;
		private static readonly float SUSPENSE_PHASE_DURATION = 0.85f;
		private static readonly Color LAST_VITAL_CORE_GLOW_COLOR = Color.white.Alpha(0.5f);
		
		Beast beast;
		
		void Awake() => beast = GetComponent<Beast>();
		
		public async Task PlayDeathAnimation(BeastCore lastVitalCore, Records.DeathRecord death)
		{
			hasBegunDeathAnimation = true;
			this.lastVitalCore = lastVitalCore;
			
			// The slow factor multiplies every phase duration below, so 2.2 stretches the whole
			// sequence to 2.2 times its length.
			float slowFactor = beast.identity.milkDeathSequence ? 2.2f : 1f;
			
			SoundController.I.PlayOneShot(FightManager.I.effects.vitalCorePreDeathSound);
			
			if (death.damageRecord is not null)
			{
				death.damageRecord.flavor = Records.DamageRecord.DamageFlavor.LastVitalCoreDeath;
			}
			
			// Skips dead parts and any part on the beast's own object.
			var entities = beast.GetComponentsInChildren<BeastPart>().Select(x => x.entity).Where(x => x.isAlive && x.gameObject != gameObject).ToList();
			entities = entities.ShuffleList();

			// Sums the multipliers actually used, to split the pop phase evenly. For example, with
			// 3 parts the total is 3 + 4 + 3 + 2 = 12, so the wait unit is 1.9 / 13 ≈ 0.146 s. The
			// pops then take about 1.75 s, leaving one unit of slack.
			float totalRounds = entities.Count;
			for (int index = 0; index < TILE_POP_INTERVALS.Length; index++)
			{
				if (entities.Count > index)
				{
					totalRounds += (TILE_POP_INTERVALS[index] - 1f);
				}
			}

			float tilePopWaitTime = TILE_POP_PHASE_DURATION * slowFactor / (totalRounds + 1);
			
			var vortexParticles = FightManager.I.effects.vitalCoreVortexPrefabPool.Spawn<ParticleEffect>();
			vortexParticles.transform.SetParent(null);
			vortexParticles.transform.position = lastVitalCore.tile.GetCenter();
			vortexParticles.transform.localScale = Vector3.one;
			// Clears the handler before despawning, so the pooled instance does not carry this
			// despawn into its next use.
			vortexParticles.onFinish += () =>
			{
				vortexParticles.onFinish = null;
				FightManager.I.effects.vitalCoreVortexPrefabPool.Despawn(vortexParticles);
			};
			vortexParticles.Play();
				
			WorldCamera.I.shaker.Shake(FightManager.I.effects.vitalCoreVortexShake);
			
			// Keeps the core lit through the warm-up and most of the pop phase, ending 0.4 s
			// (scaled) before that phase's planned end.
			lastVitalCore.tile.Glow(LAST_VITAL_CORE_GLOW_COLOR, WARMUP_PHASE_DURATION * slowFactor + (TILE_POP_PHASE_DURATION - 0.4f) * slowFactor, 0, 0.8f);
			
			await Await.Seconds(WARMUP_PHASE_DURATION * slowFactor);

			int i = 0;
			foreach (var entity in entities)
			{
				SoundController.I.PlayOneShot(FightManager.I.effects.finalBlinkOutSound, "Blink Out", popCountAt);
				popCountAt++;

				var record = new DamageRecord(lastVitalCore, entity, death.damageRecord?.ImpactRecord, DamageRecord.DamageFlavor.Pop)
				{
					isDueToCoreDeath = true
				};
				
				// Make absolutely sure no mote drops begin
				var motes = entity.GetComponent<Pickups.MoteDropper>();
				if (motes != null)
				{
					motes.PreventMotesFromDropping();
				}

				// Each step waits for both the part's death and its interval, so a slow Die call
				// lengthens the phase past its planned duration.
				await Task.WhenAll(
					entity.Die(lastVitalCore, false, false, overrideInvulnerable: true, record), 
					WaitSeconds(
						tilePopWaitTime * (i < TILE_POP_INTERVALS.Length ? TILE_POP_INTERVALS[i] : 1f)
					)
				);
				
				i++;
			}

			await Await.Seconds(HOLD_PHASE_DURATION * slowFactor);
			
			lastVitalCore.tile.Glow(LAST_VITAL_CORE_GLOW_COLOR, 0.35f, 0.8f, 0.1f);
			
			await Await.Seconds(SUSPENSE_PHASE_DURATION * slowFactor);
			
			SoundController.I.PlayOneShot(FightManager.I.effects.vitalCoreDeathSound);

			didBigExplosion = true;

			WorldCamera.I.shaker.Shake(FightManager.I.effects.vitalCoreExplosionShake);

			var explosionParticles = FightManager.I.effects.vitalCoreExplosionPrefabPool.Spawn<ParticleEffect>();
			explosionParticles.transform.SetParent(null);
			explosionParticles.transform.position = lastVitalCore.tile.GetCenter();
			explosionParticles.transform.localScale = Vector3.one;
			explosionParticles.onFinish += () =>
			{
				explosionParticles.onFinish = null;
				FightManager.I.effects.vitalCoreExplosionPrefabPool.Despawn(explosionParticles);
			};
			explosionParticles.Play();
			hasCompletedDeathAnimation = true;
		}
		
		/// <summary>
		/// Wraps the delay in a Task so it can be combined with Die in Task.WhenAll.
		/// </summary>
		private async Task WaitSeconds(float seconds)
		{
			await Await.Seconds(seconds);
		}
	}
}
