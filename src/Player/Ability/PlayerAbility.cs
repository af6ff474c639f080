/*
 * An abstract ability component that Initialize binds to an avatar, an upgrade flag and variable
 * data, and that then reacts to the avatar's ability lifecycle. Initialize sets up the child event
 * components and the sorted variable modifiers, and StartListeners hooks the avatar's ready,
 * unready, start and end callbacks. For projectile abilities, ready spawns hidden projectiles into
 * the avatar's loaded list and start reveals them. Unready unregisters them and may queue them for
 * destruction, and end unfreezes variables and resets counters. Each variable value passes through
 * OnCalculateVariable. Initialize must run before StartListeners, because both read targetAvatar,
 * events and variableData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Player.Ability
{
    public abstract class PlayerAbility : AddressableMonoBehaviour
    {
        /// <summary>
        /// Set in Initialize from the upgraded or base charge cost, or to zero when no abilityData
        /// is assigned.
        /// </summary>
        public Resource chargeCost { get; private set; }

        /// <summary>
        /// Not cached: each read calls GetSteps, so the value follows the avatar's current step
        /// modifiers.
        /// </summary>
        public Variable steps => GetSteps();

        public bool isUpgraded { get; private set; }
        /// <summary>
        /// These three properties fall back to null or white when abilityData is missing, so UI can
        /// read them before data is assigned.
        /// </summary>
        public string displayName => abilityData != null ? abilityData.GetDisplayName(isUpgraded) : null;
        public AssetReferenceSprite icon => abilityData != null ? abilityData.icon : null;
        public Color bgColor => abilityData != null ? abilityData.bgColor : Color.white;

        [Header("Player Ability")]
        public AbilityData abilityData;

        [Header("Movement")]
        public AbilityMovementType movementType;
        /// <summary>
        /// The inspector shows this only for Player or Projectile movement, but the ready, unready,
        /// start, end and impact handlers read it for those movement types.
        /// </summary>
        [ShowIfEnum(nameof(movementType), nameof(AbilityMovementType.Player), nameof(AbilityMovementType.Projectile))]
        public PlayerAbilityProjectile projectileData;

        public ZoomBehaviour zoomBehaviourOverride;

        /// <summary>
        /// Filled by SpawnProjectiles and emptied in OnAvatarAbilityUnready after each entry is
        /// unregistered.
        /// </summary>
        public List<Projectile> projectiles { get; } = new List<Projectile>();
        public Avatar targetAvatar { get; private set; }
        public List<PlayerAbilityEvent> events { get; private set; }
        public AbilityVariableData variableData { get; set; }

        /// <summary>
        /// Held in ascending sortOrder, and each modifier sees the value left by the one before it.
        /// </summary>
        private AbilityVariableModifier[] variableModifiers;

        /// <summary>
        /// Raised only through OnDealtDamage, after zero damage and non-damaging impacts have been
        /// filtered out.
        /// </summary>
        public AsyncCallback<Projectile, ImpactRecord> onDealtDamage = new AsyncCallback<Projectile, ImpactRecord>();

        public virtual void Initialize(Avatar avatar, bool isUpgraded, AbilityVariableData variableData)
        {
            targetAvatar = avatar;
            this.isUpgraded = isUpgraded;
            this.variableData = variableData;

            if (abilityData != null)
                chargeCost = new Resource(isUpgraded ? abilityData.upgradedChargeCost : abilityData.baseChargeCost);
            else
                chargeCost = new Resource(0);

            // GetComponentsInChildren also returns components on this GameObject, and each event
            // gets this ability before any listener starts.
            events = GetComponentsInChildren<PlayerAbilityEvent>().ToList();
            foreach (PlayerAbilityEvent eventObj in events)
            {
                eventObj.Initialize(this);
            }

            // Sorted once here, so modifiers added later are not applied until Initialize runs
            // again.
            variableModifiers = GetComponentsInChildren<AbilityVariableModifier>().OrderBy(x => x.sortOrder)
                .ToArray();

            // Paired with the unsubscribe in OnDestroy, which reads the same variableData.
            variableData.onCalculateVariable += OnCalculateVariable;
        }

        public abstract int GetWeaponResourceCount();

        /// <summary>
        /// Returns null when this ability is not a T.
        /// </summary>
        public T As<T>() where T : PlayerAbility
        {
            return this as T;
        }

        private void OnDestroy()
        {
            variableData.onCalculateVariable -= OnCalculateVariable;
        }

        public void StartListeners()
        {
            targetAvatar.onAbilityReady += OnAvatarAbilityReady;
            targetAvatar.onAbilityUnready += OnAvatarAbilityUnready;
            targetAvatar.onAbilityStart += OnAvatarAbilityStart;
            targetAvatar.onAbilityEnd += OnAvatarAbilityEnd;

            foreach (PlayerAbilityEvent eventObj in events)
            {
                eventObj.StartListeners();
            }

            // A Player-movement ability treats the avatar's own Projectile as its projectile, so
            // the event components and the impact stop also apply to the avatar itself.
            if (movementType == AbilityMovementType.Player)
            {
                RegisterProjectileEvents(targetAvatar.GetComponent<Projectile>());
            }
        }

        /// <summary>
        /// Stops the events before the avatar callbacks are unhooked, which is the reverse of
        /// StartListeners.
        /// </summary>
        public void StopListeners()
        {
            foreach (PlayerAbilityEvent eventObj in events)
            {
                eventObj.StopListeners();
            }

            targetAvatar.onAbilityReady -= OnAvatarAbilityReady;
            targetAvatar.onAbilityUnready -= OnAvatarAbilityUnready;
            targetAvatar.onAbilityStart -= OnAvatarAbilityStart;
            targetAvatar.onAbilityEnd -= OnAvatarAbilityEnd;

            if (movementType == AbilityMovementType.Player)
            {
                UnregisterProjectileEvents(targetAvatar.GetComponent<Projectile>());
            }
        }

        public virtual Variable GetSteps()
        {
            // The int from OnCalculateVariable reaches the caller through Variable's conversion
            // from int, and a missing steps variable gives 0.
            return (Variable)OnCalculateVariable(variableData.GetStepsVariable());
        }

        /// <summary>
        /// Returns the number spawned, and it stays at 1 for any repeat mode not listed below. For
        /// example, with Charge mode, charge 7 and chargePerRepeat 3, the cast truncates charge and
        /// integer division gives 7 / 3 = 2 projectiles.
        /// </summary>
        public int SpawnProjectiles(PlayerAbilityProjectile projectileData, Vector2 position)
        {
            int projectileCount = 1;

            switch (projectileData.repeatMode)
            {
                case ProjectileRepeatMode.Fixed:
                    projectileCount = projectileData.repeatCount;
                    break;
                case ProjectileRepeatMode.Actions:
                    projectileCount = (int)targetAvatar.actions;
                    break;
                case ProjectileRepeatMode.WeaponResource:
                    projectileCount = GetWeaponResourceCount();
                    break;
                case ProjectileRepeatMode.Charge:
                    projectileCount = (int)targetAvatar.charge / projectileData.chargePerRepeat;
                    break;
                case ProjectileRepeatMode.Variable:
                    projectileCount = projectileData.repeatVariable.GetValue(abilityData, isUpgraded);
                    break;
            }

            // A zero count only logs a warning, so the loop spawns nothing and the method returns
            // 0.
            if (projectileCount == 0)
            {
                Debug.LogWarning($"Trying to load projectiles, but {nameof(projectileCount)} is 0");
            }

            // For a Cone of 3 projectiles 15 degrees apart, minAngle is -(3-1)*15*0.5 = -15, so
            // the offsets are -15, 0 and 15. For a Circle of 4, the spacing is 90 and the offsets
            // are 0, 90, 180 and 270.
            float angleBetweenProjectiles = CalculateAngleBetween(projectileData, projectileCount);
            float minAngle = CalculateMinAngle(projectileData, projectileCount, angleBetweenProjectiles);

            for (int i = 0; i < projectileCount; i++)
            {
                var projectileObj = Instantiate(projectileData.prefab);
                projectileObj.speedMultiplier = projectileData.speedMultiplier;
                // Shots are staggered: with shootDelay 0.1 and delayPerRepeat 0.05, the delays are
                // 0.1, 0.15 and 0.2.
                projectileObj.shootModifications.delay = projectileData.shootDelay + projectileData.delayPerRepeat * i;
                projectileObj.shootModifications.angleOffset = minAngle + angleBetweenProjectiles * i;
                projectileObj.transform.position = position;
                if (projectileData.isAoe)
                {
                    projectileObj.aoeData = projectileData.aoeData;
                }
                else
                {
                    projectileObj.aoeData = null;
                }

                // Tracked in two places: the avatar's loaded list fires them, and this list lets
                // unready clean them up.
                targetAvatar.loadedProjectiles.Add(projectileObj);
                projectiles.Add(projectileObj);

                // The projectiles stay invisible while loaded, until OnAvatarAbilityStart turns
                // their renderers back on.
                foreach (Renderer renderer in projectileObj.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = false;
                }

                RegisterProjectileEvents(projectileObj);
            }

            return projectileCount;
        }

        /// <summary>
        /// Each event is told about the projectile before the impact handler is attached, and
        /// UnregisterProjectileEvents undoes both steps.
        /// </summary>
        protected virtual void RegisterProjectileEvents(Projectile projectile)
        {
            foreach (PlayerAbilityEvent eventObj in events)
            {
                eventObj.OnProjectileAdded(projectile);
            }

            projectile.onImpact += OnProjectileImpact;
        }

        protected virtual void UnregisterProjectileEvents(Projectile projectile)
        {
            foreach (PlayerAbilityEvent eventObj in events)
            {
                eventObj.OnProjectileRemoved(projectile);
            }

            projectile.onImpact -= OnProjectileImpact;
        }

        private float CalculateAngleBetween(PlayerAbilityProjectile projectileData, int projectileCount)
        {
            switch (projectileData.angleShape)
            {
                case ProjectileAngleShape.Cone:
                    return projectileData.angleBetweenProjectiles;
                case ProjectileAngleShape.Circle:
                    return 360f / projectileCount;
            }

            // Shapes other than Cone and Circle give no spread, so all projectiles share the same
            // angle.
            return 0.0f;
        }

        private float CalculateMinAngle(PlayerAbilityProjectile projectileData, int projectileCount,
            float angleBetween)
        {
            switch (projectileData.angleShape)
            {
                case ProjectileAngleShape.Cone:
                    // This centres the cone on zero, so half of the spread falls on each side.
                    return -(projectileCount - 1) * angleBetween * 0.5f;
            }

            return 0.0f;
        }

        /// <summary>
        /// A null variable gives 0. Otherwise the base value is adjusted by the avatar's damage
        /// calculation for Damage variables, or by the avatar or projectile step calculation for
        /// Steps variables, chosen by movement type. Then each modifier in sortOrder may change it
        /// by variable id.
        /// </summary>
        private int OnCalculateVariable(AbilityVariable variable)
        {
            if (variable == null)
                return 0;

            int value = variable.GetBaseValue(isUpgraded);
            int baseValue = value;

            if (variable.type == AbilityVariable.VariableType.Damage)
            {
                value = targetAvatar.damage.Calculate(baseValue);
            }

            if (variable.type == AbilityVariable.VariableType.Steps)
            {
                switch (movementType)
                {
                    case AbilityMovementType.Player:
                        value = targetAvatar.avatarSteps.Calculate(value);
                        break;
                    case AbilityMovementType.Projectile:
                        value = targetAvatar.projectileSteps.Calculate(value);
                        break;
                }
            }

            foreach (AbilityVariableModifier modifier in variableModifiers)
            {
                modifier.ApplyModifier(variable.id, ref value);
            }

            return value;
        }

        public async Task OnDealtDamage(int amount, Projectile projectile, ImpactRecord impact)
        {
            // The property pattern is false for a null impact, so a null impact with a positive
            // amount still raises the callback.
            if (amount <= 0 || impact is { canDoDamage: false })
                return;

            await onDealtDamage.Invoke(projectile, impact);
        }

        public void RefreshDamageVariables()
        {
            // Only damage variables that are already frozen are frozen again, and all other
            // variables are left as they are.
            foreach (AbilityVariable variable in variableData.variables)
            {
                if (variable.type == AbilityVariable.VariableType.Damage && variable.isFrozen)
                {
                    variable.Freeze(variableData, isUpgraded);
                }
            }
        }


        private async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Uses the ability's own doesBounce setting for every projectile that reaches here,
            // including the avatar itself under Player movement.
            if (!projectileData.doesBounce)
            {
                projectile.Stop();
            }
        }

        private void OnAvatarAbilityReady(PlayerAbility ability)
        {
            if (movementType == AbilityMovementType.Projectile)
            {
                // Clears the avatar's loaded list first, so after spawning it holds only this
                // ability's projectiles.
                targetAvatar.loadedProjectiles.Clear();
                SpawnProjectiles(projectileData, targetAvatar.transform.position);
            }
            else if (movementType == AbilityMovementType.Player)
            {
                // Player movement spawns nothing and only copies the area settings onto the
                // avatar's own projectile.
                if (projectileData.isAoe)
                {
                    targetAvatar.projectile.aoeData = projectileData.aoeData;
                }
                else
                {
                    targetAvatar.projectile.aoeData = null;
                }
            }
        }

        private void OnAvatarAbilityUnready(PlayerAbility ability)
        {
            // Puts back the avatar's own projectile as the only loaded projectile, which undoes
            // the clearing done on ready.
            targetAvatar.loadedProjectiles.Clear();
            targetAvatar.loadedProjectiles.Add(targetAvatar.projectile);
            if (movementType == AbilityMovementType.Player && projectileData.isAoe)
            {
                targetAvatar.projectile.aoeData = null;
            }

            foreach (Projectile projectile in projectiles)
            {
                // Skips entries that Unity has already destroyed, since they compare equal to
                // null.
                if (projectile == null)
                    continue;

                projectile.aoeData = null;
                
                UnregisterProjectileEvents(projectile);
                
                // Only Projectile movement queues destruction, and only when destroyWhenDone is
                // set or the projectile has no shooter.
                if (movementType == AbilityMovementType.Projectile && (projectileData.destroyWhenDone || projectile.shooter == null))
                {
                    projectile.QueueDestruction(false);
                }
            }

            projectiles.Clear();
        }

        private async Task OnAvatarAbilityStart(PlayerAbility ability)
        {
            // Freezes every variable at the start of the ability, and OnAvatarAbilityEnd unfreezes
            // them.
            foreach (AbilityVariable variable in variableData.variables)
            {
                variable.Freeze(variableData, isUpgraded);
            }

            if (movementType == AbilityMovementType.Player)
            {
                targetAvatar.projectile.shootModifications.delay = projectileData.shootDelay;
                targetAvatar.projectile.speedMultiplier = projectileData.speedMultiplier;
            }

            // Shows the projectiles that SpawnProjectiles hid.
            foreach (Projectile projectile in projectiles)
            {
                foreach (Renderer renderer in projectile.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = true;
                }
            }
        }

        protected virtual void OnAvatarAbilityEnd(PlayerAbility ability)
        {
            if (movementType == AbilityMovementType.Player)
            {
                // Resets the avatar projectile's speed multiplier and shoot delay set at start.
                targetAvatar.projectile.speedMultiplier = 1f;
                targetAvatar.projectile.shootModifications.delay = 0;
            }

            // Cleanup runs through each event and its effects before variables are unfrozen and
            // counters are reset.
            foreach (PlayerAbilityEvent eventObj in events)
            {
                eventObj.Cleanup();
            }

            // Resets the global freeze-frame count, and SyncTransforms applies pending transform
            // changes to the 2D physics before the next query.
            Effects.FreezeFrameEffect.freezeCount = 0;
            Physics2D.SyncTransforms();

            foreach (AbilityVariable variable in variableData.variables)
            {
                variable.Unfreeze();
            }

            foreach (AbilityCounter counter in variableData.counters)
            {
                counter.Reset();
            }
        }
    }
}
