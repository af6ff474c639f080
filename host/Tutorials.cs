using System;
using System.Collections.Generic;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using System.Reflection;
using BeastBreaker.Battle.Tutorial;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using Galnefen;
using UnityEngine;

namespace Host
{
    // The quests with a battle tutorial, and their tutorial prefabs: the controller, its phases and the prompts and
    // conversations they use, as the game's tutorial prefabs hold them. `--tutorial NAME` picks one.
    public static class Tutorials
    {
        private static readonly Dictionary<string, Func<Prefabs, GameObject>> builders = new Dictionary<string, Func<Prefabs, GameObject>>
        {
            { "knives", Knives },
            { "hammer", Hammer },
            { "bow", Bow },
            { "four", Four },
            { "conditions", Conditions },
            { "three", Three },
            { "two", Two },
            { "one", One },
        };

        public static void Apply(Prefabs prefabs, Options options, GlobalGameData data)
        {
            if (options.tutorial == null)
            {
                return;
            }
            if (!builders.TryGetValue(options.tutorial, out Func<Prefabs, GameObject> build))
            {
                throw new ArgumentException($"Unknown tutorial \"{options.tutorial}\"; known: {string.Join(", ", builders.Keys)}");
            }
            QuestData quest = ScriptableObject.CreateInstance<QuestData>();
            quest.name = "Tutorial " + options.tutorial;
            quest.locationName = prefabs.biome.name;
            quest.biome = prefabs.biome;
            quest.beastIdentity = prefabs.beastIdentity;
            quest.beastLevel = options.level;
            quest.battleTutorial = Prefabs.Register("tutorial-" + options.tutorial, build(prefabs));
            data.selectedExpedition = new ExpeditionData { quest = quest, locationName = quest.locationName };
        }

        // A phase serialized inside its controller (its class is internal to the game), made as the prefab holds it.
        private static object Phase<T>(string field)
        {
            return Activator.CreateInstance(typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType, true);
        }

        // A conversation: its data in the catalog under "dialogue-<name>", each line "actor: text".
        private static AssetReferenceDialogueData Convo(string name, params string[] lines)
        {
            DialogueDataObj dialogue = ScriptableObject.CreateInstance<DialogueDataObj>();
            dialogue.name = name;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                dialogue.data.lines.Add(new DialogueLineData { actor = line.Substring(0, colon), text = line.Substring(colon + 1).Trim() });
            }
            string key = "dialogue-" + name;
            UnityEngine.AddressableAssets.Addressables.catalog[key] = dialogue;
            return new AssetReferenceDialogueData(key);
        }

        private static T Prompt<T>(GameObject tutorial, string name, string text) where T : TutorialPrompt
        {
            T prompt = tutorial.Add<T>(name);
            prompt.text = text;
            return prompt;
        }

        // Knives: an intro on the first turn, a line after the first throw and one after the first pickup.
        private static GameObject Knives(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Knives Tutorial");
            go.AddComponent<KnivesTutorialController>()
                .Set("introDialogue", Convo("knives-intro", "Mentor: Knives fly where you aim and stay where they land.", "Mentor: Throw one at the beast."))
                .Set("throwDialogue", Convo("knives-throw", "Mentor: A thrown knife is gone until you pick it up again."))
                .Set("pickupDialogue", Convo("knives-pickup", "Mentor: Dash through your knives to gather them back."));
            return go;
        }
    
        // Hammer: an intro on the first turn; after the first Smash, its momentum (inertia) is pointed out; the first
        // time a combo is lost (another ability used), that is pointed out too.
        private static GameObject Hammer(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Hammer Tutorial");
            HammerTutorialController controller = go.AddComponent<HammerTutorialController>();
            controller
                .Set("momentumAbilityId", "Smash")
                .Set("introDialogue", Convo("hammer-intro", "Mentor: The hammer swings you into the beast.", "Mentor: Give it a Smash."))
                .Set("momentumDialogue", Convo("hammer-momentum", "Mentor: Each Smash builds inertia: the next one flies further."))
                .Set("loseInertiaDialogue", Convo("hammer-lose-inertia", "Mentor: Swinging something else costs the other abilities their inertia."))
                .Set("gainInertiaPrompt", Prompt<TutorialPrompt>(go, "Gain Inertia Prompt", "Inertia builds with each use."))
                .Set("loseInertiaPrompt", Prompt<TutorialPrompt>(go, "Lose Inertia Prompt", "Inertia drops when you switch."));
            return go;
        }
    
