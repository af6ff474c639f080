/*
 * Runs one beast's side of a fight. It keeps one buildup meter per condition, tracks which scales
 * and cores are popped or regrown, and plays the setup, resolve, stun and rampage animations. Each
 * turn method sets `state`, awaits its pre/post AsyncCallbacks, sets `waitingForSignal`, and then
 * waits until one of the private Signal_ animation-event handlers sets it back to None. Setup must
 * run after Awake and after `stats` is assigned, because it reads `stats` and fills dictionaries
 * that Awake creates. Sounds, shakes and particles are looked up by case-insensitive name in the
 * serialized arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.AssetManagement;
using Galnefen.Attributes;
using Random = UnityEngine.Random;
using Animator = UnityEngine.Animator;

namespace BeastBreaker.Beasts {
	[RequireComponent(typeof(BeastMotePool))]
	[RequireComponent(typeof(BeastDeathEffect))]
	[RequireComponent(typeof(BeastAppearance))]
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(TileAdjacencyMatrix))]
	public class Beast : AddressableMonoBehaviour {
		/// <summary>
		/// Names the animation event the beast is waiting for. None means no animation is pending,
		/// which is the only value that ends WaitUntilCurrentAnimationIsFinished.
		/// </summary>
		private enum AnimationSignal {
			None,
			Setup,
			Resolve,
			Stun,
			Rampage
		}

		/// <summary>
		/// The phase set by the turn methods. OnScaleDestroyed plays no shatter sound while this is
		/// still None.
		/// </summary>
		public enum State {
			None,
			RegrowingParts,
			StartingTurn,
			SettingUp,
			Idle,
			Resolving,
			EndingTurn,
			Rampaging
		}

		/// <summary>
		/// Raised and awaited by the phase methods of the same name, so a slow listener delays the
		/// rest of that phase.
		/// </summary>
		public AsyncCallback onPreRegrowParts = new();
		public AsyncCallback onTickDownConditions = new();
		public AsyncCallback onPostRegrowParts = new();
		public AsyncCallback onStartTurn = new();
		public AsyncCallback onPreSetup = new();
		public AsyncCallback onPostSetup = new();
		public AsyncCallback onPreResolve = new();
		public AsyncCallback onPostResolve = new();
		public AsyncCallback onEndTurn = new();
		public AsyncCallback onPlanTurn = new();
		public AsyncCallback<BeastCondition> onGainCondition = new();
		public AsyncCallback<BeastCondition> onLoseCondition = new();
		public AsyncCallback<string> onCustomEvent = new();
		public AsyncCallback<BeastDeathRecord> onDie = new();
		public AsyncCallback<BeastCore> onCoreDie = new();
		public AsyncCallback<TileModifier> onTileModifierTypeAdded = new();
		public AsyncCallback<TileModifier> onTileModifierTypeRemoved = new();
		[RequireReference] public BeastIdentity identity;
		[Cached] public BeastTileTransitioner tileTransitioner;
		[RequireReference] public List<TileData> vitals;
		[Header("Effects")]
		public SoundEvent[] soundEvents;
		public ShakeEvent[] shakeEvents;
		public ParticleAttack[] particleAttacks;
		[Header("Arena")]
		public float arenaSize = 5000f;
		public bool showArenaOutline = true;
		/// <summary>
		/// Set just before an animation starts and cleared by the matching Signal_ handler. A
		/// handler for a different signal leaves it unchanged.
		/// </summary>
		private AnimationSignal waitingForSignal = AnimationSignal.None;
		/// <summary>
		/// Holds one meter for every BeastConditionType except Unknown once Setup has run. The
		/// isAngry-style properties index it directly, so they throw before Setup.
		/// </summary>
		private Dictionary<BeastConditionType, Resource> conditionBuildups;
		/// <summary>
		/// Keyed by GameObject name, which is what animation events pass to Signal_TriggerAttack.
		/// ToDictionary throws if two attacks share a name.
		/// </summary>
		private Dictionary<string, BeastAttack> attacks;
		/// <summary>
		/// Keyed by each modifier's runtime type, so subclasses get separate lists from their base
		/// type.
		/// </summary>
		private Dictionary<System.Type, List<TileModifier>> tileModifiers;
		private bool hasPrimaryAnimationSpeedParameter = false;
		/// <summary>
		/// The speed that ResumePrimaryAnimation restores. It starts at the game's beast speed in
		/// case a resume comes before any pause.
		/// </summary>
		private float savedPrimaryAnimationSpeed;
		public Animator animator { get; private set; }
		public BeastDeathEffect deathEffect { get; private set; }
		public BeastBrain brain { get; private set; }
		public BeastMotePool motePool { get; private set; }
		public TileAdjacencyMatrix tileAdjacencyMatrix { get; private set; }
		public AvatarSpawnPoints avatarSpawnPoints { get; private set; }
		public BeastStats stats { get; set; }
		public State state { get; private set; } = State.None;
		public float regrowSpeedMod { get; set; } = 1.0f;
		public HashSet<BeastScale> poppedScales { get; private set; }
		public HashSet<BeastScale> allScales { get; private set; }
		public HashSet<BeastCore> destroyedCores { get; private set; }
		public HashSet<BeastCore> allCores { get; private set; }
		public string planOverride { get; set; }
		/// <summary>
		/// False when `vitals` is empty, because Any finds no live entity.
		/// </summary>
		public bool isAlive => vitals.Any(v => v.entity.isAlive);
		public bool isAngry => conditionBuildups[BeastConditionType.Anger].isAtMax;
		public bool isScarred => conditionBuildups[BeastConditionType.Scar].isAtMax;
		public bool isStunned => conditionBuildups[BeastConditionType.Stun].isAtMax;
		public bool isWeakened => conditionBuildups[BeastConditionType.Weak].isAtMax;
		/// <summary>
		/// Stunned, but the StunCondition component is missing or not yet fading.
		/// PlayResolveAnimation skips only this first stunned turn.
		/// </summary>
		public bool isFirstStunTurn => isStunned && !IsConditionFading(BeastConditionType.Stun);
		public List<Entity> vitalEntities => vitals.Select(v => v.entity).ToList();
		private bool hasFinishedCurrentAnimation => waitingForSignal == AnimationSignal.None;
		private float animationSpeed => GameManager.I.beastAnimationSpeed;
		private static readonly int Stunned = Animator.StringToHash("Stunned");
		/// <summary>
		/// Maps a particle id to its spawned charge object until FinishPendingParticleEvents swaps
		/// it for the fire prefab.
		/// </summary>
		private Dictionary<string, GameObject> chargingParticles = new();

		/// <summary>
		/// Speed is driven through the "Primary Animation Speed" float when the Animator defines
		/// it, and through Animator.speed otherwise. Inactive children are included in the attack
		/// search. Attacks whose parent has a BeastThorn are left out because they are reached
		/// through BeastThorn.allThorns instead.
		/// </summary>
		private void Awake() {
			animator = GetComponent<Animator>();
			deathEffect = GetComponent<BeastDeathEffect>();

			hasPrimaryAnimationSpeedParameter = false;
			savedPrimaryAnimationSpeed = GameManager.I.beastAnimationSpeed;
			foreach (var parameter in animator.parameters) {
				if (parameter.name == "Primary Animation Speed") {
					hasPrimaryAnimationSpeedParameter = true;
				}
			}

			brain = GetComponent<BeastBrain>();
			motePool = GetComponent<BeastMotePool>();
			tileAdjacencyMatrix = GetComponent<TileAdjacencyMatrix>();
			avatarSpawnPoints = GetComponent<AvatarSpawnPoints>();
			poppedScales = new();
			allScales = new();
			destroyedCores = new();
			allCores = new();
			conditionBuildups = new();
			tileModifiers = new();
			attacks = transform
				.GetComponentsInChildren<BeastAttack>(true)
				.Where(x => x.transform.parent.GetComponent<BeastThorn>() == null)
				.ToDictionary(x => x.name, x => x);
			if (brain == null) {
				Debug.LogError($"Beast '{name}' has no brain!", this);
			}
			brain.Setup();
		}

		public void Setup() {
			foreach (BeastConditionType id in System.Enum.GetValues(typeof(BeastConditionType))) {
				if (id == BeastConditionType.Unknown)
					continue;
				// The meter size starts at the beast's level and is scaled for a strength or
				// weakness modifier. At level 9 a strength match gives floor(9 × 4/3) = 12 and a
				// weakness match gives floor(9 × 2/3) = 6. If both modifiers name the same
				// condition, strength wins because it is checked first.
				int max = (int)stats.level;
				if (stats.strengthModifier?.conditionType == id) {
					max = (int)Mathf.Floor(max * (4f / 3));
				} else if (stats.weaknessModifier?.conditionType == id) {
					max = (int)Mathf.Floor(max * (2f / 3));
				}
				conditionBuildups.Add(id, new(0, max));
			}
			// Subscribing each vital's onDie lets the beast notice its last vital dying. Die
			// unsubscribes again so this happens at most once.
			foreach (var vital in vitals) {
				vital.isVital = true;
				vital.entity.onDie += OnVitalDie;
			}
			foreach (var part in GetComponentsInChildren<BeastBreakable>()) {
				part.Setup();
			}
		}

		/// <summary>
		/// Dead or stunned beasts plan nothing, so brain.PlanTurn and onPlanTurn are skipped
		/// entirely.
		/// </summary>
		public async Task PlanTurn() {
			if (!isAlive)
				return;
			if (isStunned)
				return;
			await brain.PlanTurn();
			await onPlanTurn.Invoke();
		}

		/// <summary>
		/// The beast does nothing while stunned. Intro plans fire an animator trigger named after
		/// the plan and bypass the tile transitioner. Otherwise a one-shot planOverride trigger
		/// takes the place of brain.SetupTurn.
		/// </summary>
		public async Task PlaySetupAnimation() {
			if (isStunned)
				return;

			state = State.SettingUp;
			await onPreSetup.Invoke();

			// Attacks stay hidden and canceled during setup until after the enemy emerges
			foreach (var attack in attacks.Values) {
				attack.Hide();
			}

			var isIntro = brain.plan is "IntroUnaware" or "IntroAmbush";
			if (!isIntro && tileTransitioner != null)
				tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Setup);
			Logger.Log($"{name}: Waiting for Setup Signal", LogFilter.Beast, this);
			// This must be set before any trigger fires, or Signal_TurnSetUp would see None, log a
			// warning and still proceed.
			waitingForSignal = AnimationSignal.Setup;
			SetPrimaryAnimationSpeed(animationSpeed);
			if (isIntro) {
				this.animator.SetTrigger(brain.plan);
			} else {
				if (!string.IsNullOrEmpty(planOverride)) {
					Debug.Log($"Overriding animation: {planOverride}");
					this.animator.SetTrigger(planOverride);
					// Cleared after use so the override affects only this one setup.
					this.planOverride = null;
				} else {
					await brain.SetupTurn();
				}
			}
			if (!isIntro && tileTransitioner != null)
				tileTransitioner.SetState(BeastTileTransitioner.TransitionState.PostSetup);
			// Returns only once Signal_TurnSetUp (or another handler) resets waitingForSignal,
			// then the tile transition runs to completion.
			await WaitUntilCurrentAnimationIsFinished();
			if (!isIntro && tileTransitioner != null) {
				tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Animating);
				await Await.Until(() => tileTransitioner.isDone);
			}

			// Ready to go! Time to show our attacks
			foreach (var attack in attacks.Values) {
				// Every attack is uncanceled, but only active ones that can attack are shown
				// again.
				attack.Uncancel();
				if (attack.canAttack && attack.gameObject.activeInHierarchy) {
					attack.Show();
				}
			}
			state = State.Idle;
			await onPostSetup.Invoke();
		}

		/// <summary>
		/// On later stunned turns resolution still runs. Only the first stunned turn is skipped.
		/// </summary>
		public async Task PlayResolveAnimation() {
			if (this.isFirstStunTurn)
				return;

			// After-images are faded both before and after the brain resolves, so none survive
			// into the next phase.
			state = State.Resolving;
			await onPreResolve.Invoke();
			TileAfterImage.FadeAllAfterImages();
			Logger.Log($"{this.name}: Waiting for Resolve Signal", LogFilter.Beast, this);
			waitingForSignal = AnimationSignal.Resolve;
			SetPrimaryAnimationSpeed(animationSpeed);
			await brain.ResolveTurn();
			await WaitUntilCurrentAnimationIsFinished();
			await onPostResolve.Invoke();
			TileAfterImage.FadeAllAfterImages();
		}

		/// <summary>
		/// No trigger is set here. The method waits for a Setup signal from whatever animation the
		/// Animator is already playing.
		/// </summary>
		public async Task PlayTriggeredAnimation() {
			state = State.SettingUp;
			Logger.Log($"{name}: Waiting for Setup Signal", LogFilter.Beast, this);
			waitingForSignal = AnimationSignal.Setup;
			SetPrimaryAnimationSpeed(animationSpeed);
			await WaitUntilCurrentAnimationIsFinished();
			state = State.Idle;
		}

		/// <summary>
		/// Cancels this beast's own attacks and every thorn attack before the rampage animation
		/// starts.
		/// </summary>
		public async Task PlayRampageAnimation() {
			state = State.Rampaging;
			waitingForSignal = AnimationSignal.Rampage;

			// Cancel all attacks
			foreach (var (attackName, attack) in attacks) {
				attack.Cancel();
			}
			foreach (var thorn in BeastThorn.allThorns) {
				thorn.attack.Cancel();
			}

			if (tileTransitioner != null)
				tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Setup);

			// Adds a StunCondition component only to await its RemoveCondition, so stun clearing
			// finishes before the Rampage trigger fires.
			var stunComponent = gameObject
				.AddComponent(GetConditionComponentType(BeastConditionType.Stun)) as BeastCondition;
			if (stunComponent != null) {
				await stunComponent.RemoveCondition();
			}

			SetPrimaryAnimationSpeed(animationSpeed);
			brain.Unflip();
			this.animator.SetTrigger("Rampage");
			this.animator.SetBool("Turned Around", false);
			this.animator.SetBool("TurnAround", false);

			// The animation runs for 0.1 s after the trigger, is held paused for the whole tile
			// transition, and then resumes at game speed. The wait ends when
			// Signal_RampageFinished or Signal_RampageInterrupt clears the signal.
			await Await.Seconds(0.1f);
			PausePrimaryAnimation();
			if (tileTransitioner != null) {
				tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Animating);
				await Await.Until(() => tileTransitioner.isDone);
			}
			SetPrimaryAnimationSpeed(animationSpeed);
			await WaitUntilCurrentAnimationIsFinished();
			state = State.Idle;
		}

		/// <summary>
		/// Unsubscribing first stops a later vital death from running Die again.
		/// </summary>
		public async Task Die(Entity attacker) {
			foreach (var vital in vitals) {
				vital.entity.onDie -= OnVitalDie;
			}
			await onDie.Invoke(new BeastDeathRecord(attacker, this));
		}

		/// <summary>
		/// Unknown types and calls before Setup find no meter and do nothing. When the gain fills
		/// the meter and no component of the matching type exists, one is added, onGainCondition is
		/// raised, and the instant effect is applied. Further gains while already full add nothing.
		/// </summary>
		public async Task AddConditionBuildup(BeastConditionType conditionType, int amount) {
			Resource? buildup;
			if (conditionBuildups.TryGetValue(conditionType, out buildup)) {
				await buildup.Gain(amount);

				Type componentType = GetConditionComponentType(conditionType);

				if (buildup.isAtMax && GetComponent(componentType) == null) {
					SoundController.I.PlayOneShot(FightManager.I.effects.gainConditionSound);
					var condition = gameObject.AddComponent(componentType) as BeastCondition;
					await onGainCondition?.Invoke(condition);
					await condition.ApplyInstantEffect();
				}
			}
		}

		public async Task ResetConditionBuildup(BeastConditionType conditionType) {
			Resource? buildup;
			if (conditionBuildups.TryGetValue(conditionType, out buildup)) {
				// The meter is emptied without awaiting. The condition component itself is left on
				// the object, and only onLoseCondition is raised for it.
				AsyncUtils.FireAndForget(() => buildup.LoseAll());
			}
			var condition = gameObject
				.GetComponent(GetConditionComponentType(conditionType)) as BeastCondition;
			if (condition != null)
				await onLoseCondition?.Invoke(condition);
		}

		/// <summary>
		/// Maps each condition to the component type that AddConditionBuildup,
		/// ResetConditionBuildup and IsConditionFading look up. Anything else returns null.
		/// </summary>
		public Type GetConditionComponentType(BeastConditionType conditionType) {
			switch (conditionType) {
				case BeastConditionType.Anger:
					return typeof(AngerCondition);
				case BeastConditionType.Scar:
					return typeof(ScarCondition);
				case BeastConditionType.Stun:
					return typeof(StunCondition);
				case BeastConditionType.Weak:
					return typeof(WeakCondition);
				case BeastConditionType.Slow:
					return typeof(SlowCondition);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns null for Unknown or before Setup instead of throwing, unlike IsConditionActive.
		/// </summary>
		public Resource GetConditionBuildup(BeastConditionType conditionType) {
			Resource? buildup;
			if (conditionBuildups.TryGetValue(conditionType, out buildup)) {
				return buildup;
			}
			return null;
		}

		public bool IsConditionActive(BeastConditionType conditionType) {
			return conditionBuildups[conditionType].isAtMax;
		}

		public bool IsConditionFading(BeastConditionType conditionType) {
			var component = gameObject.GetComponent(GetConditionComponentType(conditionType)) as BeastCondition;
			return component != null && component.isFading;
		}

		public void RemoveScale(BeastScale scale) {
			poppedScales.Remove(scale);
			allScales.Remove(scale);
		}

		/// <summary>
		/// Moves the core from allCores to destroyedCores before raising onCoreDie, so listeners
		/// see the updated sets.
		/// </summary>
		public async Task OnCoreDie(BeastCore core, DeathRecord record) {
			destroyedCores.Add(core);
			allCores.Remove(core);
			await onCoreDie.Invoke(core);
		}

		/// <summary>
		/// The sets change only when core.TryRegrow reports success.
		/// </summary>
		public async Task OnCoreRegenerate(BeastCore core) {
			if (await core.TryRegrow()) {
				allCores.Add(core);
				destroyedCores.Remove(core);
				core.OnRegenerate();
			}
		}

		/// <summary>
		/// Records the scale in poppedScales, which RegrowParts needs to be non-empty before it
		/// regrows anything.
		/// </summary>
		public async Task OnScaleDestroyed(BeastScale scale) {
			if (state != State.None)
				SoundController.I.PlayOneShot(FightManager.I.effects.scaleShatterSound);
			poppedScales.Add(scale);
		}

		/// <summary>
		/// A vital's death kills the beast only when it leaves no vital alive.
		/// </summary>
		private async Task OnVitalDie(DeathRecord deathRecord) {
			if (!isAlive)
				await Die(deathRecord.attackingEntity);
		}

		/// <summary>
		/// onTileModifierTypeAdded fires only for the first modifier of a given runtime type.
		/// onTileModifierTypeRemoved fires once that type's list is empty again. Neither invoke is
		/// awaited.
		/// </summary>
		public void OnTileModifierAdded(TileModifier modifier) {
			var list = GetTileModifiers(modifier.GetType());
			if (list.Count == 0)
				onTileModifierTypeAdded?.Invoke(modifier);
			list.Add(modifier);
		}

		public void OnTileModifierRemoved(TileModifier modifier) {
			var list = GetTileModifiers(modifier.GetType());
			list.Remove(modifier);
			if (list.Count == 0)
				onTileModifierTypeRemoved?.Invoke(modifier);
		}

		public List<TileModifier> GetTileModifiers<T>() where T : TileModifier {
			return GetTileModifiers(typeof(T));
		}

		/// <summary>
		/// The first lookup of a type creates and stores an empty list. Callers get the live list,
		/// so changes to it change this beast's state.
		/// </summary>
		public List<TileModifier> GetTileModifiers(System.Type type) {
			List<TileModifier>? list;
			if (tileModifiers.TryGetValue(type, out list))
				return list;
			list = new();
			tileModifiers.Add(type, list);
			return list;
		}

		public BeastAttack GetAttack(string name) {
			BeastAttack? attack;
			if (!attacks.TryGetValue(name, out attack))
				return null;
			return attack;
		}

		public IEnumerable<BeastAttack> GetAllAttacks() {
			return attacks.Values;
		}

		/// <summary>
		/// Combines attacks of living thorns with the beast's own attacks. Union drops duplicates,
		/// and the filter keeps only active attacks that can attack.
		/// </summary>
		public IEnumerable<BeastAttack> GetAllActiveAttacks() {
			return BeastThorn.allThorns.Where((x) => x.entity.isAlive)
				.Select((x) => x.attack)
				.Union(attacks.Values)
				.Where(x => x.gameObject.activeInHierarchy && x.canAttack);
		}

		/// <summary>
		/// Waits for Signal_StunnedSetup, which jumps the stun animation past its event frame
		/// before clearing the signal.
		/// </summary>
		public async Task OnStunned() {
			SetPrimaryAnimationSpeed(animationSpeed);
			animator.SetTrigger(Stunned);
			Logger.Log($"{name}: Waiting for Stunned Signal", LogFilter.Beast, this);
			waitingForSignal = AnimationSignal.Stun;
			await WaitUntilCurrentAnimationIsFinished();
		}

		public async Task WaitUntilCurrentAnimationIsFinished() {
			await Await.Until(() => hasFinishedCurrentAnimation);
		}
		
		/// <summary>
		/// A scarred beast only pops the UI and regrows nothing. Otherwise candidates are collected
		/// by searching out from every live core. Scales marked startDead are removed on the very
		/// first turn. Up to stats.defense.amount scales are then regrown in random order. The loop
		/// ends when the budget, the candidates or poppedScales run out.
		/// </summary>
		public virtual async Task RegrowParts() {
			state = State.RegrowingParts;
			await onPreRegrowParts.Invoke();
			if (isScarred) {
				FightViewController.I.beastView.grwPopper.Pop();
			} else {
				List<BeastScale> candidates = new();
				foreach (var core in allCores) {
					FindBestCandidates(core, candidates);
				}

				// Decrementing i after RemoveAt makes the next pass read the element that shifted
				// into slot i.
				for (int i = 0; i < candidates.Count; i++) {
					var scale = candidates[i];
					if (scale != null && scale.startDead &&
					    FightManager.I.fullTurnCount == 0) {
						candidates.RemoveAt(i);
						i--;
					}
				}

				int regrows = stats.defense.amount;
				// Example with defense 2 and candidates {A, B}: B succeeds and the budget drops to
				// 1; the search from B may add a new dead neighbour D; A then fails and the budget
				// stays at 1; D is tried last. A failed scale is not retried, because it was
				// already taken out of the list.
				while (regrows > 0 && candidates.Count > 0 && poppedScales.Count > 0) {
					var candidate = Galnefen.VoHelp.PickRandom<BeastScale>(candidates);
					candidates.Remove(candidate);
					var success = await candidate.TryRegrow();
					if (success) {
						regrows--;
						AsyncUtils.FireAndForget(() => candidate.entity.Resurrect(0));
						poppedScales.Remove(candidate);
						// A regrown scale can now reach more dead neighbours, so the search
						// restarts from it and adds them as new candidates.
						FindBestCandidates(candidate, candidates);
						// The re-search can find startDead scales again, so they are filtered out
						// as above.
						candidates.RemoveAll(scale => scale != null && scale.startDead && FightManager.I.fullTurnCount == 0);
						FightViewController.I.beastView.grwPopper.Pop();
						SoundController.I.PlayOneShot(FightManager.I.effects.scaleRegrowSound);
						await Await.Seconds(0.1f / this.regrowSpeedMod);
					} else {
						FightViewController.I.beastView.grwPopper.Pop();
						SoundController.I.PlayOneShot(FightManager.I.effects.scaleRegrowFailSound);
						await Await.Seconds(0.1f / this.regrowSpeedMod);
					}
				}
			}
			state = State.Idle;
			await onPostRegrowParts.Invoke();
			await Await.Seconds(0.05f);
		}

		/// <summary>
		/// Breadth-first search over tile adjacency. Live tiles spread to their neighbours, but
		/// only when no neighbour carries a StuntedModifier. Dead tiles never spread; dead scale or
		/// thorn tiles are added once each as candidates. For example, a core next to live S1 and
		/// dead S2, where S1 borders dead S3, yields {S2, S3}.
		/// </summary>
		private void FindBestCandidates(BeastPart part, List<BeastScale> candidates) {
			System.Collections.Generic.Queue<Tile> unvisited = new();
			System.Collections.Generic.HashSet<Tile> visited = new();
			// The start tile is not put in `visited`, so a neighbour can enqueue it once more.
			unvisited.Enqueue(part.tile);

			while (unvisited.Count > 0) {
				var tile = unvisited.Dequeue();
				var neighbors = tileAdjacencyMatrix.GetAdjacentTiles(tile);

				bool hasStunNeighbor = false;
				// We can't get past stun tiles
				foreach (var neighbor in neighbors) {
					if (neighbor.TryGetComponent<BeastBreakable>(out var neighborBreakable) &&
						neighborBreakable.HasTileModifier<StuntedModifier>()) {
						hasStunNeighbor = true;
						break;
					}
				}

				if (tile.data.entity.isAlive && !hasStunNeighbor) {
					// Add all our neighbors to be checked if we're alive
					foreach (var neighbor in neighbors) {
						if (visited.Add(neighbor)) {
							unvisited.Enqueue(neighbor);
						}
					}
				} else if (!tile.data.entity.isAlive) {
					// Let regrow if this is a dead scale/thorn (only pop on vital tiles/thorns)
					if (tile.data.type == TileType.Scale || tile.data.type == TileType.Thorn) {
						var candidate = tile.GetComponent<BeastScale>();
						if (!candidates.Contains(candidate))
							candidates.Add(candidate);
					}
				}
			}
		}

		/// <summary>
		/// Only raises the callback; the condition components respond to it.
		/// </summary>
		public virtual async Task TickDownConditions() {
			await onTickDownConditions.Invoke();
		}

		public async Task StartTurn() {
			state = State.StartingTurn;
			await onStartTurn.Invoke();
		}

		public async Task EndTurn() {
			state = State.EndingTurn;
			await onEndTurn.Invoke();
		}

		public async Task CustomEvent(string eventName) {
			await onCustomEvent.Invoke(eventName);
		}

		// Audio Functions

		public void PausePrimaryAnimation() {
			// Only a nonzero speed is saved, so pausing twice still keeps the speed from before
			// the first pause.
			float speed = GetPrimaryAnimationSpeed();
			if (speed != 0)
				savedPrimaryAnimationSpeed = speed;
			SetPrimaryAnimationSpeed(0);
		}

		public void ResumePrimaryAnimation() {
			// Only a paused animation is resumed, so a speed set in the meantime is not
			// overwritten.
			if (GetPrimaryAnimationSpeed() == 0)
				SetPrimaryAnimationSpeed(savedPrimaryAnimationSpeed);
		}

		/// <summary>
		/// Reads the same control that SetPrimaryAnimationSpeed writes, chosen once in Awake.
		/// </summary>
		public float GetPrimaryAnimationSpeed() {
			if (hasPrimaryAnimationSpeedParameter) {
				return animator.GetFloat("Primary Animation Speed");
			} else {
				return animator.speed;
			}
		}

		public void SetPrimaryAnimationSpeed(float speed) {
			if (hasPrimaryAnimationSpeedParameter) {
				animator.SetFloat("Primary Animation Speed", speed);
			} else {
				animator.speed = speed;
			}
		}

		/// <summary>
		/// Matches the name case-insensitively. The error message names the clip currently playing
		/// on layer 0.
		/// </summary>
		public void PlaySoundEvent(string eventId) {
			var soundEvent = soundEvents.FirstOrDefault(x => x.name.Equals(eventId, StringComparison.InvariantCultureIgnoreCase));
			if (soundEvent == null) {
				Debug.LogError($"{animator.GetCurrentAnimatorClipInfo(0)[0].clip.name}: No sound with name \"{eventId}\" was found on beast {name}");
				return;
			}

			SoundController.I.PlayOneShot(soundEvent.eventId);
		}

		public void PlayShakeEvent(string shakeId) {
			var shakeEvent = shakeEvents.FirstOrDefault(x => x.name.Equals(shakeId, StringComparison.InvariantCultureIgnoreCase));
			if (shakeEvent == null) {
				Debug.LogError($"{animator.GetCurrentAnimatorClipInfo(0)[0].clip.name}: No shake with name \"{shakeId}\" was found on beast {name}");
				return;
			}

			WorldCamera.I.shaker.Shake(shakeEvent.shake, shakeEvent.magnitude);
		}

		public void StartParticleEvent(string particleId) {
			var particleAttack = particleAttacks.FirstOrDefault(x => x.name.Equals(particleId, StringComparison.InvariantCultureIgnoreCase));
			if (particleAttack == null) {
				Debug.LogError($"{animator.GetCurrentAnimatorClipInfo(0)[0].clip.name}: No particle with name \"{particleId}\" was found on beast {name}");
				return;
			}

			// A repeated id logs an error and continues, replacing the stored object for that id.
			if (chargingParticles.ContainsKey(particleId)) {
				Debug.LogError($"Trying to start charging particle event '{particleId}', but there is a pending event with the same name that was never resolved!", this);
			}

			// A particle tied to a dead attack tile spawns nothing and is not recorded as pending.
			if (particleAttack.attackTile != null) {
				if (!particleAttack.attackTile.entity.isAlive) {
					return;
				}
			}

			var go = GameObject.Instantiate(particleAttack.chargePrefab, particleAttack.chargeParent);
			chargingParticles[particleId] = go;
		}

		/// <summary>
		/// For each pending charge, destroys the charge object and spawns the matching fire prefab
		/// under fireParent, then forgets all pending ids.
		/// </summary>
		public void FinishPendingParticleEvents() {
			foreach (var kvp in chargingParticles) {
				GameObject.Destroy(kvp.Value);
				var particleAttack = particleAttacks.FirstOrDefault(x => x.name.Equals(kvp.Key, StringComparison.InvariantCultureIgnoreCase));
				GameObject.Instantiate(particleAttack.firePrefab, particleAttack.fireParent);
			}
			chargingParticles.Clear();
		}

		// Animation Signals

		private async void Signal_TurnSetUp(AnimationEvent animationEvent) {
			// Accepted when waiting for Setup. With nothing pending it only warns and still runs,
			// and it is ignored while another signal is pending.
			if (waitingForSignal != AnimationSignal.Setup) {
				if (waitingForSignal == AnimationSignal.None)
					Debug.LogWarning($"{name}: Recieved Setup Signal but we were not waiting for it.");
				else
					return;
			}

			Logger.Log($"{name}: Received Beast Turn Set Up Signal", LogFilter.Beast, this);
			// We want an animation event to happen on the last frame (max time) such that we can transition
			// to the next state (max time = length of animation).
			// However, Unity ignores events that occur at the maximum time and thus never fires them
			// (Unless its a looping animation, which we don't care about).
			// We therefore play one frame INTO the range of the next state, which causes the frame to skip
			// the last frame.
			PausePrimaryAnimation();
			// Example: an event at 1.2 s in a 1.5 s state gives 0.8 + 0.0001 = 0.8001 normalized
			// time. State hash 0 makes Play move the current state rather than switch states.
			animator.Play(0, -1, (animationEvent.time / animationEvent.animatorStateInfo.length) + 0.0001f); // Just a little bit to enter the next frame
			// Waiting two frames before clearing means the awaiting phase resumes only after the
			// animator has applied the jump.
			await new WaitForFrames(2);
			waitingForSignal = AnimationSignal.None;
		}

		private async void Signal_TurnResolved() {
			// Uses the same acceptance rule as Signal_TurnSetUp, but just pauses instead of
			// jumping past the frame.
			if (waitingForSignal == AnimationSignal.None)
				Debug.LogWarning($"{name}: Recieved Resolved Signal but we were not waiting for it.");
			else if (waitingForSignal != AnimationSignal.Resolve)
				return;
			Logger.Log($"{name}: Received Beast Turn Resolved Signal", LogFilter.Beast, this);
			PausePrimaryAnimation();
			waitingForSignal = AnimationSignal.None;
		}

		private async void Signal_StunnedSetup(AnimationEvent animationEvent) {
			// Uses the same acceptance rule and frame jump as Signal_TurnSetUp, for the stun
			// animation started by OnStunned.
			if (waitingForSignal != AnimationSignal.Stun) {
				if (waitingForSignal == AnimationSignal.None)
					Debug.LogWarning($"{name}: Recieved Stunned Signal but we were not waiting for it.");
				else
					return;
			}

			Logger.Log($"{name}: Received Beast Stunned Signal", LogFilter.Beast, this);
			// We want an animation event to happen on the last frame (max time) such that we can transition
			// to the next state (max time = length of animation).
			// However, Unity ignores events that occur at the maximum time and thus never fires them
			// (Unless its a looping animation, which we don't care about).
			// We therefore play one frame INTO the range of the next state, which causes the frame to skip
			// the last frame.
			PausePrimaryAnimation();
			animator.Play(0, -1, (animationEvent.time / animationEvent.animatorStateInfo.length) + 0.0001f); // Just a little bit to enter the next frame
			await new WaitForFrames(2);
			waitingForSignal = AnimationSignal.None;
		}

		private async void Signal_TriggerAttack(AnimationEvent animationEvent) {
			// The local `name` shadows the component's name, which is why the log uses this.name.
			var name = animationEvent.stringParameter;
			// Attacks fire only while a resolve animation is pending.
			if (waitingForSignal != AnimationSignal.Resolve)
				return;
			Logger.Log($"{this.name}: Received Beast Trigger Attack Signal", LogFilter.Beast, this);
			var attack = GetAttack(name);
			if (attack == null) {
				Debug.LogError($"Cannot trigger attack \"{name}\" because it does not exist!");
				return;
			}

			PlaySoundEvent("Attack");
			// The animation stays paused while the attack resolves and restarts at game speed
			// afterwards.
			PausePrimaryAnimation();
			Debug.Log("Triggering attack");
			FightViewController.I.beastView.atkPopper.Pop();
			await attack.TriggerAttack();
			SetPrimaryAnimationSpeed(animationSpeed);
		}

		private async void Signal_RampageInterrupt() {
			// The rampage stops early only when a companion is still usable and the fight has not
			// ended with the beast dead or fled. Otherwise the animation plays on to
			// Signal_RampageFinished.
			if (FightManager.I.AreAnyCompanionsUsable() && FightManager.I.endCondition != EndCondition.BEAST_DIED && FightManager.I.endCondition != EndCondition.BEAST_FLED && waitingForSignal == AnimationSignal.Rampage) {
				PausePrimaryAnimation();
				waitingForSignal = AnimationSignal.None;
			}
		}

		private async void Signal_RampageFinished() {
			// Uses the same acceptance rule as Signal_TurnResolved, applied to the Rampage signal.
			if (waitingForSignal == AnimationSignal.None)
				Debug.LogWarning($"{name}: Recieved Resolved Signal but we were not waiting for it.");
			else if (waitingForSignal != AnimationSignal.Rampage)
				return;
			PausePrimaryAnimation();
			waitingForSignal = AnimationSignal.None;
		}

		private async void Signal_CustomEvent(string eventName) {
			Logger.Log($"{name}: Received Beast Custom Event Signal", LogFilter.Beast, this);

			// Only SystemException subclasses are caught and logged. Anything else escapes the
			// async void handler.
			try {
				await CustomEvent(eventName);
			} catch (SystemException e) {
				Debug.LogError(e);
			}
		}

		private void Signal_PlaySound(string soundName) {
			PlaySoundEvent(soundName);
		}

		private void Signal_PlayShake(string shakeName) {
			PlayShakeEvent(shakeName);
		}

		/// <summary>
		/// Besides its sound and shake, this event wakes the beast through FightManager.
		/// </summary>
		private void Signal_Roar() {
			PlaySoundEvent("Roar");
			PlayShakeEvent("Roar");
			FightManager.I.WakeUpBeast();
		}

		private void Signal_Step() {
			PlaySoundEvent("Step");
			PlayShakeEvent("Step");
		}

		private void Signal_AttackFX() {
			PlaySoundEvent("Attack");
			FinishPendingParticleEvents();
		}

		private void Signal_StartAttackParticle(string particleId) {
			StartParticleEvent(particleId);
		}

		/// <summary>
		/// Draws only in edit mode. Example: dimensions 1600×900 give a main rectangle at ±800,
		/// ±450. The fog rectangle is twice as wide and 1.5 times as tall, at ±1600, ±675.
		/// </summary>
		private void OnDrawGizmos() {
			if (Application.isPlaying)
				return;

			if (showArenaOutline) {
				var dimensions = Arena.GetArenaDimensions(arenaSize);
				float minX = -dimensions.x / 2f, maxX = dimensions.x / 2f, maxY = dimensions.y / 2f, minY = -dimensions.y / 2f;

				// Main rect
				Gizmos.color = Color.white;
				Gizmos.DrawLine(new Vector2(minX, minY), new Vector2(maxX, minY));
				Gizmos.DrawLine(new Vector2(maxX, minY), new Vector2(maxX, maxY));
				Gizmos.DrawLine(new Vector2(maxX, maxY), new Vector2(minX, maxY));
				Gizmos.DrawLine(new Vector2(minX, maxY), new Vector2(minX, minY));

				minX *= 2f;
				maxX *= 2f;
				maxY *= 1.5f;
				minY *= 1.5f;

				// Fog rect
				Gizmos.color = Color.white.Alpha(0.5f);
				Gizmos.DrawLine(new Vector2(minX, minY), new Vector2(maxX, minY));
				Gizmos.DrawLine(new Vector2(maxX, minY), new Vector2(maxX, maxY));
				Gizmos.DrawLine(new Vector2(maxX, maxY), new Vector2(minX, maxY));
				Gizmos.DrawLine(new Vector2(minX, maxY), new Vector2(minX, minY));
			}
		}

		/// <summary>
		/// Looked up by `name` in PlaySoundEvent. `eventId` is the FMOD event passed to
		/// PlayOneShot.
		/// </summary>
		[System.Serializable]
		public class SoundEvent {
			public string name;
			[EventRef] public string eventId;
		}

		[System.Serializable]
		public class ShakeEvent {
			public string name;
			public ShakeDefinition shake;
			public float magnitude = 1;
		}

		/// <summary>
		/// `chargePrefab` is spawned when the particle starts and `firePrefab` when pending events
		/// finish. A dead `attackTile` suppresses the charge.
		/// </summary>
		[System.Serializable]
		public class ParticleAttack {
			public string name;
			public TileData attackTile;
			public Transform chargeParent;
			public GameObject chargePrefab;
			public Transform fireParent;
			public GameObject firePrefab;
		}
	}
}
