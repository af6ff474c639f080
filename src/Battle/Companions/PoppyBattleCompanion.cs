/*
 * Fires a ring of projectiles from just inside the arena border when the companion is used.
 * Execute spaces projectileCount shot angles evenly around the origin, finds where each angle's
 * ray meets the arena rectangle, spawns a projectile there and collects each Shoot task. It then
 * waits for all of those tasks before returning. Each projectile plays the hit sound on impact
 * through OnBounce, and OnEndMove detaches both handlers once its movement ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player.Ability;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Random = UnityEngine.Random;

namespace BeastBreaker.Battle.Companions {
	public class PoppyBattleCompanion : BattleCompanion {
		[SerializeField] private PlayerAbilityProjectile projectileData;
		[SerializeField] private GameObject landParticles;
		[SerializeField] private int throwSteps = 50;
		[SerializeField] private int projectileCount = 10;
		[SerializeField] [EventRef] private string shootSound;
		[SerializeField] private float preDelay = 0.2f;
		[SerializeField] private float midDelay = 0.05f;
		[SerializeField] [EventRef] private string hitSound;
		public override async Task Execute() {
			isUsed = true;

			// Corners come from the rectangle so that the four edges below run around it in order:
			// bottom, right, top, left.
			Rect bounds = VoSingleton<FightManager>.I.arena.bounds;
			Vector2 arenaBottomLeft = bounds.min;
			Vector2 arenaBottomRight = bounds.min + Vector2.right * bounds.width;
			Vector2 arenaTopRight = bounds.max;
			Vector2 arenaTopLeft = bounds.max - Vector2.right * bounds.width;

			var arenaEdges = new (Vector2 edge1, Vector2 edge2)[] {
				(arenaBottomLeft, arenaBottomRight),
				(arenaBottomRight, arenaTopRight),
				(arenaTopRight, arenaTopLeft),
				(arenaTopLeft, arenaBottomLeft),
			};

			await Await.Seconds(preDelay);

			var taskList = new List<Task>();

			// With the default 10 projectiles the gap is 36 degrees, giving shot angles 0, 36, 72
			// and so on up to 324.
			float projectileGap = 360f / projectileCount;
			for (int i = 0; i < projectileCount; i += 1) {
				// The ray is made very long so it reaches past the arena border; edges for which
				// no intersection comes back are skipped.
				Vector2 idealRay = VoHelp2D.GetVector(i * projectileGap, 100_000f);
				for (int e = 0; e < 4; e += 1) {
					Vector2? intersection = VoHelp2D.GetLineIntersection(Vector2.zero, idealRay, arenaEdges[e].edge1, arenaEdges[e].edge2);
					if (!intersection.HasValue) {
						continue;
					}

					Projectile projectileObj = Instantiate(projectileData.prefab);
					projectileObj.speedMultiplier = projectileData.speedMultiplier;
					projectileObj.stepsRemaining = throwSteps;
					// The spawn point sits 100 units in from the border, toward the origin, and
					// the aim adds up to 10 degrees of random spread either way.
					projectileObj.transform.position = Vector2.MoveTowards(intersection.Value, Vector2.zero, 100f);
					float shootAngle = VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position);
					shootAngle += Random.Range(-10f, 10f);
					AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(shootAngle, 1f), projectileData));
					projectileObj.onImpact += OnBounce;
					projectileObj.onEndMove += OnEndMove;
					// Shoot tasks are gathered so Execute can await every projectile at the end
					// instead of returning while they are still moving.
					taskList.Add(projectileObj.Shoot(null));

					SoundController.I.PlayOneShot(shootSound);

					await Await.Seconds(midDelay);

					// Only the first edge that yields an intersection spawns a projectile, so each
					// angle gives at most one shot.
					break;
				}
			}

			TileAfterImage.FadeAllAfterImages();
			await Task.WhenAll(taskList);
		}
		private async Task OnBounce(Projectile projectile, Records.ImpactRecord impact, MovePath movePath) {
			SoundController.I.PlayOneShot(hitSound);
		}
		private async Task OnEndMove(Projectile projectile, MovePath movePath) {
			projectile.onImpact -= OnBounce;
			projectile.onEndMove -= OnEndMove;
		}
	}
}