        // Bow: the intro and a prompt to roll; after the roll, a prompt to shoot; a shot that leaves an arrow brings
        // the lesson on ending the turn early. A turn that starts with charge, and running out of it, have lines too.
        private static GameObject Bow(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Bow Tutorial");
            go.AddComponent<BowTutorialController>()
                .Set("introDialogue", Convo("bow-intro", "Mentor: Spare arrows turn into charge when your turn starts.", "Mentor: Roll to nock another."))
                .Set("afterRollDialogue", Convo("bow-after-roll", "Mentor: The roll moved you and nocked an arrow."))
                .Set("afterUseAbilityDialogue", Convo("bow-after-use", "Mentor: You still hold an arrow: end the turn early to keep it as charge."))
                .Set("startWithChargeDialogue", Convo("bow-start-with-charge", "Mentor: The arrows you kept became charge."))
                .Set("remainingAmmoDialogue", Convo("bow-remaining-ammo", "Mentor: Out of charge: arrows still in hand can be shot on their own."))
                .Set("useRechargeRollPrompt", Prompt<TutorialPrompt>(go, "Use Recharge Roll Prompt", "Use the recharge roll."))
                .Set("afterRechargeRollPrompt", Prompt<TutorialPrompt>(go, "After Recharge Roll Prompt", "Now shoot."))
                .Set("endTurnEarlyPrompt", Prompt<TutorialPrompt>(go, "End Turn Early Prompt", "End your turn early."));
            return go;
        }
    
        // Four: the beast is set up apart while the avatar arrives, then regrows slowly. On the first player turn, the
        // intro, then a charge potion is handed over and a prompt waits until its slot's tooltip is opened (end turn
        // and the abilities stay locked until then). After the first core falls, the next ability brings a line and
        // a health potion. A dead avatar is revived behind a fade to black.
        private static GameObject Four(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Tutorial 4");
            object phase = Phase<BattleTutorial4Controller>("phase1");
            phase
                .Set("introDialogue", Convo("four-intro", "Mentor: Potions help when the fight turns.", "Mentor: Here, take this one."))
                .Set("destroyCoresDialogue", Convo("four-destroy-cores", "Mentor: A core down! Have a health potion for the rest."))
                .Set("prompt", Prompt<TutorialPrompt>(go, "Consumable Prompt", "Look at the potion to learn what it does."))
                .Set("chargePotion", Loadout.Consumable(prefabs, "ChargePotion"))
                .Set("healthPotion", Loadout.Consumable(prefabs, "HealthPotion"));
            go.AddComponent<BattleTutorial4Controller>()
                .Set("canLoseFight", false)
                .Set("phase1", phase)
                .Set("fadeToBlack", go.Add<CanvasGroup>("Fade To Black"));
            return go;
        }

        // Conditions (--weapon Sword): the beast is set apart while the avatar arrives; on the first player turn, the
        // intro. Each Slash builds up Scar (half the beast's level); cores cannot fall and the darts never run out
        // meanwhile. Once scarred, the Scar condition's tooltip is waited for, then the fight is finished.
        // A dead avatar is revived behind a fade to black.
        private static GameObject Conditions(Prefabs prefabs)
        {
            GameObject slash = (GameObject)UnityEngine.AddressableAssets.Addressables.catalog["ability-Slash"];
            GameObject onStart = slash.Child("Scar Buildup");
            onStart.AddComponent<AbilityStartEvent>();
            BuildupConditionEffect buildup = onStart.AddComponent<BuildupConditionEffect>();
            buildup.conditionType = BeastConditionType.Scar;
            buildup.amountMode = BuildupConditionEffect.AmountMode.LevelRelative;
            buildup.buildupAmountRelative = 0.5f;

            GameObject go = prefabs.Prefab("Conditions Tutorial");
            go.AddComponent<ScarConditionSlot>();
            object phase1 = Phase<ConditionsTutorialBattleController>("phase1");
            object phase2 = Phase<ConditionsTutorialBattleController>("phase2");
            phase2
                .Set("introDialogue", Convo("conditions-intro", "Mentor: Some blows leave a mark.", "Mentor: Slash the beast to build up Scar."))
                .Set("outOfDartsDialogue", Convo("conditions-out-of-darts", "Mentor: Here, more darts."))
                .Set("killCoreDialogue", Convo("conditions-kill-core", "Mentor: Woah there, not yet!"))
                .Set("applyScarDialogue", Convo("conditions-apply-scar", "Mentor: The Scar is building up. Keep going."))
                .Set("triggerDialogue", Convo("conditions-trigger", "Mentor: The beast is scarred!"));
            object phase3 = Phase<ConditionsTutorialBattleController>("phase3");
            phase3
                .Set("finishIt", Convo("conditions-finish-it", "Mentor: Now finish it."))
                .Set("prompt", Prompt<TutorialPrompt>(go, "Scar Prompt", "Look at the Scar to learn what it does."));
            go.AddComponent<ConditionsTutorialBattleController>()
                .Set("canLoseFight", false)
                .Set("canvas", go.AddComponent<Canvas>())
                .Set("fadeToBlack", go.Add<CanvasGroup>("Fade To Black"))
                .Set("phase1", phase1)
                .Set("phase2", phase2)
                .Set("phase3", phase3);
            return go;
        }

