/*
 * Builds in code the assets a run needs, and makes them reachable through the Addressables
 * catalog. Build puts a blank sprite in the catalog and creates the inactive root. It then makes
 * the beast, the arena background, the avatar and the weapon, registering the prefabs by key so
 * that asset references with those keys resolve to them. Prefab returns root.Child(name), so
 * everything made through it sits under the inactive root. The sword's abilities come from
 * PlayerMoveAbility and Data; other weapon types are handed to Weapons.Abilities along with this
 * instance, which can reuse Prefab, Data and the other public helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeastBreaker;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Rendering;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Avatar = BeastBreaker.Player.Avatar;

namespace Host
{
    // The game's assets that the start builds in code: prefabs kept under an inactive root (so they never wake),
    // registered in the Addressables catalog, and the data objects that name them.
    public class Prefabs
    {
        /// <summary>
        /// Parent of every prefab made through Prefab. It is null until Build runs, so Prefab
        /// cannot be used before then.
        /// </summary>
        public GameObject root;
        public BeastIdentity beastIdentity;
        public BiomeData biome;
        public Weapon weapon;
        public GameObject avatarPrefab;
        /// <summary>
        /// The beast that Build chooses, also registered under the key "beast" through
        /// beastIdentity.battlePrefab.
        /// </summary>
        public GameObject beastPrefab;
        // The spellbook's fixed Run and Shuffle pages (Weapons builds them; null for other weapons), for the scene's
        // SpellbookViewController.runComponent / shuffleComponent.
        public BeastBreaker.Data.Equipment.SpellbookComponent spellbookRun;
        public BeastBreaker.Data.Equipment.SpellbookComponent spellbookShuffle;

        /// <summary>
        /// Catalog key of the shared blank sprite; Data points every ability icon at it.
        /// </summary>
        public const string Blank = "blank-sprite";

        /// <summary>
        /// The order matters here. beastIdentity must exist before BuildBeast assigns it to the
        /// Beast, and the beast's Animator must already hold its controller when
        /// BeastAnimations.Triggers reads it.
        /// </summary>
        public void Build(Options options)
        {
            // Missing art: one blank sprite serves every icon.
            Addressables.catalog[Blank] = new Sprite();
            root = new GameObject("Prefabs");
            // The root is deactivated before any child is created under it.
            root.SetActive(false);

            beastIdentity = ScriptableObject.CreateInstance<BeastIdentity>();
            beastIdentity.name = "Starter Beast";
            beastIdentity.displayName = "Starter Beast";
            beastIdentity.element.displayName = "Shard";
            beastIdentity.par = 5;
            // "starter" builds the 3x3 beast below, and "arcane" passes that same beast through
            // Beasts.Arcane. Any other name is looked up by Beasts.Build.
            beastPrefab = options.beast == "starter" ? BuildBeast() : options.beast == "arcane" ? Beasts.Arcane(BuildBeast()) : Beasts.Build(this, options.beast);
            BeastAnimations.Triggers(beastPrefab.GetComponent<Animator>().runtimeAnimatorController);
            beastIdentity.battlePrefab = Register("beast", beastPrefab);

            biome = ScriptableObject.CreateInstance<BiomeData>();
            biome.name = "Plains";
            biome.arenaBackground = Register("arena-background", BuildArenaBackground());

            avatarPrefab = BuildAvatar();
            // The AssetReferenceGameObject returned here is dropped; the prefab is still reachable
            // by the "avatar" key and through avatarPrefab.
            Register("avatar", avatarPrefab);

            // options.weapon must match a WeaponType member name exactly, or Enum.Parse in
            // BuildWeapon throws.
            weapon = BuildWeapon(options.weapon);
        }

        public GameObject Prefab(string name)
        {
            return root.Child(name);
        }

        public static AssetReferenceGameObject Register(string key, GameObject prefab)
        {
            // Registering a key a second time replaces the earlier entry.
            Addressables.catalog[key] = prefab;
            return new AssetReferenceGameObject(key);
        }

        // What the editor does on adding a component: the component's Reset runs.
        public static T AddInEditor<T>(GameObject go) where T : Component
        {
            T component = go.AddComponent<T>();
            // The lookup finds a Reset declared on T, or a public inherited one. When none is
            // found, the null-conditional skips the call and the component is returned as added.
            typeof(T).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(component, null);
            return component;
        }

        public static List<Vector2> Square(float half)
        {
            // The corners run (-h,-h), (-h,h), (h,h), (h,-h). With half 150 this gives a 300-unit
            // square centred on the origin.
            return new List<Vector2> { new Vector2(-half, -half), new Vector2(-half, half), new Vector2(half, half), new Vector2(half, -half) };
        }

        private GameObject BuildBeast()
        {
            GameObject beastObj = Prefab("Starter Beast");
            beastObj.AddComponent<StarterBrain>();
            Beast beast = beastObj.AddComponent<Beast>();
            beastObj.AddComponent<AvatarSpawnPoints>().Set("ambushPoint", new Vector2(-1800f, 0f)).Set("unawarePoint", new Vector2(-1800f, 0f));
            beast.identity = beastIdentity;
            beast.soundEvents = new[] { "Attack", "Roar", "Step" }.Select(n => new Beast.SoundEvent { name = n }).ToArray();
            beast.shakeEvents = new Beast.ShakeEvent[0];
            beast.particleAttacks = new Beast.ParticleAttack[0];
            beast.vitals = new List<TileData>();

            GameObject bone = beastObj.Child("Bone");
            bone.AddComponent<BeastBone>();
            var tiles = new Dictionary<Vector2Int, Tile>();
            const float size = 300f;
            // The loops give a 3x3 grid at offsets -300, 0 and 300. With half-size 150 the tiles
            // meet edge to edge, the core sits at the centre, and eight scales surround it.
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    bool isCore = x == 0 && y == 0;
                    Tile tile = BuildTile(bone, isCore ? "Core" : $"Scale {x},{y}", new Vector2(x * size, y * size), size / 2f, isCore);
                    tiles[new Vector2Int(x, y)] = tile;
                    if (isCore)
                    {
                        // Only the core becomes a vital; the attack below copies this list.
                        beast.vitals.Add(tile.GetComponent<TileData>());
                    }
                }
            }
            var adjacency = beastObj.GetComponent<TileAdjacencyMatrix>();
            foreach (var pair in tiles)
            {
                var entry = new TileAdjacencyMatrix.TileAdjacency { tile = pair.Value };
                foreach (var other in tiles)
                {
                    Vector2Int d = other.Key - pair.Key;
                    // Neighbours are the tiles at Manhattan distance 1. The core gets 4
                    // neighbours, an edge scale such as (0,1) gets 3, and a corner such as (1,1)
                    // gets 2, (0,1) and (1,0). Diagonal tiles are never adjacent.
                    if (Mathf.Abs(d.x) + Mathf.Abs(d.y) == 1)
                    {
                        entry.adjacentTiles.Add(other.Value);
                    }
                }
                adjacency.adjacencies.Add(entry);
            }

            // The attack zone: the half of the arena left of the beast.
            GameObject attackObj = beastObj.Child("Left");
            attackObj.layer = (int)GameLayer.DamageZone;
            var zone = attackObj.AddComponent<BoxCollider2D>();
            zone.size = new Vector2(2500f, 4000f);
            // The centre lands at x = -1250 - 450 = -1700. The 2500-wide box therefore spans -2950
            // to -450, and its right edge meets the left side of the tile grid, whose outer tiles
            // reach x = -450. The spawn points at -1800 fall inside it.
            attackObj.transform.localPosition = new Vector3(-1250f - size * 1.5f, 0f, 0f);
            BeastAttack attack = attackObj.AddComponent<BeastAttack>();
            attack.attackingTiles = new List<TileData>(beast.vitals);
            attackObj.AddComponent<MeshGenerator>().outline = Square(1250f);

            Animator animator = beastObj.GetComponent<Animator>();
            // The controller is set last, but still before Build hands it to
            // BeastAnimations.Triggers.
            animator.runtimeAnimatorController = BeastAnimations.Build();
            return beastObj;
        }

        public Tile BuildTile(GameObject parent, string name, Vector2 position, float half, bool isCore)
        {
            GameObject go = parent.Child(name);
            go.transform.localPosition = position;
            var collider = go.AddComponent<PolygonCollider2D>();
            // The collider and the inner mesh below share the same Square(half) outline, so the
            // visible tile and its hit area coincide.
            collider.points = Square(half).ToArray();
            go.AddComponent<Entity>().team = EntityTeam.BEAST_1;
            TileData data = go.AddComponent<TileData>();
            data.type = isCore ? TileType.Core : TileType.Scale;
            // A core takes 2 base health and a scale takes 1.
            data.baseHealth = isCore ? 2 : 1;
            Tile tile = go.AddComponent<Tile>();
            MeshGenerator inner = go.Add<MeshGenerator>("Inner Tile");
            inner.outline = Square(half);
            inner.gameObject.AddComponent<MeshFilter>();
            inner.gameObject.AddComponent<MeshRenderer>();
            tile.innerTile = inner;
            if (isCore)
            {
                // BeastCore and BeastScale are added after TileData and Tile, through AddInEditor
                // so that their Reset runs as it would when added in the editor.
                AddInEditor<BeastCore>(go);
            }
            else
            {
                AddInEditor<BeastScale>(go);
            }
            return tile;
        }

        private GameObject BuildAvatar()
        {
            GameObject go = Prefab("Avatar");
            go.AddComponent<Animator>();
            go.AddComponent<Entity>().team = EntityTeam.PLAYERS;
            Projectile projectile = go.AddComponent<Projectile>();
            Avatar avatar = go.AddComponent<Avatar>();
            avatar.startingHealth = 10;
            // AvatarView is fetched rather than added, so this relies on it already being on the
            // object once Avatar is there.
            AvatarView view = go.GetComponent<AvatarView>();
            Wire.MoveToEnd(view);
            PickupCollector collector = go.AddComponent<PickupCollector>();
            // The collector only picks up colliders on the layer named "Pickup".
            collector.pickupMask = LayerMask.GetMask("Pickup");
            GameObject indicator = go.Child("Indicator");
            indicator.AddComponent<SpriteRenderer>();
            avatar.indicatorView = indicator.AddComponent<IndicatorView>();
            view.root1 = go.Child("Root 1").transform;
            view.root2 = go.Child("Root 2").transform;
            view.lookBone = go.Child("Look Bone").transform;
            view.aimBone = go.Child("Aim Bone").transform;
            view.trail = go.Add<ParticleSystem>("Trail");
            view.emptyHandGameObject = go.Child("Empty Hand");
            view.fullHandGameObject = go.Child("Full Hand");
            // An empty array rather than null, so the view has no weapon-specific objects to
            // switch.
            view.weaponObjects = new AvatarView.WeaponObjects[0];
            projectile.aimViewPrefab = BuildAimView();
            AddTrail(projectile);
            return go;
        }

        // A line through the projectile's last path points.
        public static void AddTrail(Projectile projectile)
        {
            // The trail lives on a child object and holds a reference back to the projectile it
            // follows.
            projectile.gameObject.Add<ProjectileTrail>("Projectile Trail").projectile = projectile;
        }

        // The arena's floor: a textured quad (missing art: a blank texture), shaded from its corner colours.
        private GameObject BuildArenaBackground()
        {
            GameObject go = Prefab("Arena Background");
            GameObject floor = go.Child("Floor");
            // The floor is a 4000 by 2400 quad centred on the origin, split into the triangles
            // 0-1-2 and 0-2-3.
            floor.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-2000f, -1200f), new Vector3(-2000f, 1200f), new Vector3(2000f, 1200f), new Vector3(2000f, -1200f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
            floor.AddComponent<MeshRenderer>();
            floor.AddComponent<UVMaterial>().texture = new Texture2D(1, 1);
            ColorMesh colors = floor.AddComponent<ColorMesh>();
            // Only the two bottom corner colours are set; the top corners keep ColorMesh's own
            // values.
            colors.blColor = colors.brColor = new Color(0.6f, 0.5f, 0.4f);
            return go;
        }

        private AimView BuildAimView()
        {
            GameObject go = Prefab("Aim View");
            AimView view = go.AddComponent<AimView>();
            GameObject line = Prefab("Aim Line");
            line.AddComponent<LineRenderer>();
            line.AddComponent<AimLine>();
            view.linePool = go.Add<PrefabPool>("Lines");
            // The pool's prefab is the inactive "Aim Line" under root, so the lines it hands out
            // are copies of that object.
            view.linePool.prefab = line;
            view.remainderLine = go.Add<LineRenderer>("Remainder");
            view.arrow = go.Child("Arrow");
            view.noMoveDisplay = go.Child("No Move");
            view.noBounceDisplay = go.Child("No Bounce");
            return view;
        }

        private Weapon BuildWeapon(string type)
        {
            Weapon weapon = ScriptableObject.CreateInstance<Weapon>();
            weapon.name = type;
            weapon.weaponType = (WeaponType)System.Enum.Parse(typeof(WeaponType), type);
            var abilities = new List<AbilityData>();
            // Only Sword is built here: Slash deals 1 damage over 20 steps for no charge, and
            // Heavy Slash deals 2 over 16 steps for 10 charge. Every other type comes from
            // Weapons.Abilities.
            switch (weapon.weaponType)
            {
                case WeaponType.Sword:
                    abilities.Add(PlayerMoveAbility<SwordShieldAbility>("Slash", damage: 1, steps: 20, chargeCost: 0));
                    abilities.Add(PlayerMoveAbility<SwordShieldAbility>("Heavy Slash", damage: 2, steps: 16, chargeCost: 10));
                    break;
                default:
                    abilities.AddRange(Weapons.Abilities(this, weapon.weaponType));
                    break;
            }
            weapon.abilities = abilities.ToArray();
            return weapon;
        }

        public AbilityData Data(string name, int damage, int steps, int chargeCost)
        {
            AbilityData data = ScriptableObject.CreateInstance<AbilityData>();
            data.name = name;
            data.displayName = name;
            data.icon = new AssetReferenceSprite(Blank);
            data.baseChargeCost = chargeCost;
            // Base and upgraded values are identical, both here and in the variables below, so
            // upgrading an ability built this way changes neither its cost nor its numbers.
            data.upgradedChargeCost = chargeCost;
            data.variables.Add(new AbilityVariable { id = "Damage", type = AbilityVariable.VariableType.Damage, baseValue = damage, upgradedValue = damage });
            data.variables.Add(new AbilityVariable { id = "Steps", type = AbilityVariable.VariableType.Steps, baseValue = steps, upgradedValue = steps });
            return data;
        }

        // An ability that moves the avatar itself and damages what it hits.
        private AbilityData PlayerMoveAbility<T>(string name, int damage, int steps, int chargeCost) where T : PlayerAbility
        {
            AbilityData data = Data(name, damage, steps, chargeCost);
            GameObject go = Prefab(name);
            T ability = go.AddComponent<T>();
            ability.abilityData = data;
            ability.movementType = AbilityMovementType.Player;
            ability.projectileData = new PlayerAbilityProjectile { doesBounce = true };
            // This "On Impact" child, with its ProjectileImpactEvent, is what ApplyModifier and
            // ApplyLoot later find under root when they add their marks and scavenging.
            GameObject onImpact = go.Child("On Impact");
            onImpact.AddComponent<ProjectileImpactEvent>();
            onImpact.AddComponent<DamageEffect>();
            // The prefab is registered under "ability-" plus the display name, and the upgraded
            // prefab reuses the same reference.
            data.battlePrefab = Register("ability-" + name, go);
            data.upgradedBattlePrefab = data.battlePrefab;
            return data;
        }
    }
}
