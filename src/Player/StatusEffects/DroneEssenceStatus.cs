/*
 * While active, puts the avatar in a hovering armored form and answers each essence application by
 * firing a piercing projectile from the impact point. StartListeners subscribes OnApplyEssence and
 * sets the animator's armor flag and hover value, and StopListeners undoes both. Each spawned
 * projectile carries OnPierce, which damages every entity it hits, and OnEndMove, which unhooks
 * both handlers and destroys the projectile. OnRemoved leaves particles and a sound at the
 * avatar's position.
 */
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.StatusEffects
{
	public class DroneEssenceStatus : StatusEffect
	{
		private static readonly int Hover = Animator.StringToHash("Hovering");
		private static readonly int CinnabarArmor = Animator.StringToHash("InCinnabarArmor");

		public GameObject deactivateParticles;
		
		[FMODUnity.EventRef]
		public string shootSound;
		[FMODUnity.EventRef]
		public string deactivateSound;

		/// <summary>
		/// Step count given to every projectile spawned here; on each impact, OnPierce deals
		/// damagePerStep to every hit entity.
		/// </summary>
		public int steps = 400;
		public int damagePerStep = 1;
		public PlayerAbilityProjectile projectileData;
		
		protected override void StartListeners()
		{
			avatar.onApplyEssence += OnApplyEssence;
			avatar.view.animator.SetBool(CinnabarArmor,true);
			avatar.view.animator.SetFloat(Hover, 1);
		}

		protected override void StopListeners()
		{
			avatar.onApplyEssence -= OnApplyEssence;
			avatar.view.animator.SetBool(CinnabarArmor,false);
			avatar.view.animator.SetFloat(Hover, 0);
		}

		public override void OnRemoved()
		{
			Instantiate(deactivateParticles).transform.position = avatar.transform.position;

			SoundController.I.PlayOneShot(deactivateSound);
		}

		private void OnApplyEssence(ImpactRecord impact)
		{
			Projectile proj = Instantiate(projectileData.prefab);
			proj.speedMultiplier = projectileData.speedMultiplier;
			proj.stepsRemaining = steps;
			proj.collision.AddModifier(projectileData.collisionModifier);
			proj.transform.position = impact.pos;
            // Aiming starts without being awaited here, and the shot is then queued on the avatar
            // through AddShootTask.
            AsyncUtils.FireAndForget(() => proj.Aim(impact.preImpactDir, projectileData));
			SoundController.I.PlayOneShot(shootSound);

			proj.onImpact += OnPierce;
			proj.onEndMove += OnEndMove;
			
			avatar.AddShootTask(proj.Shoot(avatar.entity));
		}

        private async Task OnPierce(Projectile projectile,ImpactRecord impact,MovePath movePath)
        {
			foreach (Entity entity in impact.hitEntities)
			{
				await entity.Damage(damagePerStep, avatar.entity, impact,false);
			}
		}
		
		/// <summary>
		/// Both handlers are removed before the projectile's object is destroyed, so this status
		/// keeps no subscriptions on it.
		/// </summary>
		private async Task OnEndMove(Projectile projectile,MovePath movePath)
        {
			projectile.onImpact -= OnPierce;
			projectile.onEndMove -= OnEndMove;
			Destroy(projectile.gameObject);
		}
	}
}
