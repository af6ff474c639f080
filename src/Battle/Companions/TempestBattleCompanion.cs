/*
 * Runs a two-shot cannon attack from the top corners of the arena, with projectiles that can kill
 * beast scales on impact. Execute fires the shots one after another: a cannon springs in to the
 * firing spot, a projectile is launched without being awaited, and the cannon slides back and is
 * destroyed. Whether an impact does anything is decided by drawing from chanceDeck, which Awake
 * fills and shuffles. OnEndMove detaches the handlers and destroys the projectile when its
 * movement ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Companions {
	public class TempestBattleCompanion : BattleCompanion, IDamageDealer {
		[SerializeField] private PlayerAbilityProjectile projectileData;
		[SerializeField] private GameObject hitParticles;
		[SerializeField] private GameObject shootParticles;
		[SerializeField] private GameObject cannonPrefab;
		[SerializeField] [EventRef] private string shootSound;
		/// <summary>
		/// Used as a percentage against each drawn card; the default 0.5 rounds to 50.
		/// </summary>
		[Range(0f, 1f)] [SerializeField] private float damageChance = 0.5f;
		[SerializeField] private int damageChanceRandomness = 2;
		[SerializeField] [EventRef] private string hitSound;
		[SerializeField] private float preDelay = 0.2f;
		[SerializeField] private float midDelay = 0.05f;
		[SerializeField] private float postDelay = 2f;
		[SerializeField] private bool isUpgraded;

		public string damageDealerName => name;

		[Header("Cannon Anim")]
		public float startOffset = 400f;
		public float shootTime = 1f;
		public float recoilTimeTime = 1f;

		private VoDeck<int> chanceDeck;
		/// <summary>
		/// Fills the deck with the 21 values 0, 5, 10 and so on up to 100; damageChanceRandomness
		/// goes to the VoDeck constructor as is.
		/// </summary>
		private void Awake() {
			chanceDeck = new VoDeck<int>(damageChanceRandomness);
			for (int i = 0; i <= 100; i += 5) {
				chanceDeck.Add(i);
			}
			chanceDeck.Shuffle();
		}
		public override async Task Execute() {
			isUsed = true;

			Rect bounds = VoSingleton<FightManager>.I.arena.bounds;
			// Only the two top corners are used: bounds.max is top right, and subtracting the
			// width gives top left.
			Vector2[] cornerArr = { bounds.max, bounds.max - Vector2.right * bounds.width };

			await Await.Seconds(preDelay);

			for (int i = 0; i < cornerArr.Length; i += 1) {
				Vector2 ballTargetSpot = Vector2.MoveTowards(cornerArr[i], Vector2.zero, 100f);
				float ballAngle = VoHelp2D.GetAngleDiff(Vector2.zero, ballTargetSpot);
				GameObject cannon = Instantiate(cannonPrefab);
				// The cannon starts at the firing spot minus GetVector(ballAngle, startOffset) and
				// is rotated by ballAngle minus 90 degrees about the z axis.
				Vector2 cannonStartPos = ballTargetSpot - VoHelp2D.GetVector(ballAngle, startOffset);
				cannon.transform.position = cannonStartPos;
				cannon.transform.rotation = Quaternion.AngleAxis(ballAngle - 90f, Vector3.forward);
				Vector2 cannonPos = cannonStartPos;
				await DOTween.To(() => cannonPos, x => {
					cannonPos = x;
					cannon.transform.position = cannonPos;
				}, ballTargetSpot, shootTime).SetEase(Ease.OutElastic).WaitForCompletion();
				Projectile projectileObj = Instantiate(projectileData.prefab);
				projectileObj.speedMultiplier = projectileData.speedMultiplier;
				projectileObj.stepsRemaining = 1000;
				projectileObj.collision.AddModifier(projectileData.collisionModifier);
				projectileObj.transform.position = ballTargetSpot;
				AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(ballAngle, 1f), projectileData));
				projectileObj.onImpact += OnArrowImpact;
				projectileObj.onEndMove += OnEndMove;

				Instantiate(shootParticles).transform.position = ballTargetSpot;
				// Shoot is not awaited, so the cannon retreats while the ball is still moving, and
				// Execute may finish before the projectiles do.
				AsyncUtils.FireAndForget(() => projectileObj.Shoot(null));

				SoundController.I.PlayOneShot(shootSound);

				await DOTween.To(() => cannonPos, x => {
					cannonPos = x;
					cannon.transform.position = cannonPos;
				}, cannonStartPos, shootTime).SetEase(Ease.OutExpo).WaitForCompletion();

				Destroy(cannon);

				await Await.Seconds(midDelay);
			}

			if (isUpgraded) {
				// The upgraded version also adds a very large Wet buildup to the beast after both
				// shots.
				await VoSingleton<FightManager>.I.beast.AddConditionBuildup(BeastConditionType.Wet, 99999);
			}

			TileAfterImage.FadeAllAfterImages();

			await Await.Seconds(postDelay);
		}
		private async Task OnArrowImpact(Projectile projectile, Records.ImpactRecord impact, MovePath movePath) {
			// The impact is skipped when the drawn card is above the percentage: with damageChance
			// 0.5, cards 0 to 50 (11 of 21) pass and 55 to 100 return early.
			if (Mathf.RoundToInt(damageChance * 100) < chanceDeck.Draw()) {
				return;
			}

			SoundController.I.PlayOneShot(hitSound);

			var entityList = impact.hitEntities;
			foreach (Entity entity in entityList) {
				// Only entities flagged as beast scales are killed, and Die runs without being
				// awaited.
				if (entity.isBeastScale) {
					AsyncUtils.FireAndForget(() => entity.Die(null, fromTouch: false));
				}
			}
		}
		private async Task OnEndMove(Projectile projectile, MovePath movePath) {
			projectile.onImpact -= OnArrowImpact;
			projectile.onEndMove -= OnEndMove;
			Destroy(projectile.gameObject);
		}
		/// <summary>
		/// Each entity takes 1 damage, except a vital beast core at health 1 or less, which takes
		/// health minus 1; at health 1 that damage is 0.
		/// </summary>
		private async Task OnAoeOverlapEntities(List<Entity> entities) {
			foreach (Entity entity in entities) {
				int damage = 1;
				if (entity.isBeastCore && VoSingleton<FightManager>.I.beast.vitalEntities.Contains(entity) && entity.health <= 1) {
					damage = entity.health - 1;
				}
				// Damage calls are awaited one at a time, in list order.
				await entity.Damage(damage, this);
			}
		}
	}
}