        // Three (--weapon Sword --beast tiger: a second core, so the fight outlives the first to fall; the hotkeys are
        // off, abilities are clicked): the beast is set apart while the avatar arrives. On the first player turn, the intro, then a prompt
        // waits until the beast's tile modifiers tooltip is opened (end turn stays locked until then); the second
        // turn has a line of its own. After the first core falls, the next ability brings a line; then a prompt
        // waits for an ability to be readied; the next two player turns bring a line each. The rampage meter at
        // zero does not end the fight: it is refilled behind a fade to black.
        private static GameObject Three(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Tutorial 3");
            go.AddComponent<ModifiersSlot>();
            object phase1 = Phase<BattleTutorial3Controller>("phase1");
            phase1
                .Set("grannyDialogue", Convo("three-intro", "Granny: The beast's tiles hold modifiers.", "Granny: Look at them before you strike."))
                .Set("grannySecondTurnDialogue", Convo("three-second-turn", "Granny: Now go for a core."))
                .Set("modifiersPrompt", Prompt<TutorialPrompt>(go, "Modifiers Prompt", "Look at the modifiers to learn what they do."));
            object phase2 = Phase<BattleTutorial3Controller>("phase2");
            phase2.Set("grannyDialogue", Convo("three-core-down", "Granny: A core down! Mind your motes."));
            object phase3 = Phase<BattleTutorial3Controller>("phase3");
            phase3.Set("motesPrompt", Prompt<TutorialPrompt>(go, "Motes Prompt", "Ready an ability."));
            object phase4 = Phase<BattleTutorial3Controller>("phase4");
            phase4
                .Set("grannyDialogueShieldBash", Convo("three-shield-bash", "Granny: A shield bash stops the beast short."))
                .Set("grannyDialogueSpotFlaw", Convo("three-spot-flaw", "Granny: Spot the flaw and strike it."));
            BattleTutorial3Controller controller = go.AddComponent<BattleTutorial3Controller>();
            // An empty rampage meter does not end this fight: the controller refills it behind a fade instead.
            controller.allowBeastRampage = false;
            controller
                .Set("canvas", go.AddComponent<Canvas>())
                .Set("fadeToBlack", go.Add<CanvasGroup>("Fade To Black"))
                .Set("phase1", phase1)
                .Set("phase2", phase2)
                .Set("phase3", phase3)
                .Set("phase4", phase4);
            return go;
        }

