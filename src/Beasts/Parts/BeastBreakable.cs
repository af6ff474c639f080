/*
 * Makes a damageable beast part that sets its own max health, reports damage as floating stamps,
 * and holds at most one tile modifier of each concrete type. Setup computes health, with biome and
 * New Game+ scaling for cores only. OnEnable and OnDisable add and remove the tile and damage
 * handlers as a pair, and adding or removing a modifier raises this part's events and the beast's
 * callbacks. Regrowing asks any subscribed handler whether it may happen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galnefen;
using UnityEngine;
using BeastBreaker.Arenas;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Records;
using DG.Tweening;

namespace BeastBreaker.Beasts.Parts{
    [DisallowMultipleComponent]
    public class BeastBreakable : BeastPart{
        public BeastHealthDisplay healthDisplay;

        /// <summary>
        /// With several subscribers, awaiting the multicast delegate returns only the last
        /// subscriber's result.
        /// </summary>
        public event Func<Task<bool>> onTryRegrow;
        public event Action<TileModifier> onTileModifierAdded;
        public event Action<TileModifier> onTileModifierRemoved;

        public bool immuneToTileModifiers = false;

        protected override GameLayer layer => GameLayer.BeastBreakable;

        protected override string tag => "BeastBreakable";

        /// <summary>
        /// Keyed by the modifier's runtime type, so a second modifier of the same type cannot sit
        /// alongside the first.
        /// </summary>
        readonly Dictionary<Type, TileModifier> tileModifiers = new Dictionary<Type, TileModifier>();
        public int tileModifierCount => tileModifiers.Count;
        
        public virtual void Setup() {
            int setHealth = tile.data.baseHealth;
            // Only cores are scaled; other breakables keep their tile's base health.
            if (this is BeastCore) {
                if (!beast.identity.ignoreBiomeHealthModifier) {
                    BiomeData biome = GlobalGameData.I.selectedExpedition.biome;
                    float mod = tile.data.isVital ? biome.healthModifier : biome.nonVitalHealthModifier;
                    setHealth = Mathf.RoundToInt(setHealth * mod);
                    // Example: base 10 with a modifier of 0.1 rounds to 1 and is then raised to
                    // the floor of 2.
                    setHealth = Mathf.Max(setHealth, 2);
                }
                // Applied after the floor, so a small multiplier can bring health below 2 again.
                // Example: 2 at 1.5 gives 3.
                if(GlobalGameData.I.avatarData.isNewGamePlus){
                    BiomeData biome = GlobalGameData.I.selectedExpedition.biome;
                    setHealth = Mathf.RoundToInt(setHealth * biome.newGamePlusCoreHealthModifier);
                }
            }
            // SetMax runs without being awaited, so health may not be updated yet when Setup
            // returns.
            AsyncUtils.FireAndForget(async () => await entity.health.SetMax(setHealth));
        }

        protected virtual void OnEnable() {
            if (healthDisplay != null)
                healthDisplay.WatchEntity(entity);
            tile.onHide += OnHide;
            tile.onShow += OnShow;
            entity.onDamaged += OnDamaged;
        }

        protected virtual void OnDisable() {
            if (healthDisplay != null)
                healthDisplay.StopWatchingEntity();
            tile.onHide -= OnHide;
            tile.onShow -= OnShow;
            entity.onDamaged -= OnDamaged;
        }

        public bool HasTileModifier(TileModifier modifier) {
            return tileModifiers.ContainsKey(modifier.GetType());
        }

        /// <summary>
        /// Matches the exact type T only, so asking for a base type will not find a modifier stored
        /// under a derived type.
        /// </summary>
        public bool HasTileModifier<T>() where T : TileModifier{
            return tileModifiers.ContainsKey(typeof(T));
        }

        public T GetTileModifier<T>() where T : TileModifier{
            if(!tileModifiers.TryGetValue(typeof(T), out TileModifier modifier)){
                return null;
            }
            return modifier as T;
        }

        /// <summary>
        /// Immunity makes the call a silent no-op. A second modifier of a type already present is
        /// ignored, and the first one is kept.
        /// </summary>
        public void AddTileModifier(TileModifier modifier) {

            if (immuneToTileModifiers)
                return;

            if (!tileModifiers.ContainsKey(modifier.GetType())){
                // Listeners and the beast are notified before the modifier is bound to this part
                // and stored, so during the callback HasTileModifier still returns false.
                onTileModifierAdded?.Invoke(modifier);
                beast.OnTileModifierAdded(modifier);
                modifier.SetBeastPart(this);
                tileModifiers.Add(modifier.GetType(), modifier);
            }
        }

        public void RemoveTileModifier(TileModifier modifier) {
            RemoveTileModifier(modifier.GetType());
        }

        public void RemoveTileModifier(Type type){
          // The entry is removed even when its value is null, but notification and destruction
          // happen only for a non-null modifier.
          if(tileModifiers.TryGetValue(type, out var modifier)){
                tileModifiers.Remove(type);
                if (modifier != null) {
                    onTileModifierRemoved?.Invoke(modifier);
                    beast.OnTileModifierRemoved(modifier);
                    // Destroying the modifier's GameObject makes this part the owner of its
                    // lifetime once it is added.
                    Destroy(modifier.gameObject);
                }
            }
        }

        public void OnShow() {
            if (healthDisplay != null)
                healthDisplay.gameObject.SetActive(true);
        }

        public void OnHide() {
            if (healthDisplay != null)
                healthDisplay.gameObject.SetActive(false);
        }

        async Task OnDamaged(DamageRecord record) {
            bool playStamp = false;
            // A stamp shows if the part has more than 1 max health, or if the avatar is not
            // resolving an ability; this keeps one-health parts quiet while abilities resolve.
            if (entity.health.max > 1)
                playStamp = true;
            else if (!FightManager.I.avatar.isResolvingAbility)
                playStamp = true;
            // Invulnerable parts and parts carrying a RedirectEntity never stamp, whatever the
            // checks above decided.
            if (entity.isInvulnerable)
                playStamp = false;
            if(playStamp && GetComponent<RedirectEntity>() != null)
                playStamp = false;
            if (entity.isAlive && playStamp) {
                // Uses the impact point when there is one, otherwise the tile center, and then
                // jitters it 50 units in a random direction.
                Vector3 pos = record.ImpactRecord == null ? tile.GetCenter() : record.ImpactRecord.pos;
                pos += VoHelp2D.GetRandomDir() * 50;
                // Damage of zero or less is shown as "Blocked!" in white; otherwise a red "-N"
                // shows, for example "-3".
                if (record.damageRecieved > 0)
                    VoStampManager.I.Stamp($"-{record.damageRecieved}", Color.red, pos, VisualSettings.I.damageStamp, restrictBounds: FightManager.I.arena.bounds);
                else
                    VoStampManager.I.Stamp($"Blocked!", Color.white, pos, VisualSettings.I.damageStamp, restrictBounds: FightManager.I.arena.bounds);
            }
        }

        public virtual async Task<bool> TryRegrow() {
            // With no handler subscribed, regrowth is always allowed.
            if (onTryRegrow == null)
                return true;
            return await onTryRegrow();
        }
    }
}
