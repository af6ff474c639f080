/*
 * Handles a beast core's death across the entity's pre-die, die and post-die callbacks, which are
 * subscribed only while the core is enabled. A vital core that dies after the beast itself is no
 * longer alive claims the beast's death. It clears older motes, warns the fight manager, plays the
 * death animation, and later collects the remaining motes. Any other directly killed core pops and
 * explodes, and once no sibling core remains it kills every living part on its bone and linked
 * bones. The isResponsibleForBeastDeath flag set in pre-die decides which path the later stages
 * take.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using BeastBreaker.Rendering;
using UnityEngine;
using UnityAsync;
using Galnefen;

namespace BeastBreaker.Beasts.Parts {
	public class BeastCore : BeastBreakable, IDamageDealer {

		public string damageDealerName {
			get { return "BeastCore"; }
		}

		public BeastBone bone { get; private set; }
		private bool isResponsibleForBeastDeath;

		protected override GameLayer layer {
			get { return GameLayer.BeastCore; }
		}

		protected override string tag {
			get { return "BeastCore"; }
		}

		/// <summary>
		/// Counts only other cores under the same bone, so a bone holding a single core always
		/// yields false here.
		/// </summary>
		private bool areSiblingCoresAlive {
			get { return bone.GetComponentsInChildren<BeastCore>().Any(c => c != this && c.entity.isAlive); }
		}

		protected override void Awake() {
			base.Awake();
			bone = GetComponentInParent<BeastBone>();
			isResponsibleForBeastDeath = false;
			beast.allCores.Add(this);
			if (bone == null) {
				Debug.LogError("ERROR: BeastCore requires a bone parent!", this);
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			entity.onPreDie += OnPreDie;
			entity.onDie += OnDie;
			entity.onPostDie += OnPostDie;
			entity.onImpacted += OnImpacted;
		}

		protected override void OnDisable() {
			base.OnDisable();
			entity.onPreDie -= OnPreDie;
			entity.onDie -= OnDie;
			entity.onPostDie -= OnPostDie;
			entity.onImpacted -= OnImpacted;
		}

		private async Task OnImpacted(ImpactRecord record) {
			SoundController.I.PlayOneShot(FightManager.I.effects.coreImpactSound);
		}

		public async Task OnPreDie(DeathRecord death) {
			// Claims the death only when no death animation has begun, so a second vital core
			// dying in the same kill does not replay it.
			if (tile.data.isVital && !beast.isAlive && !beast.deathEffect.hasBegunDeathAnimation) {
				isResponsibleForBeastDeath = true;

				// Motes flagged as just spawned are kept; all older pickups are destroyed before
				// the death sequence.
				foreach (MotePickup motePickup in FindObjectsOfType<MotePickup>()) {
					if (!motePickup.wasJustSpawned) {
						Destroy(motePickup.gameObject);
					}
				}

				await FightManager.I.OnBeastAboutToDie();

				await beast.deathEffect.PlayDeathAnimation(this, death);
			} else if (death.damageRecord == null || !death.damageRecord.isDueToCoreDeath) {
				if (death.damageRecord != null) {
					death.damageRecord.flavor = DamageRecord.DamageFlavor.Pop;
				}
				SoundController.I.PlayOneShot(FightManager.I.effects.corePreDeathSound);

				ParticleEffect vortexParticles = FightManager.I.effects.coreVortexPrefabPool.Spawn<ParticleEffect>();
				vortexParticles.transform.SetParent(null);
				vortexParticles.transform.position = tile.GetCenter();
				vortexParticles.transform.localScale = Vector3.one;
				// Clears onFinish before despawning, so the pooled effect does not carry this
				// callback into its next spawn.
				vortexParticles.onFinish += () => {
					vortexParticles.onFinish = null;
					FightManager.I.effects.coreVortexPrefabPool.Despawn(vortexParticles);
				};
				vortexParticles.Play();
				await Await.Seconds(1);
			}
		}

		public async Task OnDie(DeathRecord death) {
			// Same test as in pre-die plus the flag, so chain-killed cores and the core that
			// claimed the beast's death do not explode.
			if (!isResponsibleForBeastDeath && (death.damageRecord == null || !death.damageRecord.isDueToCoreDeath)) {
				await Await.Seconds(0.05f); // Otherwise, sometimes the player can get hit by two chains

				SoundController.I.PlayOneShot(FightManager.I.effects.coreDeathSound);
				WorldCamera.I.shaker.Shake(FightManager.I.effects.coreExplosionShake, 1f);

				ParticleEffect explosionParticles = FightManager.I.effects.coreExplosionPrefabPool.Spawn<ParticleEffect>();
				explosionParticles.transform.SetParent(null);
				explosionParticles.transform.position = tile.GetCenter();
				explosionParticles.transform.localScale = Vector3.one;
				explosionParticles.onFinish += () => {
					explosionParticles.onFinish = null;
					FightManager.I.effects.coreExplosionPrefabPool.Despawn(explosionParticles);
				};
				explosionParticles.Play();

				// Explode other bones on core pop!!
				if (!areSiblingCoresAlive) {
					List<Entity> allBeastParts = new List<Entity>();
					allBeastParts.AddRange(bone.GetComponentsInChildren<BeastPart>().Select(x => x.entity));
					foreach (BeastBone linkedBone in bone.linkedBones) {
						allBeastParts.AddRange(linkedBone.GetComponentsInChildren<BeastPart>().Select(x => x.entity));
					}
					allBeastParts = allBeastParts.Where(x => x.isAlive).ToList();

					List<Task> tasks = new List<Task>();
					// Every chained death shares one impact at this tile's center, with all
					// vectors zero.
					ImpactRecord impactRecord = new ImpactRecord(null, tile.GetCenter(), Vector2.zero, Vector2.zero, Vector2.zero, 0, false, false, true);
					foreach (Entity entity in allBeastParts) {
						DamageRecord damageRecord = new DamageRecord(this, entity, impactRecord, DamageRecord.DamageFlavor.PowerfulAreaOfEffect);
						// This mark keeps chained cores from popping, exploding and chaining again
						// when their own callbacks run.
						damageRecord.isDueToCoreDeath = true;
						tasks.Add(entity.Die(this, false, false, true, damageRecord));
					}
					await Task.WhenAll(tasks.ToArray());
				}
			} else if (isResponsibleForBeastDeath) {
				// Reached only by the core that claimed the beast's death; mote collection is
				// started without being awaited.
				FightManager.I.avatar.projectile.Stop();
				CollectMotesAfterDeath();
			}
		}

		private bool HasFinishedDying() {
			return entity.didFinishDying;
		}

		/// <summary>
		/// Waits until the entity reports it has finished dying, then half a second more, then has
		/// the avatar pick up every remaining mote at once.
		/// </summary>
		private async void CollectMotesAfterDeath() {
			await AsyncUtils.WaitUntil(HasFinishedDying);
			await Await.Seconds(0.5f);

			List<Task> tasks = new List<Task>();
			foreach (MotePickup motePickup in FindObjectsOfType<MotePickup>()) {
				tasks.Add(motePickup.PickUp(FightManager.I.avatar.entity));
			}
			await Task.WhenAll(tasks);
		}

		public async Task OnPostDie(DeathRecord death) {
			// The bone dies with its last living core, or with the core that killed the beast,
			// which then holds two extra seconds before the beast is notified.
			if (!areSiblingCoresAlive || isResponsibleForBeastDeath) {
				await bone.Die(death);

				if (isResponsibleForBeastDeath) {
					await Await.Seconds(2f);
				}
			}
			if (beast != null) {
				await beast.OnCoreDie(this, death);
			}
		}

		/// <summary>
		/// Regenerates the bone first, then resurrects the entity without waiting for it to finish.
		/// </summary>
		public void OnRegenerate() {
			bone.Regenerate();
			AsyncUtils.FireAndForget(() => entity.Resurrect(0));
		}
	}
}
