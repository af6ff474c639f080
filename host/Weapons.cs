using System.Collections.Generic;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.Ability.Events;
using UnityEngine;

namespace Host
{
    // The abilities of the bow, dagger, hammer and spellbook, built as the game's prefabs: the ability component,
    // its data, and child event relays with their effects.
    public static class Weapons
    {
        public static IEnumerable<AbilityData> Abilities(Prefabs prefabs, WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Bow: return Bow(prefabs);
                case WeaponType.Dagger: return Dagger(prefabs);
                case WeaponType.Hammer: return Hammer(prefabs);
                case WeaponType.Spellbook: return Spellbook(prefabs);
            }
            return new AbilityData[0];
        }

        // Bow: spare ammo turns into charge at the start of each turn; the roll moves the avatar and nocks an arrow.
        private static IEnumerable<AbilityData> Bow(Prefabs prefabs)
        {
            Projectile arrow = ShotPrefab(prefabs, "Arrow");
            arrow.gameObject.AddComponent<Arrow>();

            BowAbility shot = Ability<BowAbility>(prefabs, "Shot", damage: 1, steps: 30, chargeCost: 10);
            Shoot(shot, arrow);
            OnImpact(shot).AddComponent<DamageEffect>();

            BowAbility roll = Ability<BowAbility>(prefabs, "RechargeRoll", damage: 1, steps: 8, chargeCost: 0);
            roll.movementType = AbilityMovementType.Player;
            roll.projectileData = new PlayerAbilityProjectile { doesBounce = true };
            OnImpact(roll).AddComponent<DamageEffect>();
            GameObject onEnd = roll.gameObject.Child("On End");
            onEnd.AddComponent<AbilityEndEvent>();
            onEnd.AddComponent<GainAmmoEffect>().amount = new VariableReference(1);

            BowAbility quickShot = Ability<BowAbility>(prefabs, "Quick Shot", damage: 1, steps: 30, chargeCost: 0);
            quickShot.abilityData.baseAmmoCost = 1;
            quickShot.abilityData.upgradedAmmoCost = 1;
            Shoot(quickShot, arrow);
            OnImpact(quickShot).AddComponent<DamageEffect>();

            return new[] { shot.abilityData, roll.abilityData, quickShot.abilityData };
        }

        // Dagger: thrown knives stick in the part they hit (or lie where they stop) until the dash picks them up.
        private static IEnumerable<AbilityData> Dagger(Prefabs prefabs)
        {
            Projectile knife = ShotPrefab(prefabs, "Knife");
            knife.gameObject.layer = Layers.Pickup;
            knife.gameObject.AddComponent<CircleCollider2D>().radius = 50f;
            knife.gameObject.AddComponent<DaggerItem>();

            DaggerAbility toss = Ability<DaggerAbility>(prefabs, "Toss", damage: 1, steps: 30, chargeCost: 0);
            toss.abilityData.baseKnifeCount = 3;
            toss.abilityData.upgradedKnifeCount = 3;
            Shoot(toss, knife);
            toss.projectileData.destroyWhenDone = false;
            GameObject onImpact = OnImpact(toss);
            onImpact.AddComponent<DamageEffect>();
            onImpact.AddComponent<StickToPartEffect>();

            DaggerAbility dash = Ability<DaggerAbility>(prefabs, "Dash", damage: 1, steps: 25, chargeCost: 10);
            dash.movementType = AbilityMovementType.Player;
            dash.projectileData = new PlayerAbilityProjectile { doesBounce = true };
            OnImpact(dash).AddComponent<DamageEffect>();

            return new[] { toss.abilityData, dash.abilityData };
        }

        // Hammer: the avatar swings itself into the beast; each use builds the swung ability's combo (more steps).
        private static IEnumerable<AbilityData> Hammer(Prefabs prefabs)
        {
            HammerAbility smash = Ability<HammerAbility>(prefabs, "Smash", damage: 1, steps: 16, chargeCost: 0);
            smash.movementType = AbilityMovementType.Player;
            smash.projectileData = new PlayerAbilityProjectile { doesBounce = true };
            smash.extraStepsMultiplier = 4;
            OnImpact(smash).AddComponent<DamageEffect>();

            HammerAbility slam = Ability<HammerAbility>(prefabs, "Slam", damage: 2, steps: 14, chargeCost: 0);
            slam.movementType = AbilityMovementType.Player;
            slam.projectileData = new PlayerAbilityProjectile { doesBounce = false };
            slam.extraStepsMultiplier = 4;
            OnImpact(slam).AddComponent<DamageEffect>();

            return new[] { smash.abilityData, slam.abilityData };
        }

