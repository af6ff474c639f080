using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Beasts.Brains
{
    // Base of every beast brain. Each round the beast asks it to PlanTurn (choose a plan string,
    // usually from where the avatar stands and which parts live), then SetupTurn (set the animator
    // triggers for that plan) and ResolveTurn. The On* hooks follow the beast's turn callbacks.
    //
    // Tile triggers: a brain can attach one trigger per tile. While attached, the callback runs
    // each time the condition happens to the tile's entity, and the tile is shown with the trigger
    // material until the trigger is removed.
    public abstract class BeastBrain : MonoBehaviour
    {
        private class TileTrigger
        {
            public TileData tile;
            public Func<Task> callback;
            public TooltipData tooltip;
            public TriggerCondition condition;
            public bool isHighlighted;
            public Func<ImpactRecord, Task> onImpacted;
            public Func<AttackRecord, Task> onAttacked;
            public Func<DamageRecord, Task> onDamaged;
            public Func<DeathRecord, Task> onDie;
        }

        public string plan { get; set; }

        protected Beast beast { get; private set; }

        private readonly Dictionary<TileData, TileTrigger> triggers = new Dictionary<TileData, TileTrigger>();

        // Called once by the beast when it wakes; hooks the brain to the beast's turn callbacks.
        public void Setup()
        {
            beast = GetComponent<Beast>();
            if (beast == null)
            {
                beast = GetComponentInParent<Beast>();
            }
            beast.onStartTurn += () => OnStartTurn();
            beast.onEndTurn += () => OnEndTurn();
            beast.onPreSetup += () => OnPreSetup();
            beast.onPostSetup += () => OnPostSetup();
            beast.onPreResolve += () => OnPreResolve();
            beast.onPostResolve += () => OnPostResolve();
            beast.onCustomEvent += eventName => OnCustomEvent(eventName);
            beast.onGainCondition += condition => OnGainCondition(condition);
        }

        public virtual async Task PlanTurn()
        {
        }

        // By default the plan is the animator trigger to set.
        public virtual async Task SetupTurn()
        {
            if (!string.IsNullOrEmpty(plan))
            {
                beast.animator.SetTrigger(plan);
            }
        }

        public virtual async Task ResolveTurn()
        {
        }

        // Undoes any mirroring of the pose (the rampage plays unmirrored).
        public virtual void Unflip()
        {
        }

        protected virtual void OnStartTurn()
        {
        }

        protected virtual void OnEndTurn()
        {
        }

        protected virtual void OnPreSetup()
        {
        }

        protected virtual void OnPostSetup()
        {
        }

        protected virtual void OnPreResolve()
        {
        }

        protected virtual void OnPostResolve()
        {
        }

        protected virtual void OnCustomEvent(string eventName)
        {
        }

        protected virtual void OnGainCondition(BeastCondition condition)
        {
        }

        protected bool IsAvatarInArea(ArenaArea area)
        {
            return FightManager.I.arena.IsPointInArea(FightManager.I.avatar.transform.position, area);
        }

        protected bool IsBeastPartAlive(TileData part)
        {
            return part != null && part.entity != null && part.entity.isAlive;
        }

        protected int GetStatusFieldCount()
        {
            return FightManager.I.statusFieldCount;
        }

        // Brings a dead part back at full health. A popped scale stops counting as popped.
        protected async Task RegenerateBeastPart(TileData part)
        {
            if (part == null || IsBeastPartAlive(part))
            {
                return;
            }
            BeastCore core = part.GetComponent<BeastCore>();
            if (core != null)
            {
                await beast.OnCoreRegenerate(core);
                return;
            }
            BeastScale scale = part.GetComponent<BeastScale>();
            if (scale != null)
            {
                beast.poppedScales.Remove(scale);
            }
            await part.entity.Resurrect();
        }

        // Attaches a trigger to the tile, replacing any trigger already on it.
        protected void AddTrigger(TileData tile, Func<Task> callback, TooltipData tooltip, TriggerCondition condition)
        {
            AddTileTrigger(tile, callback, tooltip, condition, true);
        }

        // A trigger tied to the beast's current attack; highlightTile chooses whether the tile is
        // shown with the trigger material.
        protected void AddAttackTrigger(TileData tile, Func<Task> callback, TooltipData tooltip, TriggerCondition condition, bool highlightTile)
        {
            AddTileTrigger(tile, callback, tooltip, condition, highlightTile);
        }

        protected bool HasTrigger(TileData tile)
        {
            return tile != null && triggers.ContainsKey(tile);
        }

        protected void RemoveTrigger(TileData tile)
        {
            if (tile == null || !triggers.TryGetValue(tile, out TileTrigger trigger))
            {
                return;
            }
            triggers.Remove(tile);

            Entity entity = tile.entity;
            if (entity != null)
            {
                if (trigger.onImpacted != null) entity.onImpacted -= trigger.onImpacted;
                if (trigger.onAttacked != null) entity.onAttacked -= trigger.onAttacked;
                if (trigger.onDamaged != null) entity.onDamaged -= trigger.onDamaged;
                if (trigger.onDie != null) entity.onDie -= trigger.onDie;
            }
            if (trigger.isHighlighted && tile.tile != null)
            {
                tile.tile.ResetMaterial();
            }
        }

        private void AddTileTrigger(TileData tile, Func<Task> callback, TooltipData tooltip, TriggerCondition condition, bool highlightTile)
        {
            if (tile == null)
            {
                return;
            }
            RemoveTrigger(tile);

            var trigger = new TileTrigger
            {
                tile = tile,
                callback = callback,
                tooltip = tooltip,
                condition = condition,
            };

            Entity entity = tile.entity;
            switch (condition)
            {
                case TriggerCondition.OnImpact:
                    trigger.onImpacted = impact => Fire(trigger);
                    entity.onImpacted += trigger.onImpacted;
                    break;
                case TriggerCondition.OnAttack:
                    trigger.onAttacked = attack => Fire(trigger);
                    entity.onAttacked += trigger.onAttacked;
                    break;
                case TriggerCondition.OnDamage:
                    trigger.onDamaged = damage => Fire(trigger);
                    entity.onDamaged += trigger.onDamaged;
                    break;
                case TriggerCondition.OnDamageDirectly:
                    // Only damage from a projectile that touched the tile, not from an area of
                    // effect or from damage without an impact.
                    trigger.onDamaged = damage => damage.ImpactRecord != null && !damage.ImpactRecord.isAreaOfEffect
                        ? Fire(trigger)
                        : Task.CompletedTask;
                    entity.onDamaged += trigger.onDamaged;
                    break;
                case TriggerCondition.OnDeath:
                    trigger.onDie = death => Fire(trigger);
                    entity.onDie += trigger.onDie;
                    break;
            }
            triggers[tile] = trigger;

            Material material = highlightTile && VisualSettings.I != null ? VisualSettings.I.triggerTileMaterial : null;
            if (material != null && tile.tile != null)
            {
                tile.tile.OverrideMaterial(material);
                trigger.isHighlighted = true;
            }
        }

        private async Task Fire(TileTrigger trigger)
        {
            if (trigger.callback != null)
            {
                await trigger.callback();
            }
        }
    }
}
