/*
 * Runs one combatant in a fight: it builds resources and stats when it joins, then carries a
 * readied ability through aiming, shooting and pushing clear of overlaps. It also manages status
 * effects, consumables, companions and the essence attached to it. JoinFight must run before the
 * resources, stats or loadout are used, and LeaveFight undoes its event subscriptions. Each step
 * of an ability awaits an AsyncCallback, so other code can hook into the sequence and hold it up.
 * Entity events (attacked, damaged, died, healed) feed the handlers at the bottom, which show
 * stamps, shake the camera or end the fight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using DG.Tweening;
using UnityEngine;
using UnityAsync;
using Galnefen;
using Galnefen.AssetManagement;

namespace BeastBreaker.Player
{
    [SelectionBase]
    [RequireComponent(typeof(AvatarView))]
    [RequireComponent(typeof(Projectile))]
    [RequireComponent(typeof(Entity))]
    public class Avatar : AddressableMonoBehaviour
    {
        /// <summary>
        /// Shared by every instance: OnEnable adds the avatar and OnDisable removes it, so the list
        /// holds only enabled avatars.
        /// </summary>
        public static List<Avatar> allAvatars = new List<Avatar>();

        /// <summary>
        /// Phase changes in two places only: ResolveTurn sets RESOLVING_INPUT and then IDLE, and
        /// LeaveOverlap sets RESOLVING_OVERLAP and afterwards restores the previous value.
        /// </summary>
        public enum Phase
        {
            IDLE,
            AIMING,
            RESOLVING_INPUT,
            RESOLVING_OVERLAP
        }


        [Header("Gameplay")]
        public int startingHealth = 3;
        public int startingActions = 2;
        public int startingAmmo = 3;
        public int startMaxCharge = 50;
        public int startingPickupRadius = 1;
        /// <summary>
        /// Read once in Awake when the deck is built, so later changes do not reach the existing
        /// chanceDeck.
        /// </summary>
        public int chanceRandomness = 2;
        public float drawWeaponTime = 0.75f;
        public float introAnimDuration = 1f;
        public Ease introAnimEase = Ease.Linear;

        [Header("Polish")]
        public ShakeDefinition damageShake;
        public ShakeDefinition blockedShake;
        public IndicatorView indicatorView;
        
        // Asynchronous callbacks for ability procedures. Add external awaits to them to hook 
        public AsyncCallback<PlayerAbility> onAbilityReady = new AsyncCallback<PlayerAbility>();
        public AsyncCallback<PlayerAbility> onAbilityStart = new AsyncCallback<PlayerAbility>();
        public AsyncCallback<PlayerAbility> onAbilityEnd = new AsyncCallback<PlayerAbility>();
        public AsyncCallback<PlayerAbility> onAbilityUnready = new AsyncCallback<PlayerAbility>();
        /// <summary>
        /// onProjectileLoaded, onApplyEssence and onAbilityUnready are awaited by their callers, so
        /// a slow listener delays the whole sequence.
        /// </summary>
        public AsyncCallback<Projectile> onProjectileLoaded = new AsyncCallback<Projectile>();
        public AsyncCallback<ImpactRecord> onApplyEssence = new AsyncCallback<ImpactRecord>();
        /// <summary>
        /// Raised only when LeaveOverlap finds an overlap on entry; if nothing overlaps, neither
        /// the start nor the stop hook fires.
        /// </summary>
        public AsyncCallback onLeaveOverlapStart = new AsyncCallback();
        public AsyncCallback onLeaveOverlapStop = new AsyncCallback();
        public AsyncCallback<Vector2> onAimingStart = new AsyncCallback<Vector2>();
        /// <summary>
        /// Fired both by StopAiming and at the end of ResolveShoot, so listeners may see it once
        /// per aim and again once per shot.
        /// </summary>
        public AsyncCallback onAimingStop = new AsyncCallback();
        public AsyncCallback<StatusEffect> onStatusEffectAdded = new AsyncCallback<StatusEffect>();
        public AsyncCallback<StatusEffect> onStatusEffectRemoved = new AsyncCallback<StatusEffect>();
        public AsyncCallback<Consumable> onConsumableAdded = new AsyncCallback<Consumable>();
        public AsyncCallback<Consumable> onConsumableRemoved = new AsyncCallback<Consumable>();
        public AsyncCallback onTurnBegin = new AsyncCallback();


        /// <summary>
        /// The attribute serializes the auto-property's backing field. Having no setter keeps the
        /// list instance fixed while its contents still change.
        /// </summary>
        [field: SerializeField]
        public List<Consumable> consumables { get; } = new List<Consumable>();

        /// <summary>
        /// JoinFight resets this to the avatar's own Projectile. The aiming, shooting and
        /// collision-modifier loops all walk this list, so a projectile added after ReadyAbility
        /// does not get the ability's modifier.
        /// </summary>
        public List<Projectile> loadedProjectiles = new List<Projectile>();
        public readonly List<BattleCompanion> companions = new List<BattleCompanion>();
        private readonly List<StatusEffect> statusEffects = new List<StatusEffect>();
        /// <summary>
        /// Cleared at the start of each ResolveShoot. AddShootTask lets code running during a shot
        /// append more tasks for the same wait loop.
        /// </summary>
        private readonly List<Task> shootTasks = new List<Task>();

        public WeaponViewController weapon { get; set; }

        public Entity entity { get; private set; }
        public Projectile projectile { get; private set; }
        [Header("Runtime")]
        public float projectileSpread;
        public AvatarView view { get; private set; }
        public PickupCollector pickupCollector { get; private set; }
        public Essence essence { get; private set; }
        public Resource actions { get; private set; }
        public Resource ammo { get; private set; }
        public Resource charge { get; private set; }
        public Resource chargePerTurn { get; private set; }
        public PlayerStat damage { get; private set; }
        public PlayerStat avatarSteps { get; private set; }
        public PlayerStat projectileSteps { get; private set; }
        public PlayerStat essenceActivations { get; private set; }
        public PlayerStat pickupRadius { get; private set; }
        public int currentEssenceActivations { get; set; } // How many times essence has activated this ability play
        public Vector2 leaveOverlapDir { get; private set; } // Direction in which avatar is moving to escape from collision overlap
        public Phase phase { get; private set; }
        public PlayerAbility readiedAbility { get; private set; }

        public event Action<Essence> onEssenceChanged;
        
        public bool isAlive => entity.isAlive;
        public bool isResolvingAbility => phase == Phase.RESOLVING_INPUT;
        public bool isLeavingOverlap => phase == Phase.RESOLVING_OVERLAP;
        public bool isResolvingTurn { get; private set; }
        public bool isAiming { get; private set; }
        public bool isDazed { get; set; }
        public VoDeck<int> chanceDeck { get; set; }

        /// <summary>
        /// The cap of three is checked only by callers of this property, because AddConsumable
        /// itself adds without checking it.
        /// </summary>
        public bool hasRoomForConsumables => consumables.Count < 3;
        
        /// <summary>
        /// PickupCollector is not among the required components, so pickupCollector can be null
        /// here.
        /// </summary>
        private void Awake()
        {
            entity = GetComponent<Entity>();
            projectile = GetComponent<Projectile>();
            view = GetComponent<AvatarView>();
            pickupCollector = GetComponent<PickupCollector>();

            chanceDeck = new VoDeck<int>(chanceRandomness);
            // Fills the deck with 21 values, 0, 5, 10 and so on up to 100, before shuffling.
            for (int i = 0; i <= 100; i += 5) chanceDeck.Add(i);
            chanceDeck.Shuffle();
        }

        private void OnEnable()
        {
            allAvatars.Add(this);
        }

        private void OnDisable()
        {
            allAvatars.Remove(this);
        }

        public void JoinFight()
        {
            // Hide this until we can move it to a random spot
            indicatorView.Hide();

            // Addressable dependent references should return quickly if already loaded
           AsyncUtils.FireAndForget(() => entity.health.SetMax(startingHealth, Resources.ResourceMaxBehaviour.alsoSetValueToMax));
        
            // Set up resources
            actions = new Resource(0, startingActions);
            ammo = new Resource(startingAmmo, startingAmmo);
            charge = new Resource(0, startMaxCharge, false);
            chargePerTurn = new Resource(0, -1,false);
            
            // Stat definitions
            damage = new PlayerStat();
            avatarSteps = new PlayerStat();
            projectileSteps = new PlayerStat();
            essenceActivations = new PlayerStat();
            pickupRadius = new PlayerStat();
            
            // Projectiles (loadout)
            loadedProjectiles.Clear();
            // The loadout always restarts with only this avatar's own Projectile component.
            loadedProjectiles.Add(projectile);
            
            // Subscriptions
            entity.onAttacked += OnAttacked;
            entity.onDamaged += OnDamaged;
            entity.onDie += OnDied;
            entity.health.onGain += OnGainHealth;
        }

        public void LeaveFight(EndCondition endCondition)
        {
            // Unsubscribe
            entity.onAttacked -= OnAttacked;
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDied;
            entity.health.onGain -= OnGainHealth;
        }

        public async Task PlayAmbushedIntro(Vector2 spawnPosition)
        {
            // The trail is cleared and stopped before the teleport and restarted afterwards, so it
            // does not stretch from the old position to the spawn point.
            view.trail.Clear();
            view.trail.Stop();
            transform.position = spawnPosition;
            view.animator.SetTrigger("Idle");
            view.trail.Play();
        }
        
        public async Task PlayAdvantageIntro(Vector2 spawnPosition)
        {
            view.animator.SetTrigger("Run");
            view.trail.Clear();
            view.trail.Stop();
            // Stretching is turned off for the scripted run and the previous value is restored
            // once the tween finishes.
            float prevStretch = view.stretchMod;
            view.stretchMod = 0;
            
            // Not awaited: it runs alongside the move tween. With the defaults, the draw trigger
            // fires 0.75 s into the 1 s run.
            PlayDrawWeapon();
            
            // Run to the position and play idle
            Tween tween = transform.DOMove(spawnPosition, introAnimDuration);
            tween.SetEase(introAnimEase);
            // Auto-kill is disabled so the tween object stays valid for the IsComplete poll, and
            // it is killed by hand once the wait ends.
            tween.SetAutoKill(false);
            await Await.Until(() => tween == null || tween.IsComplete()); // I don't really understand the need for the null check, but it fixes (many) TweenIsInvalid errors
            tween.Kill();
            
            view.stretchMod = prevStretch;
            view.trail.Play();
            view.animator.SetTrigger("StopSide");
        }
        
        // Draw weapon after the first bit of running
        private async void PlayDrawWeapon()
        {
            await Await.Seconds(drawWeaponTime);
            view.animator.SetTrigger("RunDrawWeapon");
        }

        // Set this player's readied ability 
        public async Task ReadyAbility(PlayerAbility ability)
        {
            // Any ability readied before is replaced without being unreadied, so callers should
            // pair this with UnreadyAbility. The order is: reset AoE scale, start listeners, await
            // the hooks, then add collision modifiers to the current loadout.
            readiedAbility = ability;
            if (ability.projectileData.isAoe)
            {
                ability.projectileData.aoeData.ResetScale(ability.abilityData, ability.isUpgraded);
            }
            ability.StartListeners();
            await onAbilityReady.Invoke(ability);
            ApplyAbilityCollision(ability);
        }

        // Start using the readied ability. Repercussions are begun. 
        public async Task StartAbility()
        {
            indicatorView.Hide();
            await onAbilityStart.Invoke(readiedAbility);
        }

        // Complete Using the readied ability
        public async Task EndAbility()
        {
            // Reset before the end hooks run, so onAbilityEnd listeners already see zero
            // activations.
            currentEssenceActivations = 0;
            indicatorView.Show();
            await onAbilityEnd.Invoke(readiedAbility);
        }

        // Unready the current ability
        public async Task UnreadyAbility(PlayerAbility ability)
        {
            // Does nothing for null or for an ability that is not the current one. Hooks are
            // awaited before StopListeners, so the ability's listeners still run during
            // onAbilityUnready.
            if (ability != null && ability == readiedAbility)
            {          
                readiedAbility = null;
                await onAbilityUnready.Invoke(ability);
                ability.StopListeners();
                RemoveAbilityCollision(ability);
            }
        }

        private void ApplyAbilityCollision(PlayerAbility ability)
        {
            // RemoveAbilityCollision must later remove this same modifier object from the same
            // projectiles, so the loadout should not change while the ability is readied.
            if (ability.projectileData.doesModifyCollision)
            {
                foreach (Projectile p in loadedProjectiles)
                {
                    p.collision.AddModifier(ability.projectileData.collisionModifier);
                }
            }
        }
        
        private void RemoveAbilityCollision(PlayerAbility ability)
        {
            if (ability.projectileData.doesModifyCollision)
            {
                foreach (Projectile p in loadedProjectiles)
                {
                    p.collision.RemoveModifier(ability.projectileData.collisionModifier);
                }
            }
        }

	    // Called after shooting to clear any colliders which may be on our spot
        public async Task LeaveOverlap()
        {
            // Phase is saved and restored around the push-out, so isLeavingOverlap is true only
            // while this method runs.
            leaveOverlapDir = Vector2.zero;
            Phase prevPhase = phase;
            phase = Phase.RESOLVING_OVERLAP;
            Collider2D collider = Physics2D.OverlapCircle(transform.position, projectile.radius.amount, GameSettings.I.avatarCollisionMask);
            float searchRadius = 0f;
            if (collider != null)
            {
                await onLeaveOverlapStart.Invoke();
                while (leaveOverlapDir == Vector2.zero)
                {
                    // The probe distance grows by half the radius on each pass. With radius 20,
                    // the probes sit 10, 20, 30 and so on away, and on each pass the first
                    // surround direction with a free circle wins.
                    searchRadius += projectile.radius.amount * .5f;
                    foreach (Vector2Int dir in VoHelp2D.surroundDirs)
                    {
                        Vector2 normDir = dir;
                        if (Physics2D.OverlapCircle((Vector2)transform.position + normDir * searchRadius, projectile.radius.amount, GameSettings.I.avatarCollisionMask) == null)
                        {
                            leaveOverlapDir = normDir;
                            break;
                        }
                    }
                }
                
                while (collider != null)
                {
                    // Moves 1000 units per second along the chosen direction, checking for overlap
                    // again after each fixed-update step until the circle is clear.
                    transform.position += (Vector3)leaveOverlapDir * 1000f * World.deltaTime;
                    collider = Physics2D.OverlapCircle(transform.position, projectile.radius.amount , GameSettings.I.avatarCollisionMask);
                    await Await.NextUpdate().ConfigureAwait(this, FrameScheduler.FixedUpdate);
                }
                
                await onLeaveOverlapStop.Invoke();
            }
            // One frame is always awaited, even when nothing overlapped, before the phase is
            // restored.
            await Await.NextUpdate();
            phase = prevPhase;
        }
        
        // This should be called once per turn, but it can be titrated for time manipulation.
        public async Task AimProjectiles(Vector2 dir)
        {
	        if (readiedAbility == null)
	        {
		        Debug.LogError("Aiming without readied ability??");
	        }
	        
            // Setup projectiles aiming
	        foreach (Projectile projectile in loadedProjectiles)
	        {
		        // Every projectile gets the readied ability's step count and is aimed in turn.
		        // Each Aim is awaited before the next one starts, and isAiming is set only after
		        // all of them.
		        projectile.stepsRemaining = (int)readiedAbility.steps;
                await projectile.Aim(dir, readiedAbility.projectileData, readiedAbility);
	        }
	        
	        isAiming = true;
            await onAimingStart.Invoke(dir);
        }
        
        // We are done using the loaded projectiles. Clean them up.
        public async Task StopAiming()
        {
	        // Each projectile's StopAiming is awaited in order before the flag clears and the hook
	        // fires.
	        foreach (Projectile projectile in loadedProjectiles)
	        {
		        await projectile.StopAiming();
	        }
	        
            isAiming = false;
            await onAimingStop.Invoke();
        }

        public async Task ResolveShoot(float timeFactor = 1)
        {
	        if (readiedAbility == null)
	        {
		        Debug.LogError("Shooting without readied ability??");
	        }
	        
	        isAiming = false;
	        shootTasks.Clear();
	        
	        foreach (Projectile projectile in loadedProjectiles)
	        {
		        // All shots start at once. AddShootTask is public, so code running during a shot
		        // can add more tasks to the same list.
		        AddShootTask(projectile.Shoot(entity, timeFactor, readiedAbility));
	        }
	        
	        // Task.WhenAll waits only on the tasks present when it is called. The loop checks
	        // again so tasks appended mid-shot are also awaited before moving on.
	        while (shootTasks.Any(x => !x.IsCompleted))
	        {
		        await Task.WhenAll(shootTasks);
	        }

	        // Projectile.StopAiming is not called here; only the hook fires, and LeaveOverlap then
	        // pushes the avatar off any collider it landed on.
	        await onAimingStop.Invoke();
            
            // Clearing the collider of the avatar mask.
            await LeaveOverlap();
        }
        
        public void AddShootTask(Task task)
        {
            shootTasks.Add(task);
        }

        public async Task ResolveTurn()
        {
	        // Unlike LeaveOverlap, this ends in IDLE whatever the phase was before. The indicator
	        // is visible only while the weapon resolves the turn.
	        isResolvingTurn = true;
	        await onTurnBegin.Invoke();
	        phase = Phase.RESOLVING_INPUT;
            indicatorView.Show();
            await weapon.ResolveTurn();
            indicatorView.Hide();
	        phase = Phase.IDLE;
	        isResolvingTurn = false;
        }

        public void SetEssence(Essence essence)
        {
            // Remove old essence
            if (this.essence != null)
            {
                // The old essence's GameObject is destroyed before the new one is assigned.
                // Passing null just clears the essence and notifies listeners with null.
                Destroy(this.essence.gameObject);
            }
            
            this.essence = essence;
            if (this.essence != null)
            {
                // Set the avatar reference
                this.essence.SetAvatar(this);
            }
            
            onEssenceChanged?.Invoke(this.essence);
        }

        public async void AddConsumable(Consumable consumablePrefab)
        {
            // Instantiated as a child of the avatar, so it moves with the avatar and is destroyed
            // with it.
            Consumable consumable = Instantiate(consumablePrefab, transform, false);
            consumable.ability.Initialize(this, false, consumablePrefab.data);
            
            consumables.Add(consumable);
            
            await onConsumableAdded.Invoke(consumable);

            // The zero-uses subscription is added only after the onConsumableAdded hooks finish.
            // Because the method is async void, callers cannot await that point.
            consumable.uses.onBecomeZero += OnConsumableUsesZero;
        }
        
        public async void RemoveConsumable(Consumable consumable)
        {
            // Unsubscribes first so a later zero event cannot trigger a second removal. The object
            // is removed from the list at once but kept alive for one more second before being
            // destroyed.
            consumable.uses.onBecomeZero -= OnConsumableUsesZero;
            
            await onConsumableRemoved.Invoke(consumable);
            
            consumables.Remove(consumable);
            
            await AsyncUtils.WaitForSeconds(1);
            Destroy(consumable.gameObject);
        }

        private void OnConsumableUsesZero(ResourceChangeRecord record)
        {
            // Finds the owning consumable by matching the Resource instance that reached zero.
            RemoveConsumable(consumables.FirstOrDefault(x => x.uses == record.resource));
        }

        public StatusEffect AddStatusEffect(StatusEffect statusEffectPrefab, int value)
        {
            // Effects are deduplicated by exact runtime type. A repeat passes its value to the
            // existing effect's OnDuplicateAdded and skips the stamp and the added hook.
            StatusEffect existing = GetStatusEffectOfType(statusEffectPrefab.GetType());
            if (existing != null)
            {
                existing.OnDuplicateAdded(value);
                return existing;
            }
            
            StatusEffect statusEffect = Instantiate(statusEffectPrefab, transform, false);
            statusEffect.Initialize(this, value);
            statusEffects.Add(statusEffect);

            // This hook is not awaited, unlike the ability hooks, so the method returns before its
            // listeners finish.
            onStatusEffectAdded?.Invoke(statusEffect);
            
            SingletonManager<VoStampManager>.I.Stamp("+" + statusEffect.tooltipData.GetShortName(), Color.green, transform.position, VisualSettings.I.genericStamp, null, null,
                VoSingleton<FightManager>.I.arena.bounds);

            return statusEffect;
        }

        public void RemoveStatusEffect(StatusEffect statusEffect)
        {
            SingletonManager<VoStampManager>.I.Stamp("-" + statusEffect.tooltipData.GetShortName(), Color.red, transform.position, VisualSettings.I.genericStamp, null, null,
                VoSingleton<FightManager>.I.arena.bounds);
            // The order is: stamp, removed hook (not awaited), drop from the list, OnRemoved, then
            // destroy the GameObject.
            onStatusEffectRemoved?.Invoke(statusEffect);
            
            statusEffects.Remove(statusEffect);
            statusEffect.OnRemoved();
            Destroy(statusEffect.gameObject);
        }

        public StatusEffect GetStatusEffectOfType(Type type)
        {
            // Uses an exact type comparison, so a subclass of the requested type does not match.
            return statusEffects.FirstOrDefault(x => x.GetType() == type);
        }
        
        public void AddCompanion(BattleCompanion companion)
        {
            companions.Add(companion);
        }

//---------------------------------
// POLISH
        
        private async Task OnDamaged(DamageRecord record)
        {
            if (isAlive)
            {
                // The stamp is placed 50 units from the avatar in a random direction, so repeated
                // hits do not stack on one spot.
                Vector3 pos = transform.position + (Vector3)VoHelp2D.GetRandomDir() * 50f;
                // A hit that deals no damage shows "Blocked!" with its own shake. Both shakes
                // scale with damageApplied rather than with the damage received.
                if (record.damageRecieved > 0)
                {
                    SingletonManager<VoStampManager>.I.Stamp($"-{record.damageRecieved}", Color.red, 
                        pos, VisualSettings.I.damageStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
                    VoSingleton<WorldCamera>.I.shaker.Shake(damageShake, record.damageApplied);
                }
                else
                {
                    SingletonManager<VoStampManager>.I.Stamp("Blocked!", Color.white, 
                        pos, VisualSettings.I.damageStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
                    VoSingleton<WorldCamera>.I.shaker.Shake(blockedShake, record.damageApplied);
                }
            }
        }
        
        private async Task OnAttacked(AttackRecord record)
        {
            // Show invulnerable stamp
            if (!isAlive) return;
            // Only attacks with non-zero damage on an invulnerable, living avatar show the "-0"
            // stamp, with a fixed shake strength of 1.
            if (record.damage.amount == 0) return;
            
            if (entity.isInvulnerable)
            {
                Vector3 pos = transform.position + (Vector3)VoHelp2D.GetRandomDir() * 50f;
                SingletonManager<VoStampManager>.I.Stamp("-0", Color.white, 
                    pos, VisualSettings.I.damageStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
                VoSingleton<WorldCamera>.I.shaker.Shake(damageShake, 1);
            }
        }

        private async Task OnGainHealth(ResourceChangeRecord record)
        {
            if (record.changeAmount == 0) return;
            // Gains of zero, and gains before the fight's intro is complete, show no stamp.
            if (!VoSingleton<FightManager>.I.isIntroComplete) return;
            
            SingletonManager<VoStampManager>.I.Stamp($"+{record.changeAmount} Health", Color.red,
                transform.position, VisualSettings.I.damageStamp, null, null,
                VoSingleton<FightManager>.I.arena.bounds);
        }
          
        private void OnDied(DeathRecord record)
        {
            // Death ends the fight only while the FightManager allows losing; otherwise the event
            // is ignored here.
            if (!VoSingleton<FightManager>.I.canLoseFight) return;
	        VoSingleton<FightManager>.I.EndFight(EndCondition.AVATAR_DIED); 
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            // Editor-only preview of the pickup range, drawn from the serialized
            // startingPickupRadius rather than the runtime pickupRadius stat.
            Gizmos.DrawWireSphere(transform.position, startingPickupRadius * 200f);
            Gizmos.color = Color.white;
        }
    }
}
