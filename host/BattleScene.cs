/*
 * Builds the battle scene as one GameObject hierarchy under a root that stays inactive until every
 * serialized field is set. Build wires the camera, the FightManager with its arena, stat tracker,
 * effect pools, mote data and scoring screen, then the fight view, pause, music, dialogue, the
 * setup with five weapon views, the companion splash and the debug objects. Wire.Fill and
 * CachedAttribute.FillIn run last, and only then is the root activated. The shared TextWriter is
 * handed to the music printer and the splash printer, which write what the scene shows.
 */
using System.Collections.Generic;
using System.IO;
using BeastBreaker;
using BeastBreaker.Arenas;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Scoring;
using BeastBreaker.UI;
using Galnefen;
using Galnefen.Localization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    // The Battle scene, built as its .unity file would hold it: the scene objects and their serialized fields.
    // Everything is built under an inactive root and woken at once, as a scene load does.
    public class BattleScene
    {
        /// <summary>
        /// Source of the named prefab objects, the beast identity and the spellbook's run and
        /// shuffle components.
        /// </summary>
        private readonly Prefabs prefabs;
        /// <summary>
        /// Receives the printed music and companion splash lines.
        /// </summary>
        private readonly TextWriter output;

        public BattleScene(Prefabs prefabs, TextWriter output)
        {
            this.prefabs = prefabs;
            this.output = output;
        }

        public GameObject[] Build()
        {
            var root = new GameObject("Battle");
            // Deactivated before any component is added, so no Awake or OnEnable runs until the
            // root is activated at the end of Build.
            root.SetActive(false);
            root.AddComponent<EventSystem>();

            Camera camera = root.Add<Camera>("World Camera");
            camera.gameObject.tag = "MainCamera";
            // Orthographic size is half the view height, so the camera spans 6000 world units
            // vertically.
            camera.orthographicSize = 3000f;
            WorldCamera worldCamera = camera.gameObject.AddComponent<WorldCamera>();
            worldCamera.camera = camera;
            worldCamera.shaker = camera.gameObject.AddComponent<CameraShaker>();
            worldCamera.transform.position = new Vector3(0f, 0f, -10f);

            FightManager fightManager = root.Add<FightManager>("Fight Manager");
            fightManager.arena = BuildArena(root);
            fightManager.battleStatTracker = root.Add<BattleStatTracker>("Battle Stat Tracker");
            fightManager.effects = BuildEffects(root);
            // The beast's element drops Earth motes: two per beast level, shared among the cores' droppers. A mote is a
            // pickup on the Pickup layer, its collider covering the spot it scatters from.
            fightManager.moteData = ScriptableObject.CreateInstance<MoteDataLookup>();
            SparkData earth = ScriptableObject.CreateInstance<SparkData>();
            earth.iconFull = new UnityEngine.AddressableAssets.AssetReferenceSprite(Prefabs.Blank);
            earth.iconEmpty = earth.iconFull;
            earth.type = Mote.Earth;
            earth.displayName = "Earth";
            GameObject mote = prefabs.Prefab("Earth Mote");
            mote.layer = Layers.Pickup;
            // The collider is a 1000-unit radius on the Pickup layer.
            mote.AddComponent<CircleCollider2D>().radius = 1000f;
            BeastBreaker.Pickups.MotePickup motePickup = mote.AddComponent<BeastBreaker.Pickups.MotePickup>();
            motePickup.data = earth;
            motePickup.spriteTransform = mote.Add<SpriteRenderer>("Sprite").transform;
            // An uncollected mote is gone after three of the player's turns, flashing with its ring on the last.
            mote.AddComponent<SpriteRenderer>();
            GameObject ring = mote.Child("Outer Ring");
            ring.AddComponent<ParticleSystem>();
            ring.SetActive(false);
            mote.AddComponent<Battle.MoteTurnTimer>().Set("outerRing", ring);
            CachedAttribute.FillIn(mote);
            earth.battleMotePrefab = Prefabs.Register("mote-earth", mote);
            fightManager.moteData.sparks.Add(earth);
            // The beast identity's element, whatever it is, maps to Earth as its only mote.
            fightManager.moteData.elementMotes.Add(new MoteDataLookup.ElementMotes { element = prefabs.beastIdentity.element.type, motes = { Mote.Earth } });
            fightManager.moteData.moteDropAmounts = ScriptableObject.CreateInstance<LinearTable>();
            // At two motes per beast level, a level 3 beast drops six motes, split among its
            // cores' droppers.
            fightManager.moteData.moteDropAmounts.values.AddRange(new[] { 0, 2 });
            // The scoring screen's view sits on the UI canvas, apart from its controller, which FightManager.Awake
            // switches off.
            fightManager.scoringController = root.Add<ScoringScreenController>("Scoring Screen Controller");
            // The view is looked up under the root's Canvas child and assigned to the controller's
            // "view" field.
            fightManager.scoringController.Set("view", root.Child("Canvas").Add<ScoringScreenView>("Scoring Screen"));

            FightViewController fightView = root.Add<FightViewController>("Fight View");
            fightView.fightManager = fightManager;
            fightView.worldCamera = worldCamera;

            root.Add<global::Battle.BattlePauseController>("Battle Pause Controller");
            // The music printer shares the scene's writer, so music changes are printed to the
            // same output as the splash lines.
            root.Add<BattleMusicController>("Battle Music Controller").gameObject.AddComponent<Dialogue.MusicPrinter>().output = output;
            GameObject overlay = prefabs.Prefab("Dialogue Overlay");
            overlay.AddComponent<BeastBreaker.Dialogue.DialogueOverlayController>();
            // The overlay prefab is registered under "dialogue-overlay", and the registered
            // reference is what the triggers receive.
            root.Add<BattleDialogueTriggers>("Battle Dialogue Triggers").Set("dialogueOverlay", Prefabs.Register("dialogue-overlay", overlay));

            BattleSetup setup = root.Add<BattleSetup>("Battle Setup");
            setup.Set("avatarPrefab", new BeastBreaker.AssetManagement.AssetReferenceAvatar("avatar"));
            setup.Set("swordViewController", WeaponView<SwordViewController>(root));
            setup.Set("bowViewController", WeaponView<BowViewController>(root));
            setup.Set("daggerViewController", WeaponView<DaggerViewController>(root));
            setup.Set("hammerViewController", WeaponView<HammerViewController>(root));
            // Only the spellbook view gets extra parts; the other four weapon views keep just the
            // ability bar and end-turn button from WeaponView.
            SpellbookViewController spellbook = WeaponView<SpellbookViewController>(root);
            spellbook.runComponent = prefabs.spellbookRun;
            spellbook.shuffleComponent = prefabs.spellbookShuffle;
            setup.Set("spellbookViewController", spellbook);

            BuildCompanionSplash(root);
            DebugScene.Build(root, prefabs);
            // Runs once every object is in place, before the lose strings and the tooltip are set
            // below.
            Wire.Fill(root);
            // includeInactive is true because the root is still inactive; a plain search would
            // skip every inactive object and return null here.
            root.GetComponentInChildren<ScoringLoseView>(true).Set("resultPlayerDiedString", "You were knocked out.").Set("resultBeastFleeString", "The beast got away.");
            // The bow's ammo display also shows its tooltip (the bow tutorial's end-turn prompt waits behind it).
            root.GetComponentInChildren<BowViewController>(true).ammoDisplay.gameObject.AddComponent<ShowTooltipWhenSelected>();
            // Runs over the complete hierarchy, so it covers the objects added after Wire.Fill as
            // well.
            CachedAttribute.FillIn(root);
            // Activating the root wakes every component in one pass, with all fields already set.
            root.SetActive(true);
            // The scene has a single root object.
            return new[] { root };
        }

        // The companion's full-screen splash: active in the scene (its Start subscribes to FightManager and switches
        // it off), with its animator on the same object so the clips' Signal_AnimationFinished reaches the view.
        private void BuildCompanionSplash(GameObject root)
        {
            CompanionSplashView splash = root.Add<CompanionSplashView>("Companion Splash");
            Animator animator = splash.gameObject.AddComponent<Animator>();
            // With the event 0.1 s before each end, ShowSplash signals at 1.4 s and ShowOutro at
            // 0.9 s.
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips =
                {
                    SplashClip("ShowSplash", 1.5f),
                    SplashClip("ShowOutro", 1f),
                },
            };
            splash.Set("canvasGroup", splash.gameObject.AddComponent<CanvasGroup>());
            splash.Set("animator", animator);
            splash.gameObject.AddComponent<SplashPrinter>().output = output;
        }

        private static AnimationClip SplashClip(string trigger, float length)
        {
            // BeastAnimations.Clip names the clip after the trigger and adds the finishing event
            // 0.1 s before the clip's end.
            AnimationClip clip = BeastAnimations.Clip(trigger, length, BeastAnimations.Event(length - 0.1f, "Signal_AnimationFinished"));
            // Clip defaults next to "Idle" and the speed parameter to the beast's; clearing both
            // keeps the splash from chaining into Idle or reading a speed parameter.
            clip.next = null;
            clip.speedParameter = null;
            return clip;
        }

        // Prints the splash's and the outro's line as they appear on screen.
        private class SplashPrinter : MonoBehaviour
        {
            public TextWriter output;
            private string splash;
            private string outro;

            /// <summary>
            /// Polls both texts each frame and prints a line only when one differs from the text
            /// last printed.
            /// </summary>
            private void Update()
            {
                CompanionSplashView view = GetComponent<CompanionSplashView>();
                // The view's text fields are read through Get and cast to TextView.
                string splashNow = ((TextView)view.Get("splashText")).text;
                string outroNow = ((TextView)view.Get("outroText")).text;
                if (splashNow != splash)
                {
                    splash = splashNow;
                    output.WriteLine($"Companion splash: \"{splash}\"");
                }
                if (outroNow != outro)
                {
                    outro = outroNow;
                    output.WriteLine($"Companion outro: \"{outro}\"");
                }
            }

            /// <summary>
            /// Forgetting the last texts makes the same line print again the next time the splash
            /// is shown; a splash that shows "X", hides and shows "X" again prints twice.
            /// </summary>
            private void OnDisable()
            {
                splash = null;
                outro = null;
            }
        }

        /// <summary>
        /// The arena's four walls are child objects, each with a box collider.
        /// </summary>
        private Arena BuildArena(GameObject root)
        {
            Arena arena = root.Add<Arena>("Arena");
            arena.topWall = Wall(arena.gameObject, "Top Wall");
            arena.bottomWall = Wall(arena.gameObject, "Bottom Wall");
            arena.leftWall = Wall(arena.gameObject, "Left Wall");
            arena.rightWall = Wall(arena.gameObject, "Right Wall");
            return arena;
        }

        private static BoxCollider2D Wall(GameObject arena, string name)
        {
            BoxCollider2D wall = arena.Add<BoxCollider2D>(name);
            // Each wall is a one-unit box, tagged "Arena" and placed on the Wall layer.
            wall.size = Vector2.one;
            wall.gameObject.tag = "Arena";
            // GameObject.layer takes an int, hence the cast from the GameLayer enum.
            wall.gameObject.layer = (int)GameLayer.Wall;
            return wall;
        }

        /// <summary>
        /// Eight pools: two for tile effects with their own components, six particle effects.
        /// </summary>
        private BattleEffects BuildEffects(GameObject root)
        {
            BattleEffects effects = root.Add<BattleEffects>("Effects");
            effects.shatteredTileFragmentPrefabPool = Pool<BeastBreaker.Beasts.Tiles.ShatteredTileFragment>(effects.gameObject, "Shattered Tile Fragments");
            effects.tileAfterImagePrefabPool = Pool<BeastBreaker.Beasts.Tiles.TileAfterImage>(effects.gameObject, "Tile After Images");
            effects.tileSparklesPrefabPool = Pool<ParticleEffect>(effects.gameObject, "Tile Sparkles");
            effects.omnidirectionalTileSparklesPrefabPool = Pool<ParticleEffect>(effects.gameObject, "Omnidirectional Tile Sparkles");
            effects.coreExplosionPrefabPool = Pool<ParticleEffect>(effects.gameObject, "Core Explosions");
            effects.coreVortexPrefabPool = Pool<ParticleEffect>(effects.gameObject, "Core Vortices");
            effects.vitalCoreExplosionPrefabPool = Pool<ParticleEffect>(effects.gameObject, "Vital Core Explosions");
            effects.vitalCoreVortexPrefabPool = Pool<ParticleEffect>(effects.gameObject, "Vital Core Vortices");
            return effects;
        }

        /// <summary>
        /// The prefab and its pool object share the same name; the prefab gets component T and the
        /// pool points at it.
        /// </summary>
        private PrefabPool Pool<T>(GameObject parent, string name) where T : Component
        {
            GameObject prefab = prefabs.Prefab(name);
            prefab.AddComponent<T>();
            // The type comparison is exact, so only ParticleEffect itself, and no subclass, also
            // gets a ParticleSystem lasting one second.
            if (typeof(T) == typeof(ParticleEffect))
            {
                ParticleSystem.MainModule main = prefab.AddComponent<ParticleSystem>().main;
                main.duration = 1f;
            }
            PrefabPool pool = parent.Add<PrefabPool>(name);
            pool.prefab = prefab;
            return pool;
        }

        /// <summary>
        /// The view object is named after its type, with an "Ability Bar" child holding four
        /// ability views.
        /// </summary>
        private T WeaponView<T>(GameObject root) where T : WeaponViewController
        {
            T view = root.Add<T>(typeof(T).Name);
            GameObject bar = view.gameObject.Child("Ability Bar");
            // A fresh list replaces any existing one, so the views are always Ability 1 to Ability
            // 4 in bar order.
            view.abilityViews = new List<PlayerAbilityView>();
            for (int i = 0; i < 4; i++)
            {
                // Names run from 1 to 4 while i runs from 0 to 3.
                PlayerAbilityView abilityView = bar.Add<PlayerAbilityView>($"Ability {i + 1}");
                abilityView.button = abilityView.gameObject.AddComponent<ToggleButton>();
                view.abilityViews.Add(abilityView);
            }
            // The end-turn button sits directly on the view object, outside the ability bar.
            view.endTurnButton = view.gameObject.Add<ToggleButton>("End Turn");
            return view;
        }
    }
}