        // One (--weapon Sword --beast tutorial): the avatar walks in unaware while the beast waits off screen; the
        // first player turn reveals the beast's name and the first ability, then prompts to select and use it. The
        // first ability spotlights the head's core and a scale (each point prompt waits for confirm); the turn's
        // last action brings the end turn button. The first regrow with a popped scale waits for the defense
        // stat's tooltip (open, then closed after a second or more); each player turn then prompts an attack
        // until a core falls, which brings a line and ends the turn. The next turn waits for the strength stat's
        // tooltip likewise, then a line and a prompt. No core can fall on the first turn; a dead avatar is revived
        // behind a fade to black, and the rampage meter never drops.
        private static GameObject One(Prefabs prefabs)
        {
            GameObject go = prefabs.Prefab("Tutorial 1");
            go.AddComponent<OneSlots>();
            object[] phases = new object[10];
            for (int i = 0; i < phases.Length; i++)
            {
                phases[i] = Phase<BattleTutorial1Controller>("phase" + (i + 1));
            }
            TutorialPrompt useAbility = Prompt<TutorialPrompt>(go, "Use Ability Prompt", "Aim and use it.");
            phases[2]
                .Set("selectAbilityPrompt", Prompt<TutorialPrompt>(go, "Select Ability Prompt", "Select an ability."))
                .Set("useAbilityPrompt", useAbility);
            Camera spotlight = go.Add<Camera>("Spotlight Camera");
            spotlight.gameObject.SetActive(false);
            phases[3]
                .Set("camera", spotlight)
                .Set("coreLayer", (LayerMask)(1 << (int)GameLayer.BeastCore))
                .Set("scaleLayer", (LayerMask)(1 << (int)GameLayer.BeastScale))
                .Set("corePrompt", Prompt<TutorialPointPrompt>(go, "Core Prompt", "Break the cores to win."))
                .Set("scalePrompt", Prompt<TutorialPointPrompt>(go, "Scale Prompt", "Scales shield the cores."))
                .Set("darkenOverlay", go.Add<UnityEngine.UI.Image>("Darken Overlay"));
            phases[4]
                .Set("prompt", Prompt<TutorialPrompt>(go, "End Turn Prompt", "Out of actions: end your turn."))
                .Set("useAbilityPrompt", useAbility);
            phases[5].Set("prompt", Prompt<TutorialPrompt>(go, "Defense Prompt", "Look at the beast's defense."));
            phases[6].Set("prompt", Prompt<TutorialPrompt>(go, "Attack Prompt", "Break through to a core."));
            phases[7].Set("dialogueData", Convo("one-core", "Granny: A core down! The beast is angry now."));
            phases[8].Set("prompt", Prompt<TutorialPrompt>(go, "Strength Prompt", "Look at the beast's strength."));
            phases[9]
                .Set("dialogueData", Convo("one-final", "Granny: Its heart is all that is left.", "Granny: Finish it."))
                .Set("prompt", Prompt<TutorialPrompt>(go, "Finish Prompt", "Break the heart."));
            BattleTutorial1Controller controller = go.AddComponent<BattleTutorial1Controller>();
            // A dead avatar does not lose this fight: the controller revives it behind a fade instead.
            controller.canLoseFight = false;
            controller
                .Set("canvas", go.AddComponent<Canvas>())
                .Set("fadeToBlack", go.Add<CanvasGroup>("Fade To Black"));
            for (int i = 0; i < phases.Length; i++)
            {
                controller.Set("phase" + (i + 1), phases[i]);
            }
            return go;
        }

        // Two (--weapon Sword --beast tiger: a second core, so the fight outlives the first to fall; the hotkeys are
        // off, abilities are clicked): the avatar ambushes the beast. On the first player turn, the intro and a prompt
        // to build charge; once the Heavy Slash can be paid, a line and a prompt to spend it; the turn that ends then
        // starts phase 3. Its first player turn brings a line, then a prompt waits until the rampage counter's tooltip
        // is opened. After the first core falls, the next ability brings a line, a prompt waiting for the rampage
        // stat's tooltip and a closing line. A lethal hit on the vital core is cancelled until then. The rampage meter
        // at zero does not end the fight: it is refilled behind a fade to black.
        private static GameObject Two(Prefabs prefabs)
        {
            // The Slash builds the charge the Heavy Slash costs.
            GameObject slash = (GameObject)UnityEngine.AddressableAssets.Addressables.catalog["ability-Slash"];
            GameObject onStart = slash.Child("Charge Gain");
            onStart.AddComponent<AbilityStartEvent>();
            onStart.AddComponent<GainChargeEffect>().amount = new VariableReference(10);

            GameObject go = prefabs.Prefab("Tutorial 2");
            go.AddComponent<RampageSlots>();
            object phase1 = Phase<BattleTutorial2Controller>("phase1");
            object phase2 = Phase<BattleTutorial2Controller>("phase2");
            phase2
                .Set("introDialogue", Convo("two-intro", "Granny: Your strongest blows cost charge.", "Granny: Slash the beast to build some."))
                .Set("chargedDialogue", Convo("two-charged", "Granny: Charged! Spend it on a Heavy Slash."))
                .Set("generatesChargePrompt", Prompt<TutorialPrompt>(go, "Generate Charge Prompt", "Slash to build charge."))
                .Set("spendChargePrompt", Prompt<TutorialPrompt>(go, "Spend Charge Prompt", "Spend the charge."));
            object phase3 = Phase<BattleTutorial2Controller>("phase3");
            phase3
                .Set("startDialogue", Convo("two-start", "Granny: The beast will not wait forever."))
                .Set("coreDialogue", Convo("two-core", "Granny: A core down! That slows its rampage."))
                .Set("finalDialogue", Convo("two-final", "Granny: Now finish it."))
                .Set("vitalCoreDialogue", Convo("two-vital-core", "Granny: Not the heart yet!"))
                .Set("rampageCounterPrompt", Prompt<TutorialPrompt>(go, "Rampage Counter Prompt", "Look at the rampage counter."))
                .Set("rampageStatPrompt", Prompt<TutorialPrompt>(go, "Rampage Stat Prompt", "Look at the rampage stat."));
            BattleTutorial2Controller controller = go.AddComponent<BattleTutorial2Controller>();
            // An empty rampage meter and a dead avatar do not end this fight: the controller refills the meter and
            // revives the avatar behind a fade instead.
            controller.allowBeastRampage = false;
            controller.canLoseFight = false;
            controller
                .Set("canvas", go.AddComponent<Canvas>())
                .Set("fadeToBlack", go.Add<CanvasGroup>("Fade To Black"))
                .Set("rampageDialogue", Convo("two-rampage", "Granny: Its rampage ran out; we got lucky this time."))
                .Set("phase1", phase1)
                .Set("phase2", phase2)
                .Set("phase3", phase3);
            return go;
        }

