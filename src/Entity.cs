/*
 * Gives a game object health and block resources and runs its damage, death, resurrection and turn
 * flow, announcing each stage through awaitable callbacks that other code subscribes to. Damage
 * lets onAttacked handlers shrink the incoming amount, takes it from block before health, and
 * calls Die once health is empty. Die marks the entity dead before running onPreDie, onDie and
 * onPostDie in that order. A static set tracks enabled entities, and the team turn methods walk a
 * filtered copy of it, awaiting each entity's turn in sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using FMODUnity;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker
{
	[DisallowMultipleComponent]
	public class Entity : MonoBehaviour, IDamageDealer
	{
		/// <summary>
		/// A disabled or inactive entity counts as not alive even with health left, and didDie
		/// covers the whole time after Die has started.
		/// </summary>
		public virtual bool isAlive => isActiveAndEnabled && !didDie;
		public bool isAvatar => avatar != null;
		public bool isProjectile => projectile != null;
		public Avatar avatar { get; private set; }
		public Projectile projectile { get; private set; }
		
		public EntityTeam team = EntityTeam.BEAST_1;

		public virtual Resource health => _health;
		public virtual Resource block => _block;
		public bool isInvulnerable { get; set; }

		public bool isBeastComponent => isBeastScale || isBeastCore || isBeastBarrier;
		public bool isBeastScale => gameObject.layer == (int)GameLayer.BeastScale;
		public bool isBeastBreakable => gameObject.layer == (int)GameLayer.BeastBreakable;
		public bool isBeastCore => gameObject.layer == (int)GameLayer.BeastCore;
		public bool isBeastBarrier => gameObject.layer == (int)GameLayer.BeastBarrier;
		
		[EventRef]
		public string blockSound;
		
		[EventRef]
		public string damageSound;

		public string damageDealerName => name;

		public AsyncCallback onTurnStart = new AsyncCallback();
		public AsyncCallback onTurnEnd = new AsyncCallback();
		public AsyncCallback<ImpactRecord> onImpacted = new AsyncCallback<ImpactRecord>();
		public AsyncCallback<AttackRecord> onAttacked = new AsyncCallback<AttackRecord>();
		public AsyncCallback<DamageRecord> onDamaged = new AsyncCallback<DamageRecord>();
		public AsyncCallback<DeathRecord> onPreDie = new AsyncCallback<DeathRecord>();
		public AsyncCallback<DeathRecord> onDie = new AsyncCallback<DeathRecord>();
		public AsyncCallback<DeathRecord> onPostDie = new AsyncCallback<DeathRecord>();
		public AsyncCallback onResurrect = new AsyncCallback();
		public bool didFinishDying { get; private set; }
		
		Resource _health = new Resource(0);
		Resource _block = new Resource(0);
		bool didDie;
		
		/// <summary>
		/// Shared by all entities and kept by OnEnable and OnDisable, so it holds only enabled
		/// ones.
		/// </summary>
		public static HashSet<Entity> allEntities = new HashSet<Entity>();

		protected virtual void Awake()
		{
			avatar = GetComponent<Avatar>();
			projectile = GetComponent<Projectile>();
		}

		void OnEnable()
		{
			allEntities.Add(this);
		}

		void OnDisable()
		{
			allEntities.Remove(this);
		}

		public virtual async Task Impact(ImpactRecord impact)
		{
			await onImpacted.Invoke(impact);
		}

		public virtual async Task<DamageRecord> Damage(
			int amount,
			IDamageDealer attacker,
			ImpactRecord impact = null,
			bool ignoreBlock = false,
			DamageRecord.DamageFlavor flavor = DamageRecord.DamageFlavor.Normal
		)
		{
			// Create a new damage resource from the requested amount
			var damage = new Resource(amount);

			// Create an attack record and call any attack signals
			var attackRecord = new AttackRecord(attacker, this, damage, impact);
			// Handlers get the same damage resource this method applies later, so lowering it here
			// shrinks or cancels the hit.
			await onAttacked.Invoke(attackRecord);

			// Nothing to apply if the damage was cancelled or the entity is invulnerable
			if (damage.amount == 0 || isInvulnerable) return null;

			var damageRecord = new DamageRecord(attacker, this, impact, flavor);
			damageRecord.initialHealth = health.amount;
			damageRecord.damageApplied = damage.amount;

			// Block removal
			if (!ignoreBlock)
			{
				// Block absorbs at most the damage: with block 3 and damage 5, blockRemoved is 3
				// and the remaining 2 goes on to health.
				damageRecord.blockRemoved = Mathf.Min(block.amount, damage.amount);
			}
			
			if (damageRecord.blockRemoved > 0 && !string.IsNullOrEmpty(blockSound))
				SoundController.I.PlayOneShot(blockSound);

			// Apply the damage amount to both block and health
			// They each dynamically reduce the amount of damage by how much they can absorb
			await Task.WhenAll(
				damage.Lose(damageRecord.blockRemoved),
				block.Lose(damageRecord.blockRemoved),
				health.Lose(damage.amount));

			if (damage.amount > 0 && !string.IsNullOrEmpty(damageSound))
				SoundController.I.PlayOneShot(damageSound);

			damageRecord.resultHealth = health.amount;
			
			// Invoke damage signal
			await onDamaged.InvokeParallel(damageRecord);

			if (health.isEmpty)
			{
				// fromTouch is true only for a non-null impact that is not area of effect; a null
				// impact gives false.
				await Die(attacker, impact is {isAreaOfEffect:false}, fromDamage: true, damageRecord: damageRecord);
			}

			return damageRecord;
		}

		public virtual async Task Die(
			IDamageDealer attacker,
			bool fromTouch,
			bool fromDamage = false,
			bool overrideInvulnerable = false,
			DamageRecord damageRecord = null
		)		
		{
			// didDie is set before any await, so a second call made by a handler during dying
			// returns at once.
			if (didDie) return;
			if (isInvulnerable && !overrideInvulnerable) return;

			didDie = true;
			
			// Attacked - even if not damage
			if (!fromDamage)
			{
				// Deaths not caused by Damage still raise onAttacked, passing the health resource
				// as the attack amount.
				var attackRecord = new AttackRecord(attacker, this, health, null);
				await onAttacked.Invoke(attackRecord);
			}
			
			await health.LoseAll();
			
			var death = new DeathRecord(attacker, this, fromTouch, damageRecord);
			await onPreDie.Invoke(death);
			await onDie.Invoke(death);
			await onPostDie.Invoke(death);
			// Set only after all three death callbacks complete, so callers can tell a finished
			// death from one in progress.
			didFinishDying = true;
		}

		public virtual async Task Resurrect(int withHealth = 0)
		{
			didDie = false;
			didFinishDying = false;
			
			// Zero means refill to maximum; any other value is passed to SetAmount as is.
			if (withHealth == 0)
				await health.FillToMax();
			else
				await health.SetAmount(withHealth);

			await onResurrect.Invoke();
		}

		/// <summary>
		/// Follows a RedirectEntity one step in either order: if A redirects to B, both IsLinked(A,
		/// B) and IsLinked(B, A) are true.
		/// </summary>
		public static bool IsLinked(Entity entity1, Entity entity2)
		{
			if (entity1 == entity2) return true;
			if (entity1 is RedirectEntity)
				return (entity1 as RedirectEntity).targetEntity == entity2;
			if (entity2 is RedirectEntity)
				return (entity2 as RedirectEntity).targetEntity == entity1;
			return false;
		}

		public static async Task StartTurnForTeam(EntityTeam team)
		{
			// Runs over a copy of the live set, so handlers that enable or disable entities during a
			// turn do not change it mid-loop.
			var entities = allEntities.Where(e => e.team == team).ToList();
			// Each entity's turn is fully awaited before the next starts; HashSet order decides
			// who goes first.
			foreach (var entity in entities) 
				await entity.StartTurn();

		}
		
		public static async Task EndTurnForTeam(EntityTeam team)
		{
			var entities = allEntities.Where(e => e.team == team).ToList();
			foreach (var entity in entities)
				await entity.EndTurn();
		}
		
		protected virtual async Task StartTurn()
		{
			// By default remove any block an entity has at the start of their turn
			if (GameSettings.I.removeBlockAtEndOfTurn)
				await block.LoseAll();
			await onTurnStart.Invoke();
		}

		protected virtual async Task EndTurn()
		{
			await onTurnEnd.Invoke();
		}

		[ContextMenu("Die")]
		async void DebugDie() => await Die(null, false);
		
		[ContextMenu("Damage")]
		async void DebugDamage() => await Damage(1, null);
		
	}
}
