/*
 * Runs one battle from setup to scene exit. StartFight builds the beast, avatar, companions,
 * equipment and arena from a BattleSetupData, waits for battle assets and the onFightStart
 * listeners, then, when no tutorial controller exists, places the avatar and starts RunFightLoop.
 * The loop takes each round through a fixed order of beast and player phases and awaits the public
 * AsyncCallback hooks along the way, until endCondition leaves NOT_APPLICABLE through EndFight.
 * OnFightEnded then records results into the scene data, updates quest state, renown and motes,
 * plays end dialogue and picks the next scene. The flee Resource is the rampage counter shared by
 * BeastRampage, ResetRampageCount and OnFlee.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;
using UnityAsync;
using BeastBreaker.AssetManagement;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Data;
using BeastBreaker.Data.AvatarEquipment;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Data.Items;
using BeastBreaker.Dialogue;
using BeastBreaker.Player;
using BeastBreaker.Player.Armor;
using BeastBreaker.Input;
using BeastBreaker.Shared;
using BeastBreaker.Resources;
using BeastBreaker.Scoring;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;

namespace BeastBreaker {
    /// <summary>
    /// StartFight resets endCondition, collectedMotes, flee, statusFields and isIntroComplete, but
    /// fullTurnCount and didBeastWakeUp are only changed by the loop and WakeUpBeast, so they start
    /// from their field defaults.
    /// </summary>
    public class FightManager : VoSingleton<FightManager> {

        /// <summary>
        /// Incremented only after EndRound completes, so a value of 0 marks the first round, which
        /// picks the intro plan, intro animation and banner.
        /// </summary>
        public int fullTurnCount {get; private set;}
        public BeastBreaker.Player.Avatar avatar {get; private set;}
        public Beast beast {get; private set;}
        /// <summary>
        /// Rampage counter. It starts at the beast's aggro, BeastRampage lowers it by 1 in a normal
        /// round, and ResetRampageCount refills it. Reaching zero raises OnFlee.
        /// </summary>
        public Resource flee {get; private set;}

        /// <summary>
        /// Any condition other than NOT_APPLICABLE ends the fight, but RunFightLoop only notices at
        /// its next explicit check.
        /// </summary>
        public bool isFightOver {get {return (this.endCondition != EndCondition.NOT_APPLICABLE);}}
        /// <summary>
        /// Enumerates the list on each read and skips preview fields.
        /// </summary>
        public int statusFieldCount {get {return this.statusFields.Where(x => !x.isPreview).Count();}}

        /// <summary>
        /// With no tutorial controller, isTutorial is false and canLoseFight,
        /// allowAbandonExpedition and allowBeastRampage are all true.
        /// </summary>
        public bool isTutorial {get {return (this.tutorialController != null);}}
        public bool canLoseFight {get {return (this.tutorialController == null || this.tutorialController.canLoseFight);}}
        public bool allowAbandonExpedition {get {return (!this.isTutorial || this.tutorialController.allowAbandonExpedition);}}
        public bool allowBeastRampage {get {return (!this.isTutorial || this.tutorialController.allowBeastRampage);}}

        public BeastBreaker.Arenas.Arena arena;
        public BeastBreaker.Battle.BattleStatTracker battleStatTracker;
        public BeastBreaker.Scoring.ScoringScreenController scoringController;
        public BattleEffects effects;
        public BeastShadow beastShadow;
        public BeastBreaker.Data.LinearTable renownLevelRequirementsTable;
        public BeastBreaker.Data.LinearTable renownLevelRequirementsTableNGP;
        public BeastBreaker.Data.MoteDataLookup moteData;
        public Dictionary<Mote, GameObject> motePrefabs;

        /// <summary>
        /// Null when no quest is selected or the quest has no chained quest. willChainQuest is
        /// derived from this.
        /// </summary>
        public QuestData nextQuest {get {return GlobalGameData.I.selectedExpedition.quest == null ? null : GlobalGameData.I.selectedExpedition.quest.chainedQuest;}}
        public bool willChainQuest {
            get {return this.nextQuest != null;}
        }

        private SceneData sceneData;
        public BiomeData biome {get; private set;}
        private List<StatusField> statusFields;
        private TutorialController tutorialController;
        private bool didBeastWakeUp;
        public EndCondition endCondition {get; private set;}
        /// <summary>
        /// Replaced with an empty dictionary in StartFight and added to the avatar's spark data in
        /// OnFightEnded whatever the outcome.
        /// </summary>
        public Dictionary<SparkData, int> collectedMotes {get; private set;}
        /// <summary>
        /// False from StartFight until the first ResolveAvatarTurn, which sets it just before the
        /// avatar acts.
        /// </summary>
        public bool isIntroComplete {get; private set;}

        public event Action<StatusField> onStatusFieldAdded;
        public event Action<StatusField> onStatusFieldRemoved;

        private float pauseMultiplier { get { return GameManager.I.pauseMultiplier; } }

        /// <summary>
        /// In a tutorial the controller decides. Otherwise the screen shows when no quest is
        /// selected or the quest does not set skipScoringScreen.
        /// </summary>
        public bool doShowScoreScreen {
            get {
                if(this.isTutorial) {
                    return this.tutorialController.shouldShowScoringScreen;
                }
                return GlobalGameData.I.selectedExpedition.quest == null
                    || !GlobalGameData.I.selectedExpedition.quest.skipScoringScreen;
            }
        }

        /// <summary>
        /// The scoring controller stays inactive until OnFightEnded activates it.
        /// </summary>
        public override void Awake() {
            base.Awake();

            this.scoringController.gameObject.SetActive(false);
        }

        // setup player's battle arena based on data
        public async Task StartFight(BattleSetupData data) {
            // The fight loop is only started after battle assets load and every onFightStart
            // listener finishes, so listeners can rely on the beast, avatar, arena and equipment
            // already existing.
            this.Log("Phase: BEGIN");
            Debug.Log("Starting fight");

            this.biome = data.biome;
            this.endCondition = EndCondition.NOT_APPLICABLE;
            this.collectedMotes = new Dictionary<SparkData, int>();

            // The counter starts full, for example 3 of 3 for aggro 3. The handler attached here
            // is detached in OnFightEnded.
            this.flee = new Resource((int)data.stats.aggro, (int)data.stats.aggro, true);
            this.flee.onPushedZero += this.OnFlee;

            this.sceneData = data.sceneData;
            // Tooltips stay off through the intro. StartPlayerTurn turns them on and EndPlayerTurn
            // turns them off again each round.
            TooltipData.disableTooltips = true;
            this.isIntroComplete = false;

            this.statusFields = new List<StatusField>();

            // The beast sits at the arena's local origin. Its stats are assigned before Setup is
            // called, so Setup runs with the calculated values.
            this.beast = GameObject.Instantiate(data.beastPrefab).GetComponent<Beast>();
            this.beast.stats = data.stats; // set beast's stats using calculated values
            this.beast.transform.SetParent(this.arena.transform);
            this.beast.transform.localPosition = Vector3.zero;
            this.beast.transform.localRotation = Quaternion.identity;
            this.beast.onDie += this.OnBeastDie; // no more beast; transition to score screen
            // A core death does not end the fight. OnBeastCoreDie lowers defense and refills the
            // rampage counter instead.
            this.beast.onCoreDie += this.OnBeastCoreDie;
            this.beast.Setup();

            // Missing appearance data only logs a warning, and the fight goes on without applying
            // an appearance.
            if(data.beastAppearance != null) {
                BeastAppearance beastAppearance = this.beast.GetComponent<BeastAppearance>();
                beastAppearance.data = data.beastAppearance;
                beastAppearance.PropagateAllMaterials();
            } else {
                Debug.LogWarning(string.Format("Biome has no appearance data setup for element {0}", this.beast.identity.element.type));
            }

            this.avatar = GameObject.Instantiate(data.avatarPrefab);
            this.avatar.GetComponent<AvatarView>().FaceDirection(Vector2.right, false);
            this.avatar.JoinFight();

            // Each companion is a new instance, while consumables below are added straight from
            // their prefab components without instantiation.
            foreach(GameObject companionPrefab in data.companionPrefabs) {
                this.avatar.AddCompanion(
                    GameObject.Instantiate(companionPrefab).GetComponent<BattleCompanion>()
                );
            }
            
            this.motePrefabs = data.motePrefabs;
            

            Debug.Log("Equipping weapon");
            // This is the only awaited step before the asset wait, so the weapon is equipped
            // before consumables, essence and armor are added.
            await data.weaponViewController.EquipTo(this.avatar);

            foreach(GameObject consumablePrefab in data.consumablePrefabs) {
                this.avatar.AddConsumable(
                    consumablePrefab.GetComponent<Consumable>()
                );
            }

            // A missing essence prefab passes null to SetEssence.
            this.avatar.SetEssence(
                data.essencePrefab != null
                    ? GameObject.Instantiate(data.essencePrefab).GetComponent<Essence>()
                    : null
            );

            // Snail charms are only attached when an armor prefab exists. Without armor,
            // snailCharmPrefabs is ignored.
            if(data.armorPrefab != null) {
                ArmorSet armorSet = GameObject.Instantiate(data.armorPrefab).GetComponent<ArmorSet>();

                foreach(GameObject snailCharmPrefab in data.snailCharmPrefabs) {
                    armorSet.AddSnail(
                        GameObject.Instantiate(snailCharmPrefab).GetComponent<SnailCharm>()
                    );
                }

                armorSet.EquipTo(this.avatar);
            }

            // worldPositionStays is false, so the prefab keeps its own local transform under the
            // arena. The arena size comes from the beast.
            GameObject.Instantiate(data.arenaPrefab, this.arena.transform, false);
            this.arena.SetArenaSize(this.beast.arenaSize);

            // Tint the beast shadow with the biome shadow color
            {
                this.beastShadow.color = this.biome.shadowColor;
            }

            FightViewController.I.AlignCameraToArena();

            // Tutorials never run in New Game Plus, even when the setup data supplies a
            // controller.
            if(data.tutorialControllerPrefab != null && !GlobalGameData.I.avatarData.isNewGamePlus) {
                this.tutorialController = GameObject.Instantiate(data.tutorialControllerPrefab);
            }

            Debug.Log("Waiting for battle assets to load while starting fight...");
            // The returned count is only used for the log message.
            int loaded = await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Battle);
            Debug.Log(string.Format("Loaded {0} battle {1} while starting fight", loaded, loaded == 1 ? "asset" : "assets"));

            foreach(Weapon weapon in this.avatar.weapon.equipment) {
                Debug.Log("Starting battle with weapon: " + weapon.name);
            }

            Debug.Log("Invoking onFightStart");
            await this.onFightStart.Invoke();
            Debug.Log("Done invoking onFightStart");

            // When a tutorial controller exists, neither the avatar placement nor the fight loop
            // is started here.
            if(this.tutorialController == null) {
                this.SetupAvatar(data.introMode);
                this.RunFightLoop(data.introMode);
            }

            Debug.Log("Marking Battle scene as set up");
            // MarkSceneAsSetUp and RunFightLoop are both async void, so StartFight returns without
            // waiting for either.
            this.MarkSceneAsSetUp();
        }

        /// <summary>
        /// Waits one frame before reporting, so the transitioner hears about the scene after the
        /// current update.
        /// </summary>
        private async void MarkSceneAsSetUp() {
            await Await.NextUpdate();
            await BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp();
        }

        /// <summary>
        /// Only records the condition, and a later call overwrites an earlier one. The loop ends at
        /// its next isFightOver check, not immediately.
        /// </summary>
        public void EndFight(EndCondition endCondition) {
            this.endCondition = endCondition;
        }

        /// <summary>
        /// The list is created in StartFight, so this must not be called before StartFight has run.
        /// </summary>
        public void AddStatusField(StatusField statusField) {
            this.statusFields.Add(statusField);
            this.onStatusFieldAdded?.Invoke(statusField);
        }

        public void RemoveStatusField(StatusField statusField) {
            this.statusFields.Remove(statusField);
            this.onStatusFieldRemoved?.Invoke(statusField);
        }

        /// <summary>
        /// Each round runs: round start, beast turn start and plan, intro or setup animation, part
        /// regrowth and condition tick-down, player turn, beast resolve, beast turn end, rampage
        /// and round end. An exception is logged and the loop retries with a new round without
        /// incrementing fullTurnCount. As async void, callers cannot await the fight's end.
        /// </summary>
        public async void RunFightLoop(IntroMode introMode, bool isTutorial = false) {
            do {
                try {
                    await this.StartRound();

                    await this.StartBeastTurn(); // ! <--- start beast turn

                    await this.PlanBeastTurn();

                    // Starting or planning the beast turn can already end the fight.
                    if(this.isFightOver) break;

                    // The intro plan overwrites whatever PlanBeastTurn chose, and only in the
                    // first round. NoIntro keeps the planned turn.
                    if(this.fullTurnCount == 0) {
                        if(introMode == IntroMode.AmbushIntro) {
                            this.beast.brain.plan = "IntroAmbush";
                        } else if(introMode == IntroMode.UnawareIntro) {
                            this.beast.brain.plan = "IntroUnaware";
                        }
                    }

                    // show beast coming out of canon animation
                    if(this.fullTurnCount == 0 && !isTutorial) {
                        // Tutorials and every round after the first only replay the beast's setup
                        // animation.
                        await this.PlayIntro(introMode);
                    } else {
                        await this.PlayBeastSetupAnimation();
                    }

                    // The delays scale with GameManager's pause multiplier.
                    await Await.Seconds(0.25f * this.pauseMultiplier);

                    await this.RegrowBeastParts();
                    await this.TickDownBeastConditions();

                    // Regrowing parts or ticking conditions can end the fight, so this check runs
                    // before the player acts.
                    if(this.isFightOver) break;

                    // show intro banner
                    if(this.fullTurnCount == 0) {
                        // ShowIntroBanner has no NoIntro case, so NoIntro shows no banner.
                        await this.ShowIntroBanner(introMode);
                    }

                    // Pushes transform changes from the beast animations into the 2D physics
                    // engine before the player's turn queries colliders.
                    Physics2D.SyncTransforms();

                    await Await.Seconds(0.12f * this.pauseMultiplier);

                    await this.StartPlayerTurn();

                    await this.ResolveAvatarTurn();

                    await this.EndPlayerTurn();

                    await Await.Seconds(0.25f * this.pauseMultiplier);

                    // On avatar death, BeastRampage only plays the rampage animation, and the
                    // following check ends the loop.
                    if(this.endCondition == EndCondition.AVATAR_DIED) {
                        await this.BeastRampage();
                    }

                    if(this.isFightOver) break;

                    await this.PlayBeastResolveAnimations();

                    await this.EndBeastTurn();

                    await Await.Seconds(0.12f * this.pauseMultiplier);

                    // This is the normal per-round rampage step, which may counter with a
                    // companion or lower the flee counter.
                    await this.BeastRampage();

                    if(this.isFightOver) break;

                    await this.EndRound();

                    this.fullTurnCount++;
                }
                catch(Exception e) {
                    // Swallowing the exception keeps the loop alive. A failure that never sets
                    // endCondition repeats every round.
                    Debug.LogException(e);
                }
            } while(!this.isFightOver);

            // --- Fight end ---------------------

            await this.OnFightEnded();
        }

        /// <summary>
        /// NoIntro and AmbushIntro use the ambush point. UnawareIntro starts off to the left by
        /// twice the arena size, for example unaware x 3 and arenaSize 5 gives x -7.
        /// PlayAdvantageIntro later receives the unaware point. Any other value leaves the avatar
        /// where it is.
        /// </summary>
        public void SetupAvatar(IntroMode introMode) {
            switch(introMode) {
                case IntroMode.NoIntro:
                case IntroMode.AmbushIntro: this.avatar.transform.position = this.beast.avatarSpawnPoints.ambushPoint; break;
                case IntroMode.UnawareIntro: this.avatar.transform.position = new Vector2(this.beast.avatarSpawnPoints.unawarePoint.x - this.beast.arenaSize * 2f, this.beast.avatarSpawnPoints.unawarePoint.y); break;
            }
        }

        public async Task PlayIntro(IntroMode introMode) {
            switch(introMode) {
                // The setup animation and camera zoom run without being awaited. Only the avatar's
                // advantage intro holds the loop.
                case IntroMode.UnawareIntro: {
                    this.SetAttackVisibility(false);

                    AsyncUtils.FireAndForget(() => this.PlayBeastSetupAnimation());
                    AsyncUtils.FireAndForget(() => FightViewController.I.PlayIntroZoom());

                    await this.avatar.PlayAdvantageIntro(this.beast.avatarSpawnPoints.unawarePoint);
                    break;
                }

                case IntroMode.AmbushIntro: {
                    // hide the beast under the arena
                    this.beast.transform.position = Vector3.one * 10000000f;
                    // Attack layers stay hidden until ShowIntroBanner restores them after the
                    // banner.
                    this.SetAttackVisibility(false);

                    // avatar and beast spawn simultaneously
                    await this.avatar.PlayAmbushedIntro(this.beast.avatarSpawnPoints.ambushPoint);

                    // zoom camera
                    await FightViewController.I.PlayIntroZoomFast();

                    // UnHideBeast is not awaited, so the beast returns one update later while its
                    // setup animation has already started.
                    this.UnHideBeast();

                    await this.PlayBeastSetupAnimation();

                    break;
                }

                case IntroMode.NoIntro: {
                    // NoIntro has no banner, so the UI is revealed at once and the beast is woken
                    // here rather than at the end of the first beast turn.
                    await this.PlayBeastSetupAnimation();
                    FightViewController.I.zoom = 0f;
                    FightViewController.I.RevealUIInstant();
                    this.WakeUpBeast();

                    break;
                }
            }
        }

        private async void UnHideBeast() {
            // delay to avoid critical click events from immediately hitting the fleeing beast
            await Await.NextUpdate();

            // Moves to world origin, which matches the arena-relative placement only while the
            // arena sits at world origin.
            this.beast.transform.position = Vector3.zero;
        }

        /// <summary>
        /// Each banner lasts 2 seconds. Afterwards the UI is revealed and the attack layers hidden
        /// by PlayIntro become visible.
        /// </summary>
        public async Task ShowIntroBanner(IntroMode introMode) {
            switch(introMode) {
                case IntroMode.AmbushIntro:
                    await BannerOverlay.ShowBanner("AMBUSHED", "by a " + this.beast.identity.element.displayName + " " + this.beast.identity.displayName, 2f);
                    await FightViewController.I.RevealUI();
                    this.SetAttackVisibility(true);
                    break;

                case IntroMode.UnawareIntro:
                    await BannerOverlay.ShowBanner("SNEAK ATTACK", this.beast.identity.element.displayName + " " + this.beast.identity.displayName, 2f);
                    await FightViewController.I.RevealUI();
                    this.SetAttackVisibility(true);
                    break;
            }
        }

        /// <summary>
        /// Runs onBeastWakeUp at most once per FightManager instance. NoIntro calls it during the
        /// intro, and other modes reach it through EndBeastTurn in the first round.
        /// </summary>
        public void WakeUpBeast() {
            if(this.didBeastWakeUp) return;

            this.onBeastWakeUp?.Invoke();
            this.didBeastWakeUp = true;
        }

        public void SetAttackVisibility(bool isVisible) {
            // GetMask with no names is 0, so its complement selects every layer. The second mask
            // is every layer except DamageZone and PickupRadius.
            LayerMask debugLayerMask = ~LayerMask.GetMask();
            LayerMask playerLayerMask = ~LayerMask.GetMask("DamageZone", "PickupRadius");

            if(isVisible) {
                FightViewController.I.worldCamera.camera.cullingMask = debugLayerMask;
            } else {
                FightViewController.I.worldCamera.camera.cullingMask = playerLayerMask;
            }
        }

        /// <summary>
        /// True while at least one companion is unused. Companions are used up one at a time by
        /// BeastRampage.
        /// </summary>
        public bool AreAnyCompanionsUsable() {
            return this.avatar.companions.Any(x => !x.isUsed);
        }
        
        private async Task StartRound() {
            await this.onRoundStart.Invoke();
        }

        private async Task RegrowBeastParts() {
            await this.beast.RegrowParts();
        }

        private async Task TickDownBeastConditions() {
            await this.beast.TickDownConditions();
        }

        /// <summary>
        /// The beast's own turn start runs before the turn start of every entity on the beast team.
        /// </summary>
        private async Task StartBeastTurn() {
            await this.beast.StartTurn();
            await Entity.StartTurnForTeam(EntityTeam.BEAST_1);
        }

        private async Task PlanBeastTurn() {
            this.Log("Phase: Plan Beast Turn");
            await this.beast.PlanTurn();
        }

        private async Task PlayBeastSetupAnimation() {
            this.Log("Phase: Play Beast Setup Animation");
            await this.beast.PlaySetupAnimation();
        }

        /// <summary>
        /// Player turn listeners run before the avatar leaves overlap and before any
        /// first-player-turn dialogue. Tooltips come back on only after both.
        /// </summary>
        private async Task StartPlayerTurn() {
            this.Log("Phase: Start Player Turn");
            await this.onPlayerTurnStart.Invoke();

            await this.avatar.LeaveOverlap();

            await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.OnFightFirstPlayerTurn);

            TooltipData.disableTooltips = false;
        }

        /// <summary>
        /// PLAYERS team entities get their turn start before the avatar resolves and their turn end
        /// after it.
        /// </summary>
        private async Task ResolveAvatarTurn() {
            this.Log("Phase: Resolve Avatar Turn");

            await Entity.StartTurnForTeam(EntityTeam.PLAYERS);

            this.isIntroComplete = true;
            await this.avatar.ResolveTurn();

            await Entity.EndTurnForTeam(EntityTeam.PLAYERS);
        }

        /// <summary>
        /// Tooltips are disabled before the turn-end listeners run.
        /// </summary>
        private async Task EndPlayerTurn() {
            TooltipData.disableTooltips = true;

            await this.onPlayerTurnEnd.Invoke();
        }

        private async Task PlayBeastResolveAnimations() {
            this.Log("Phase: Resolve Beast Attack");
            await this.beast.PlayResolveAnimation();
        }

        /// <summary>
        /// This is the usual place where the beast wakes, at the end of the first full round.
        /// </summary>
        private async Task EndBeastTurn() {
            await this.beast.EndTurn();
            await Entity.EndTurnForTeam(EntityTeam.BEAST_1);

            if(!didBeastWakeUp) {
                this.WakeUpBeast();
            }
        }

        private async Task EndRound() {
            await this.onRoundEnd.Invoke();
        }

        /// <summary>
        /// There are three outcomes. On avatar defeat or spout-out, only the animation plays. With
        /// an empty counter on a living calm beast, the first unused companion counters and refills
        /// the counter, or, with no companion left, the animation plays. Otherwise a living calm
        /// beast loses 1 from the counter, for example aggro 3 reaches zero after three such
        /// rounds, which raises OnFlee.
        /// </summary>
        private async Task BeastRampage() {
            bool didCompanionActivate = false;
            if(this.endCondition == EndCondition.AVATAR_SPOUTED_OUT || this.endCondition == EndCondition.AVATAR_DIED) {
                await this.beast.PlayRampageAnimation();
                return;
            }
            // Companion counters rampage once full.
            else if(this.beast.isAlive && this.flee.isEmpty
                    && !this.beast.isAngry
            ) {
                BattleCompanion[] readyCompanions = this.avatar.companions
                    .Where(x => !x.isUsed)
                    .ToArray();
                if(readyCompanions.Length > 0) {
                    didCompanionActivate = true;

                    // Pick the first unused companion.
                    BattleCompanion companion = readyCompanions[0];

                    await this.beast.PlayRampageAnimation();

                    // The rampage animation moves the beast, so physics is synced before the
                    // companion acts.
                    Physics2D.SyncTransforms();

                    await this.onCompanionActivated.Invoke(companion);
                    await companion.Execute();
                    await this.onCompanionCompleted.Invoke(companion);

                    // Refills the counter to current aggro, and the tick-down below is skipped
                    // this round because a companion activated.
                    await this.ResetRampageCount();
                } else {
                    await this.beast.PlayRampageAnimation();
                }
            }

            // Normally, the rampage counter ticks down
            if(this.beast.isAlive && !this.beast.isAngry && !didCompanionActivate) {
                await this.flee.Lose(1);
            }
        }

        /// <summary>
        /// Handlers are detached first so later beast or counter events cannot change endCondition
        /// during the wrap-up.
        /// </summary>
        private async Task OnFightEnded() {

            this.Log("Phase: END");
            this.flee.onPushedZero -= this.OnFlee;
            this.beast.onDie -= this.OnBeastDie;
            this.beast.onCoreDie -= this.OnBeastCoreDie;
            this.avatar.LeaveFight(this.endCondition);


            if(this.tutorialController != null) {
                this.tutorialController.Hide();
            }

            await this.onFightEnd.Invoke(this.endCondition);

            await Await.Seconds(0.5f);

            // Create battle end data object
            TrackingData trackingData = sceneData.GetData<TrackingData>();
            // The result is stored in sceneData, which is then passed to the scoring controller.
            BattleEndData battleEndData = new BattleEndData {
                stats = this.battleStatTracker.allStats.ToArray(),
                motes = this.collectedMotes,
                endCondition = this.endCondition
            };

            sceneData.AddData(battleEndData);

            QuestData quest = GlobalGameData.I.selectedExpedition.quest;
            // The quest completes when the beast died or when the quest counts a loss as complete.
            // Every other outcome, fled included, marks it uncompleted.
            if(quest != null) {
                // Complete the quest if we won or if the quest counts a loss as complete.
                if(battleEndData.endCondition == EndCondition.BEAST_DIED || quest.markCompleteOnLose) {
                    GlobalGameData.I.questManager.CompleteQuest(quest, true);
                } else {
                    GlobalGameData.I.questManager.UncompleteQuest(quest);
                }
            }

            // The controller is activated whether or not its screen is resolved. Without the full
            // screen, only the pin view runs, and only for a beast kill with no chained quest.
            this.scoringController.gameObject.SetActive(true);
            if(this.doShowScoreScreen) {
                await this.scoringController.Resolve(this.sceneData);

                if(battleEndData.endCondition == EndCondition.BEAST_DIED) {
                    // Renown is 100 per beast level plus level times each of traits, crystals,
                    // cores and turns under par. For level 4, 3 traits, 2 crystals, 1 core and 2
                    // turns, that is 400+12+8+4+8 = 432. One new equipped weapon adds 50%, giving
                    // ceil(648) = 648.
                    bool hasTrackingStats = trackingData.stats.Length > 0;
                    int beastLevel = (int)trackingData.beastStats.level;
                    int baseRenown = 100 * beastLevel;

                    if(hasTrackingStats) {
                        // Single throws unless exactly one stat matches, so non-empty tracking
                        // stats need one Recon and one Pool entry, and battle stats need one
                        // CoresDestroyed and one RoundsVsPar entry.
                        int traits = trackingData.stats.Single(s => s.id == StatId.Recon).amount;
                        Debug.Log(string.Format("Estimated renown from beast traits discovered during tracking: {0} traits x {1} beast level = {2} renown", traits, beastLevel, traits * beastLevel));
                        baseRenown += traits * beastLevel;

                        int crystals = trackingData.stats.Single(s => s.id == StatId.Pool).amount;
                        Debug.Log(string.Format("Estimated renown from crystals left during tracking: {0} crystals x {1} beast level = {2} renown", crystals, beastLevel, crystals * beastLevel));
                        baseRenown += crystals * beastLevel;
                    }

                    int cores = battleEndData.stats.Single(s => s.id == StatId.CoresDestroyed).amount;
                    Debug.Log(string.Format("Estimated renown from cores destroyed during battle: {0} cores x {1} beast level = {2} renown", cores, beastLevel, cores * beastLevel));
                    baseRenown += cores * beastLevel;

                    int turnsUnderPar = battleEndData.stats.Single(s => s.id == StatId.RoundsVsPar).amount;
                    Debug.Log(string.Format("Estimated renown from defeating the beast under par: {0} turns x {1} beast level = {2} renown", turnsUnderPar, beastLevel, turnsUnderPar * beastLevel));
                    baseRenown += turnsUnderPar * beastLevel;
                    
                    AvatarEquipmentData equipmentData = GlobalGameData.I.avatarData.equipment;
                    WeaponType selectedWeaponType = equipmentData.selectedWeapon;
                    IEnumerable<Weapon> equippedWeapons = equipmentData.GetEquippedWeapons(selectedWeaponType);
                    float weaponBonusPercentage = 0;
                    foreach(Weapon weapon in equippedWeapons) {
                        if(equipmentData.IsWeaponNew(weapon)) {
                            weaponBonusPercentage += 0.5f;
                        }
                    }

                    Debug.Log($"Estimated total renown: {baseRenown} renown + {100f * weaponBonusPercentage}% weapon bonus = {(int)Mathf.Ceil(baseRenown + (baseRenown * weaponBonusPercentage))} renown");

                    baseRenown = (int)Mathf.Ceil(baseRenown + (baseRenown * weaponBonusPercentage));
                    // The scoring screen's figure is only compared for a warning. The value
                    // computed here is what gets added to renownExp.
                    if(baseRenown != this.scoringController.gainedRenown) {
                        Debug.LogWarning($"FightManager estimated {baseRenown} renown, but the scoring screen showed {this.scoringController.gainedRenown} renown!");
                    }

                    GlobalGameData.I.avatarData.renownExp += baseRenown;
                    // New Game Plus uses its own level table. The level is recalculated from total
                    // experience, not incremented.
                    LinearTable levelRequirementsTable = GlobalGameData.I.avatarData.isNewGamePlus ? renownLevelRequirementsTableNGP : renownLevelRequirementsTable;
                    GlobalGameData.I.avatarData.renownLevel = LevelUpValues.Calculate(GlobalGameData.I.avatarData.renownExp, levelRequirementsTable, maxLevel: -1).level;

                    // New weapons are marked completed only after the bonus is computed, so they
                    // earn it in this fight and not again.
                    foreach(Weapon weapon in equippedWeapons) {
                        if(equipmentData.IsWeaponNew(weapon)) {
                            equipmentData.SetWeaponCompleted(weapon);
                        }
                    }
                }
            } else {
                if(!this.willChainQuest
                    && battleEndData.endCondition == EndCondition.BEAST_DIED
                ) {
                    await this.scoringController.ResolvePinOnly();
                }
            }

            // Transfer collected motes to player
            foreach(KeyValuePair<SparkData, int> entry in battleEndData.motes) {
                GlobalGameData.I.avatarData.sparkData.ModifyMoteCount(entry.Key, entry.Value);

                Debug.Log(string.Format(
                    "MOTES > Gained {0} {1} motes, new total: {2} sparks and {3} motes",
                    entry.Value,
                    entry.Key.type,
                    GlobalGameData.I.avatarData.sparkData.GetSparkCount(entry.Key),
                    GlobalGameData.I.avatarData.sparkData.GetMoteCount(entry.Key)
                ));
            }

            await Await.Seconds(0.5f);

            // Check for reward dialogs
            DialogueScriptTrigger? scriptTrigger = null;
            // Unlisted conditions leave the trigger null, so no end dialogue plays.
            switch(this.endCondition) {
                case EndCondition.AVATAR_DIED:
                case EndCondition.AVATAR_SPOUTED_OUT:
                case EndCondition.BEAST_FLED:
                    scriptTrigger = DialogueScriptTrigger.OnFightQuestFailed;
                    break;
                case EndCondition.BEAST_DIED:
                    scriptTrigger = DialogueScriptTrigger.OnFightWin;
                    break;
            }

            // A quest that counts a loss as complete gets the win dialogue whatever the outcome,
            // which also allows chaining below.
            if(quest != null && quest.markCompleteOnLose) {
                scriptTrigger = DialogueScriptTrigger.OnFightWin;
            }

            if(scriptTrigger != null) {
                await GlobalGameData.I.dialogueManager.Trigger((DialogueScriptTrigger)scriptTrigger);
            }

            // Chaining requires the win trigger, so it happens on a beast kill or on a quest that
            // counts a loss as complete. Every other path returns to town.
            if(this.willChainQuest && scriptTrigger == DialogueScriptTrigger.OnFightWin) {
                ExpeditionData expeditionData = new ExpeditionData {
                    quest = this.nextQuest,
                    locationName = this.nextQuest.locationName
                };
                GlobalGameData.I.selectedExpedition = expeditionData;

                // A quest that skips tracking goes straight to battle with fresh tracking data.
                // Its empty stats mean the next fight's renown skips the trait and crystal terms.
                if(expeditionData.quest.skipTracking) {
                    TrackingData nextTrackingData = new TrackingData();
                    nextTrackingData.beastIdentity = expeditionData.beast.identity;
                    nextTrackingData.beastStats = new BeastStats(expeditionData.beast.identity, expeditionData.beast.level);
                    nextTrackingData.essenceData = null;
                    // Three consumable slots holding default entries.
                    nextTrackingData.consumables = new ConsumableData[3];
                    nextTrackingData.didPlayerStartFight = false;
                    nextTrackingData.stats = new StatData[0];

                    BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Battle, expeditionData, nextTrackingData);
                } else {
                    BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.PackPreparation, expeditionData);
                }
            } else {
                // win or lose, go back to town
                BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Town);
            }
        }

        /// <summary>
        /// Only while the beast lives: defense drops by 1 but never below 1, for example 3 becomes
        /// 2, the rampage counter refills, and the handler waits one second.
        /// </summary>
        private async Task OnBeastCoreDie(BeastCore core) {
            if(this.beast.isAlive) {
                if(this.beast.stats.defense > 1) {
                    await this.beast.stats.defense.Lose(1);
                }

                await this.ResetRampageCount();

                await Await.Seconds(1f);
            }
        }

        /// <summary>
        /// RunFightLoop, StartFight and OnFightEnded await these hooks at fixed phase points, so a
        /// slow listener delays the fight.
        /// </summary>
        public AsyncCallback onFightStart = new AsyncCallback();
        public AsyncCallback onBeastWakeUp = new AsyncCallback();
        /// <summary>
        /// Lets outside code await the onBeastAboutToDie listeners.
        /// </summary>
        public async Task OnBeastAboutToDie() {
            await this.onBeastAboutToDie?.Invoke();
        }
        public AsyncCallback onBeastAboutToDie = new AsyncCallback();
        public AsyncCallback<BattleCompanion> onCompanionActivated = new AsyncCallback<BattleCompanion>();
        public AsyncCallback<BattleCompanion> onCompanionCompleted = new AsyncCallback<BattleCompanion>();
        public AsyncCallback<EndCondition> onFightEnd = new AsyncCallback<EndCondition>();
        public AsyncCallback onRoundStart = new AsyncCallback();
        public AsyncCallback onPlayerTurnStart = new AsyncCallback();
        public AsyncCallback onPlayerTurnEnd = new AsyncCallback();
        public AsyncCallback onRoundEnd = new AsyncCallback();

        /// <summary>
        /// The reset alert only shows while the rampage count view is active. The counter refills
        /// to the beast's current aggro, which may differ from its value at fight start.
        /// </summary>
        private async Task ResetRampageCount() {
            if(FightViewController.I.ramCountView.gameObject.activeSelf) {
                await FightViewController.I.rampageResetView.ShowAlert();
            }

            await this.flee.SetAmount((int)this.beast.stats.aggro);
        }

        private async Task OnBeastDie(BeastDeathRecord deathRecord) {
            this.EndFight(EndCondition.BEAST_DIED);
        }

        /// <summary>
        /// When rampage is not allowed, as in some tutorials, an empty counter does not end the
        /// fight, which leaves BeastRampage's empty-counter path to run.
        /// </summary>
        private void OnFlee(ResourceChangeRecord record) {
            if(this.allowBeastRampage) {
                this.EndFight(EndCondition.BEAST_FLED);
            }
        }

        /// <summary>
        /// Routes messages through the battle log filter instead of Debug.Log.
        /// </summary>
        public void Log(string log) {
            Logger.Log(log, LogFilter.Battle);
        }
    }
}
