/*
 * Plays a pooled particle effect each time the ability runs, placing, rotating and parenting it
 * according to three inspector enums. Execute first resolves an Auto position from the supplied
 * arguments. It then checks each setting against what was actually passed, dropping to a fallback
 * with a warning when the needed object is missing. Only after that does it apply parent, scale,
 * position and rotation. The effect's finish callback returns it to the pool, and Cleanup tells
 * every pooled effect to stop emitting after a one-second wait.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
	/// <summary>
	/// Awake fetches this PrefabPool, so the attribute ensures the pool exists on the same object.
	/// </summary>
	[RequireComponent(typeof(PrefabPool))]
	public class SpawnParticlesEffect : UniversalPlayerAbilityEffect
	{
		//
		//  Enums
		//
		
		public enum ParticleEffectParent
		{
			None,
			Avatar,
			Projectile,
			HitEntity
		}

		public enum ParticleEffectPosition
		{
			/// <summary>
			/// Auto picks Projectile, then Impact, then Avatar, depending on which arguments
			/// Execute receives.
			/// </summary>
			Auto,
			Avatar,
			Projectile,
			/// <summary>
			/// Impact uses the impact record's point, while HitEntity uses the first hit entity's
			/// tile center or, failing that, its transform.
			/// </summary>
			Impact,
			HitEntity
		}

		public enum ParticleEffectRotation
		{
			/// <summary>
			/// None resets to identity rotation. The projectile-direction options subtract 90
			/// degrees from their angle, and AngleOfImpact adds 90 to the normal angle.
			/// </summary>
			None,
			ProjectileMoveDir,
			ProjectileMoveDirPreImpact,
			ProjectileMoveDirPostImpact,
			AngleOfImpact
		}
		
		//
		//  Public Fields
		//
		
		public ParticleEffectPosition position;
		public ParticleEffectRotation rotation;
		public ParticleEffectParent parent;
		
		//
		//  Private Fields
		//
		
		private PrefabPool particleEffectPool;
		
		//
		//  MonoBehaviour
		//
		
		private void Awake()
		{
			// Cached once; Execute, the finish callback and DoLateCleanup all use this pool.
			particleEffectPool = GetComponent<PrefabPool>();
		}
		
		//
		//  Overrides
		//

		protected override async Task Execute(
			PlayerAbilityTrigger trigger,
			Projectile projectile = null,
			ImpactRecord impact = null,
			MovePath path = null,
			AreaOfEffect aoe = null,
			int stepCount = 0
		)
		{
			// The effect is taken from the pool before any validation, so every call spawns one,
			// even when all settings fall back.
			var particleEffect = particleEffectPool.Spawn<ParticleEffect>();
			// Kept so scale can be reset after SetParent, which by default keeps world scale and
			// so rewrites local scale under a scaled parent.
			var size = particleEffectPool.prefab.transform.localScale;
			// Works on local copies so Auto is re-resolved on every call and the inspector values
			// stay as set.
			var effectPosition = position;
			var effectParent = parent;
			var effectRotation = rotation;

			// Auto-set enums
			if (effectPosition == ParticleEffectPosition.Auto)
			{
				// Prefer projectile..
				if(projectile != null)
					effectPosition = ParticleEffectPosition.Projectile;
				// ..but impact if we don't
				else if(impact != null)
					effectPosition = ParticleEffectPosition.Impact;
				// Otherwise just assume the avatar
				else
					effectPosition = ParticleEffectPosition.Avatar;
			}
			
			// Validate inputs
			switch (effectParent)
			{
				// Avatar
				case ParticleEffectParent.Avatar:
					// A missing parent falls back to None for this call only.
					if (FightManager.I.avatar == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"Avatar\" but avatar is null");
						effectParent = ParticleEffectParent.None;
					}
						
					break;
				// Projectile
				case ParticleEffectParent.Projectile:
					if (projectile == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"Projectile\" but projectile is null");
						effectParent = ParticleEffectParent.None;
					}
						
					break;
				// Hit Entity
				case ParticleEffectParent.HitEntity:
					// Both a missing impact and an impact with no hit entities fall back, since
					// parenting reads hitEntities[0].
					if (impact == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"HitEntity\" but impact is null");
						effectParent = ParticleEffectParent.None;
					}
					else if (impact.hitEntities.Count == 0)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"HitEntity\" but no entities were hit");
						effectParent = ParticleEffectParent.None;
					}
						
					break;
			}
			
			// Primary position
			switch (effectPosition)
			{
				// Avatar
				case ParticleEffectPosition.Avatar:
					// Only a warning here: Avatar is already the fallback of the other position
					// cases, so there is nothing further to fall back to.
					if (FightManager.I.avatar == null)
						Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"Avatar\" but avatar is null");
						
					break;
				// Projectile
				case ParticleEffectPosition.Projectile:
					if (projectile == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"Projectile\" but projectile is null");
						// Position has no None value, so a missing source falls back to the
						// avatar's position.
						effectPosition = ParticleEffectPosition.Avatar;
					}
						
					break;
				// Impact position
				case ParticleEffectPosition.Impact:
					if (impact == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"Impact\" but impact is null");
						effectPosition = ParticleEffectPosition.Avatar;
					}
						
					break;
				// Hit Entity
				case ParticleEffectPosition.HitEntity:
					// HitEntity needs both an impact and at least one hit entity, since placement
					// reads hitEntities[0].
					if (impact == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"HitEntity\" but impact is null");
						effectPosition = ParticleEffectPosition.Avatar;
					}
					else if (impact.hitEntities.Count == 0)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"HitEntity\" but no entities were hit");
						effectPosition = ParticleEffectPosition.Avatar;
					}
						
					break;
			}

			// Rotation
			switch (effectRotation)
			{
				// Projectile Move Dir
				case ParticleEffectRotation.ProjectileMoveDir:
					if (projectile == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"ProjectileMoveDir\" but projectile is null");
						// Falls back to None for this call only.
						effectRotation = ParticleEffectRotation.None;
					}
						
					break;
				// Pre Impact Angle
				case ParticleEffectRotation.ProjectileMoveDirPreImpact:
					// Both impact-angle options read from the impact record, so they need one even
					// when a projectile is present.
					if (impact == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"ProjectileMoveDirPreImpact\" but impact is null");
						effectRotation = ParticleEffectRotation.None;
					}
						
					break;
				// Post Impact Angle
				case ParticleEffectRotation.ProjectileMoveDirPostImpact:
					if (impact == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"ProjectileMoveDirPostImpact\" but impact is null");
						effectRotation = ParticleEffectRotation.None;
					}
						
					break;
				// Angle Of Impact
				case ParticleEffectRotation.AngleOfImpact:
					if (impact == null)
					{
						Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"AngleOfImpact\" but impact is null");
						effectRotation = ParticleEffectRotation.None;
					}
						
					break;
			}
			
			// Parent OnHit
			switch (effectParent)
			{
				// Avatar
				case ParticleEffectParent.Avatar:
					// Each case runs only if validation left it in place, so the object it
					// references was checked non-null above.
					particleEffect.transform.SetParent(FightManager.I.avatar.transform);
					break;
				// Projectile
				case ParticleEffectParent.Projectile:
					particleEffect.transform.SetParent(projectile.transform);
					break;
				// Hit Entity
				case ParticleEffectParent.HitEntity:
					particleEffect.transform.SetParent(impact.hitEntities[0].transform);
					break;
				default:
					// Also covers None and any parent setting dropped above, detaching a pooled
					// instance that was parented on an earlier call.
					particleEffect.transform.SetParent(null);
					break;
			}
			
			// Size OnHit
			particleEffect.transform.localScale = size;
			
			// Set position OnHit
			switch (effectPosition)
			{
				// Avatar
				case ParticleEffectPosition.Avatar:
					particleEffect.transform.position = FightManager.I.avatar.transform.position;
					break;
				// Projectile
				case ParticleEffectPosition.Projectile:
					particleEffect.transform.position = projectile.transform.position;
					break;
				// Impact
				case ParticleEffectPosition.Impact:
					particleEffect.transform.position = impact.pos;
					break;
				// Hit Entity
				case ParticleEffectPosition.HitEntity:
				{
					// Tiles are placed at their center rather than their transform origin; other
					// entities use their transform position.
					var tile = impact.hitEntities[0].GetComponent<Tile>();

					if (tile != null)
						particleEffect.transform.position = tile.GetCenter();
					else
						particleEffect.transform.position = impact.hitEntities[0].transform.position;
					break;
				}
			}
			
			// Set rotation OnHit
			switch (effectRotation)
			{
				// Projectile Move Dir
				case ParticleEffectRotation.ProjectileMoveDir:
					// Example: if GetAngle returns 90 for the move direction, the effect's z
					// rotation becomes 0.
					particleEffect.transform.eulerAngles = new Vector3(0, 0, VoHelp2D.GetAngle(projectile.moveDir) - 90);
					break;
				// Pre Impact Angle
				case ParticleEffectRotation.ProjectileMoveDirPreImpact:
					particleEffect.transform.eulerAngles = new Vector3(0, 0, impact.preImpactAngle - 90f);
					break;
				// Post Impact Angle
				case ParticleEffectRotation.ProjectileMoveDirPostImpact:
					particleEffect.transform.eulerAngles = new Vector3(0, 0, impact.postImpactAngle - 90f);
					break;
				// Angle Of Impact
				case ParticleEffectRotation.AngleOfImpact:
					particleEffect.transform.eulerAngles = new Vector3(0, 0, impact.normalAngle + 90);
					break;
				// None
				default:
					// Also catches the None fallbacks from validation, and clears any rotation
					// left on a reused pooled instance.
					particleEffect.transform.rotation = Quaternion.identity;
					break;
			}
			
			// Registered on every spawn. The handler first clears onFinish so callbacks do not
			// accumulate on a reused instance.
			particleEffect.onFinish += () =>
			{
				particleEffect.onFinish = null;

				// If the pool reference is gone, the effect is destroyed instead of despawned.
				if (particleEffectPool != null)
					particleEffectPool.Despawn(particleEffect);
				else
					Destroy(particleEffect.gameObject);
			};
			
			// Play is called only after parent, scale, position and rotation are set, so the
			// effect starts in place.
			particleEffect.Play();
		}

		public override void Cleanup()
		{
			// Base cleanup runs first. The delayed stop is started without awaiting, so Cleanup
			// returns immediately.
			base.Cleanup();
			
			DoLateCleanup();
		}
		
		/// <summary>
		/// async void: exceptions from the wait go to AsyncUtils.HandleException, after which the
		/// stop loop still runs.
		/// </summary>
		private async void DoLateCleanup()
		{
			try
			{
				await AsyncUtils.WaitForSeconds(1);
			}
			catch (System.Exception e)
			{
				AsyncUtils.HandleException(e);
			}

			// Stops emission on every ParticleEffect the pool reports, one second after Cleanup
			// was called.
			foreach (var p in particleEffectPool.GetAll<ParticleEffect>())
			{
				p.StopEmitting();
			}
		}
	}
}