        // The rampage counter and the beast's rampage stat (tutorial 2 waits for their tooltips): only their
        // tooltips.
        private class RampageSlots : MonoBehaviour
        {
            private void Awake()
            {
                // The counter slides in on the UI canvas.
                FightViewController.I.ramCountView.gameObject.AddComponent<RectTransform>();
                Tooltip(FightViewController.I.ramCountView.gameObject, "RampageCounter", "Turns left before the beast rampages.");
                StatTooltip(FightViewController.I.beastView.aggView, "RampageStat", "How far the counter refills.");
            }
        }

        // The beast's defense and strength stats (tutorial 1 waits for their tooltips), the UI canvas's group that
        // the spotlight stops from taking clicks, and the views on that canvas that the tutorial moves or lays out.
        private class OneSlots : MonoBehaviour
        {
            private void Awake()
            {
                BeastBreaker.Player.Weapons.WeaponViewController weapon = FightManager.I.avatar.weapon;
                weapon.abilityViews[0].transform.GetChild(0).gameObject.AddComponent<RectTransform>();
                weapon.endTurnButton.gameObject.AddComponent<RectTransform>();
                FightViewController.I.beastView.gameObject.AddComponent<RectTransform>();
                StatTooltip(FightViewController.I.beastView.defView, "DefenseStat", "Scales regrown each turn.");
                StatTooltip(FightViewController.I.beastView.strView, "StrengthStat", "Damage of the beast's attacks.");
                if (FightViewController.I.canvasTransform.GetComponent<CanvasGroup>() == null)
                {
                    FightViewController.I.canvasTransform.gameObject.AddComponent<CanvasGroup>();
                }
            }
        }

        // A stat of the beast view: its tooltip, and a button in the view's focus group.
        private static void StatTooltip(Component stat, string name, string description)
        {
            BeastStatsView beastView = FightViewController.I.beastView;
            ToggleButtonGroup group = beastView.GetComponent<ToggleButtonGroup>();
            if (group == null)
            {
                group = beastView.gameObject.AddComponent<ToggleButtonGroup>();
            }
            Tooltip(stat.gameObject, name, description);
            ToggleButton button = stat.GetComponent<ToggleButton>();
            if (button == null)
            {
                button = stat.gameObject.AddComponent<ToggleButton>();
            }
            button.group = group;
        }

        private static void Tooltip(GameObject view, string name, string description)
        {
            if (view.GetComponent<ShowTooltipWhenSelected>() != null)
            {
                return;
            }
            view.name = name;
            TooltipData tooltip = ScriptableObject.CreateInstance<TooltipData>();
            tooltip.details = new TooltipDetail { title = name, description = description };
            view.AddComponent<ShowTooltipWhenSelected>().defaultTooltip = tooltip;
        }

        // An entry in the beast's tile modifiers list (tutorial 3 waits for the first one's tooltip): only its tooltip.
        private class ModifiersSlot : MonoBehaviour
        {
            private void Awake()
            {
                Transform parent = FightViewController.I.beastTileModifiersView.transform;
                if (parent.Find("Modifiers") != null)
                {
                    return;
                }
                TooltipData tooltip = ScriptableObject.CreateInstance<TooltipData>();
                tooltip.details = new TooltipDetail { title = "Modifiers", description = "Marked tiles change what lands on them." };
                parent.gameObject.Add<ShowTooltipWhenSelected>("Modifiers").defaultTooltip = tooltip;
            }
        }

        // The Scar condition's view in the fight's condition list (the tutorial looks it up by name): only its tooltip.
        private class ScarConditionSlot : MonoBehaviour
        {
            private void Awake()
            {
                Transform parent = FightViewController.I.beastConditionViewParent;
                if (parent.Find("Scar") != null)
                {
                    return;
                }
                TooltipData tooltip = ScriptableObject.CreateInstance<TooltipData>();
                tooltip.details = new TooltipDetail { title = "Scar", description = "A scarred beast takes more damage." };
                parent.gameObject.Add<ShowTooltipWhenSelected>("Scar").defaultTooltip = tooltip;
            }
        }
    }
}
