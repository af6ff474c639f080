/*
 * Chooses shark attacks from the avatar's area and which core parts live, then turns the plan into
 * flips, an animation, a regenerated scale and an attack trigger on that scale. PlanTurn must run
 * before SetupTurn, which reads plan. Damaging the scale opens the attack, grants the avatar a
 * bonus that depends on the selected weapon, and removes the trigger. Any remaining triggers are
 * cleared when the turn resolves or when the shark becomes stunned.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Animation;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using BeastBreaker.Visual;
using Object = UnityEngine.Object;
using static Vodeo.AsyncUtils;

namespace BeastBreaker.Beasts.Brains
{
	public class RiggedSharkBrain : BeastBrain
	{
		public FlipConstraint flipConstraint;
		
		[RequireReference]
		public TileData dorsalScale1;
		[RequireReference]
		public TileData coreBody1;
		[RequireReference]
		public TileData tailScale1;
		[RequireReference]
		public TileData coreTail;
		[RequireReference]
		public TileData dorsalScale2;
		[RequireReference]
		public TileData coreBody2;
		
		[RequireReference]
		public TooltipData actionsTooltipData;
		[RequireReference]
		public TooltipData chargeTooltipData;

		/// <summary>
		/// Uses the same weapon test as GiveTriggerBonus, so the tooltip matches the reward that is
		/// actually granted.
		/// </summary>
		private TooltipData tooltipData
		{
			get
			{
				return avatarHasActions ? actionsTooltipData : chargeTooltipData;
			}
		}
		
		/// <summary>
		/// The Basic or Sword weapon earns an action, and any other weapon earns charge.
		/// </summary>
		bool avatarHasActions
		{
			get
			{
				return GlobalGameData.I.avatarData.equipment.selectedWeapon == Data.WeaponType.Basic ||
				       GlobalGameData.I.avatarData.equipment.selectedWeapon == Data.WeaponType.Sword;
			}
		}

		public override async Task PlanTurn()
		{
			
			// Each area's attack needs its own core part alive, otherwise Cross Attack is used.
			// Tail Strike covers the north, east and west positions that are not center or south.
			if (IsAvatarInArea(ArenaArea.CenterOfArena))
			{
				if (IsBeastPartAlive(coreBody2))
					plan = "Center Snaps";
				else
					plan = "Cross Attack";
			}
			else if (IsAvatarInArea(ArenaArea.SouthQuadrant))
			{
				if (IsBeastPartAlive(coreBody1))
					plan = "Corner Bite";
				else
					plan = "Cross Attack";
			}
			else if (IsBeastPartAlive(coreTail))
				plan = "Tail Strike";
			else
				plan = "Cross Attack";
		}

		public override async Task SetupTurn()
		{
			// Flips are reset at every setup so only the chosen branch sets them.
			flipConstraint.data.flipHorizontally = false;
			flipConstraint.data.flipVertically = false;
			
			if(plan is "Corner Bite")
			{
				if(IsAvatarInArea(ArenaArea.EastQuadrant))
				{
					flipConstraint.data.flipHorizontally = true;
				}

				beast.animator.SetTrigger("Play Corner Bite");

				// The scale is regenerated only while its core part lives, but the trigger is
				// added either way.
				if(IsBeastPartAlive(coreBody1))
				{
					await RegenerateBeastPart(dorsalScale1);
				}
				
				// The trigger removes itself after firing, so the bonus is granted at most once
				// per trigger.
				AddAttackTrigger(dorsalScale1,
					async () =>
					{
						beast.animator.SetTrigger("Open Corner Bite");
						GiveTriggerBonus();
						RemoveTrigger(dorsalScale1);
					},
					tooltipData,
					TriggerCondition.OnDamage,
					true);
			}
			else if(plan is "Center Snaps")
			{
				beast.animator.SetTrigger("Play Center Snaps");

				if(IsBeastPartAlive(coreBody2))
				{
					await RegenerateBeastPart(dorsalScale2);
				}
				
				AddAttackTrigger(dorsalScale2,
					async () =>
					{
						// Center Snaps reuses the Open Corner Bite animation, mirrored vertically.
						flipConstraint.data.flipVertically = true;
						beast.animator.SetTrigger("Open Corner Bite");
						GiveTriggerBonus();
						RemoveTrigger(dorsalScale2);
					},
					tooltipData,
					TriggerCondition.OnDamage,
					true);
			}
			else if(plan is "Tail Strike")
			{
				if(IsAvatarInArea(ArenaArea.WestQuadrant))
				{
					flipConstraint.data.flipHorizontally = true;
				}

				beast.animator.SetTrigger("Play Tail Strike");

				if(IsBeastPartAlive(coreTail))
				{
					await RegenerateBeastPart(tailScale1);
				}
				
				AddAttackTrigger(tailScale1,
					async () =>
					{
						beast.animator.SetTrigger("Open Tail Strike");
						GiveTriggerBonus();
						RemoveTrigger(tailScale1);
					},
					tooltipData,
					TriggerCondition.OnDamage,
					true);
			}
			else
			{
				// Cross Attack flips vertically only when the avatar is in both the west and north
				// quadrants; everywhere else it flips horizontally.
				if(IsAvatarInArea(ArenaArea.WestQuadrant) && IsAvatarInArea(ArenaArea.NorthQuadrant))
				{
					flipConstraint.data.flipVertically = true;
				}
				else
				{
					flipConstraint.data.flipHorizontally = true;
				}

				beast.animator.SetTrigger("Play Cross Attack");
			}
		}

		/// <summary>
		/// Shows a stamp at the avatar's position, kept within the arena bounds, and grants either
		/// 1 action or 15 charge; the gain is not awaited.
		/// </summary>
		void GiveTriggerBonus()
		{
			if(avatarHasActions)
			{
				SingletonManager<VoStampManager>.I.Stamp("+1 Action!", UnityEngine.Color.yellow,
					FightManager.I.avatar.transform.position,
					VisualSettings.I.genericStamp,
					restrictBounds: FightManager.I.arena.bounds);
				FireAndForget(() => FightManager.I.avatar.actions.Gain(1));
			}
			else
			{
				SingletonManager<VoStampManager>.I.Stamp("+15 Charge!", UnityEngine.Color.cyan,
					FightManager.I.avatar.transform.position,
					VisualSettings.I.genericStamp,
					restrictBounds: FightManager.I.arena.bounds);
				FireAndForget(() => FightManager.I.avatar.charge.Gain(15));
			}
		}
		
		public override async Task ResolveTurn()
		{
			// Clears scales that were not hit, so they stop offering a bonus after the turn.
			RemoveAllTriggers();
		}

		protected override void OnGainCondition(BeastCondition condition)
		{
			// A stun clears the triggers at once, so hits on a stunned shark's scales give no
			// bonus.
			if (condition is StunCondition)
			{
				RemoveAllTriggers();
			}
		}
		
		public override void Unflip()
		{
			Debug.Log("Shark unflip!");
			flipConstraint.data.flipHorizontally = false;
			flipConstraint.data.flipVertically = false;
		}

		/// <summary>
		/// Each removal is guarded by HasTrigger because a trigger may already have removed itself
		/// after firing.
		/// </summary>
		void RemoveAllTriggers()
		{
			if(HasTrigger(dorsalScale1)) RemoveTrigger(dorsalScale1);
			if(HasTrigger(dorsalScale2)) RemoveTrigger(dorsalScale2);
			if(HasTrigger(tailScale1)) RemoveTrigger(tailScale1);
		}
	}
}
