/*
 * Plays one battle with simulated time: it resets the engine world, sets up the game-level objects
 * the game's boot scene would leave, builds the prefabs and applies the options to them, then
 * starts the transition to the Battle scene. It then steps fixed 60 fps frames, feeding the play
 * script before each one, until the game reaches another scene or the time budget runs out. The
 * Result it returns records the scene reached, the fight's end condition, full rounds and elapsed
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using Galnefen;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    // One run of the game from the start: the game-level objects, the prefabs, the Battle scene's builder, then
    // TransitionToScene(SceneID.Battle) and frames of simulated time fed by the play script.
    public class Session
    {
        /// <summary>
        /// scene stays null if the Battle scene was never left; endCondition and rounds keep their
        /// defaults when no FightManager exists at the end.
        /// </summary>
        public class Result
        {
            public SceneID? scene;
            public EndCondition endCondition;
            public int rounds;
            public float seconds;
        }

        /// <summary>
        /// Every frame advances by exactly this step, so a 10 s limit runs 600 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        private readonly Options options;
        private readonly PlayScript script;
        private readonly TextWriter output;
        private readonly Result result = new Result();

        public Prefabs prefabs { get; private set; }

        public Session(Options options, TextReader script, TextWriter output)
        {
            this.options = options;
            this.output = output;
            this.script = new PlayScript(script, output);
        }

        public Result Run()
        {
            // Whatever SynchronizationContext Play leaves behind, the caller's is put back in
            // finally, even if Play throws.
            SynchronizationContext caller = SynchronizationContext.Current;
            try
            {
                return Play();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(caller);
            }
        }

        /// <summary>
        /// Needs prefabs already built, since the quest takes its biome and beast from them; the
        /// beast's level comes from --level.
        /// </summary>
        private QuestData Quest(string name)
        {
            QuestData quest = ScriptableObject.CreateInstance<QuestData>();
            quest.name = name;
            quest.locationName = prefabs.biome.name;
            quest.biome = prefabs.biome;
            quest.beastIdentity = prefabs.beastIdentity;
            quest.beastLevel = options.level;
            return quest;
        }

        // The framework's pause menu with the game's part: the Abandon button.
        private static PauseMenuController BuildPauseMenu()
        {
            var holder = new GameObject("Pause Menu Prefab");
            // The holder stays inactive, so the menu under it works as a template and its
            // components do not wake up in it.
            holder.SetActive(false);
            GameObject menu = holder.Child("Pause Menu");
            PauseMenuController controller = menu.AddComponent<PauseMenuController>();
            menu.AddComponent<BBPauseMenuController>().Set("pauseMenu", controller).Set("abandonButton", menu.Add<ToggleButton>("Abandon"));
            return controller;
        }

        private Result Play()
        {
            EngineLoop.ResetWorld();
            // Every run draws the same random numbers, so a play script replays the same fight.
            UnityEngine.Random.InitState(0);
            UnityEngine.InputSystem.Mouse.current = new UnityEngine.InputSystem.Mouse();
            Time.timeScale = 1f;
            EngineLoop.Install();
            Debug.echoToConsole = false;
            // Plain logs print only the message; exceptions also print their stack trace; warnings
            // and errors get a type prefix.
            LogCallback log = (message, stackTrace, type) => output.WriteLine(type == LogType.Log ? message : type == LogType.Exception ? $"[{type}] {message}\n{stackTrace}" : $"[{type}] {message}");
            Application.logMessageReceived += log;
            Layers.Setup();

            // The game-level objects, as the game's boot scene leaves them.
            var game = new GameObject("Game");
            GlobalGameData globalData = game.AddComponent<GlobalGameData>();
            BBToolbox toolbox = game.AddComponent<BBToolbox>();
            toolbox.input = GalnefenInput.I;
            toolbox.pauseMenuPrefab = BuildPauseMenu();
            game.AddComponent<BBAssetManager>();
            PlatformState.isUsingMouse = true;
            PlatformState.isUsingGamepad = false;

            // Must come before the equipment, expedition and quest setup below, which all read
            // from prefabs.
            prefabs = new Prefabs();
            prefabs.Build(options);

            globalData.avatarData.equipment.selectedWeapon = prefabs.weapon.weaponType;
            globalData.avatarData.equipment.equippedWeapons.Add(prefabs.weapon);
            // The default expedition. A quest replaces it below, and Tutorials.Apply replaces it
            // again when --tutorial is given.
            globalData.selectedExpedition = new ExpeditionData
            {
                biome = prefabs.biome,
                beast = new ExpeditionBeast { identity = prefabs.beastIdentity, level = options.level },
            };
            if (options.quest != "none")
            {
                // A quest names its own biome and beast; a chained quest goes on to a second hunt straight away.
                QuestData quest = Quest("Hunt");
                if (options.quest == "chained")
                {
                    quest.chainedQuest = Quest("Second Hunt");
                    // The chained second hunt starts without the tracking step.
                    quest.chainedQuest.skipTracking = true;
                }
                globalData.selectedExpedition = new ExpeditionData { quest = quest, locationName = quest.locationName };
            }

            var tracking = new TrackingData
            {
                beastIdentity = prefabs.beastIdentity,
                beastStats = new BeastStats(prefabs.beastIdentity, options.level),
                consumables = new ConsumableData[0],
                didPlayerStartFight = options.intro != "ambush",
                stats = new StatData[0],
            };

            Loadout.Apply(prefabs, options, globalData, tracking);
            Loadout.ApplyLoot(prefabs, options);
            Loadout.ApplyModifier(prefabs, options);
            Beasts.ApplyField(prefabs, options);
            Tutorials.Apply(prefabs, options, globalData);
            Dialogue.Apply(prefabs, options, globalData);

            var scene = new BattleScene(prefabs, output);
            // The builder ignores the data it is passed; BattleScene builds everything from the
            // prefabs.
            toolbox.sceneTransitioner.sceneBuilders[SceneID.Battle] = data => scene.Build();
            // The transition is not awaited; the frame loop below keeps the engine running while
            // it proceeds.
            AsyncUtils.FireAndForget(() => toolbox.sceneTransitioner.TransitionToScene(SceneID.Battle, globalData.selectedExpedition, tracking));

            var watcher = new FightWatcher(output);
            // The cast truncates toward zero, so any leftover fraction of a frame is not run.
            int maxFrames = (int)(options.maxSeconds / FrameTime);
            for (int frame = 0; frame < maxFrames; frame++)
            {
                // Script input is queued before the frame so that the frame sees it.
                script.Feed();
                EngineLoop.RunFrame(FrameTime);
                watcher.Update();
                SceneID? current = toolbox.sceneTransitioner.currentScene;
                // currentScene has no value until a transition completes; staying on Battle keeps
                // looping.
                if (current.HasValue && current.Value != SceneID.Battle)
                {
                    result.scene = current;
                    break;
                }
            }
            // Simulated time: the number of frames run times FrameTime.
            result.seconds = Time.time;
            // With no fight present, endCondition and rounds keep their defaults.
            if (FightManager.I != null)
            {
                result.endCondition = FightManager.I.endCondition;
                result.rounds = FightManager.I.fullTurnCount;
            }
            output.WriteLine(result.scene.HasValue
                ? $"== The game went to scene {result.scene} after {result.seconds:0.0}s: {result.endCondition}, {result.rounds} full rounds"
                : $"== Stopped after {result.seconds:0.0}s without leaving the Battle scene");
            // The handler is removed so later sessions do not write into this session's output.
            Application.logMessageReceived -= log;
            return result;
        }
    }
}