        // Spellbook: Run and Shuffle are fixed pages (equipped ahead of the book by the view controller); the book's own pages come in pairs (spreads) and two are shown.
        private static IEnumerable<AbilityData> Spellbook(Prefabs prefabs)
        {
            SpellbookAbility run = Ability<SpellbookAbility>(prefabs, "Run", damage: 1, steps: 15, chargeCost: 0);
            run.movementType = AbilityMovementType.Player;
            run.projectileData = new PlayerAbilityProjectile { doesBounce = true };
            OnImpact(run).AddComponent<DamageEffect>();
            prefabs.spellbookRun = Page("Run", run.abilityData);

            SpellbookAbility shuffle = Ability<SpellbookAbility>(prefabs, "Shuffle", damage: 0, steps: 0, chargeCost: 10);
            // No movement: the avatar's own projectile with 0 steps stays put.
            shuffle.movementType = AbilityMovementType.Player;
            shuffle.projectileData = new PlayerAbilityProjectile();
            GameObject onStart = shuffle.gameObject.Child("On Start");
            onStart.AddComponent<AbilityStartEvent>();
            onStart.AddComponent<ShuffleSpellbookEffect>();
            prefabs.spellbookShuffle = Page("Shuffle", shuffle.abilityData);

            Projectile bolt = ShotPrefab(prefabs, "Bolt");
            bolt.gameObject.AddComponent<Arrow>();
            var pages = new List<AbilityData>();
            foreach ((string name, int damage, int cost) in new[] { ("Spark", 1, 10), ("Fire Bolt", 2, 20), ("Frost Bolt", 1, 10), ("Lightning", 2, 20) })
            {
                SpellbookAbility page = Ability<SpellbookAbility>(prefabs, name, damage, steps: 30, chargeCost: cost);
                Shoot(page, bolt);
                OnImpact(page).AddComponent<DamageEffect>();
                pages.Add(page.abilityData);
            }
            return pages;
        }

        private static SpellbookComponent Page(string name, AbilityData ability)
        {
            SpellbookComponent component = ScriptableObject.CreateInstance<SpellbookComponent>();
            component.name = name;
            component.weaponType = WeaponType.Spellbook;
            component.abilities = new[] { ability };
            return component;
        }

        // An ability prefab, registered under "ability-<name>" and named by its data.
        private static T Ability<T>(Prefabs prefabs, string name, int damage, int steps, int chargeCost) where T : PlayerAbility
        {
            AbilityData data = prefabs.Data(name, damage, steps, chargeCost);
            GameObject go = prefabs.Prefab(name);
            T ability = go.AddComponent<T>();
            ability.abilityData = data;
            ability.movementType = AbilityMovementType.Projectile;
            ability.projectileData = new PlayerAbilityProjectile();
            data.battlePrefab = Prefabs.Register("ability-" + name, go);
            data.upgradedBattlePrefab = data.battlePrefab;
            return ability;
        }

        // One projectile a shot, stopping at its first impact.
        private static void Shoot(PlayerAbility ability, Projectile prefab)
        {
            ability.movementType = AbilityMovementType.Projectile;
            ability.projectileData = new PlayerAbilityProjectile { prefab = prefab, repeatMode = ProjectileRepeatMode.None, doesBounce = false };
        }

        private static GameObject OnImpact(PlayerAbility ability)
        {
            GameObject go = ability.gameObject.Child("On Impact");
            go.AddComponent<ProjectileImpactEvent>();
            return go;
        }

        // A thrown or shot projectile: an entity of the player's team that aims with the avatar's aim view.
        public static Projectile ShotPrefab(Prefabs prefabs, string name)
        {
            GameObject go = prefabs.Prefab(name);
            go.AddComponent<Entity>().team = EntityTeam.PLAYERS;
            Projectile projectile = go.AddComponent<Projectile>();
            projectile.aimViewPrefab = prefabs.avatarPrefab.GetComponent<Projectile>().aimViewPrefab;
            projectile.startRadius = 20;
            Prefabs.AddTrail(projectile);
            return projectile;
        }
    }
}
