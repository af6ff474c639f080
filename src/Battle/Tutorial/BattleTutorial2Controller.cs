/*
 * Runs a three-phase scripted tutorial fight. The controller registers the phases and hooks fight
 * events. A rampage push to zero or a player death is met with a fade to black and a state reset
 * instead of the usual outcome. Phase 1 hides most fight UI, sets up the ambush intro, starts the
 * fight loop and advances at the first player turn. Phase 2 swaps between two prompts depending on
 * whether the second ability can be paid for, hides them while anything is focused or an ability
 * runs, and advances at a turn end once that charge was reached.
 */
using UnityEngine;
using System;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using BeastBreaker.UI.Modal;
using BeastBreaker.Records;
using BeastBreaker.Shared.Tutorial;
using DG.Tweening;
using UnityAsync;
using BeastBreaker.AssetManagement;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
  public class BattleTutorial2Controller : TutorialController
  {
    [SerializeField] Canvas canvas;
    [SerializeField] CanvasGroup fadeToBlack;
    [SerializeField] AssetReferenceDialogueData rampageDialogue;
    [SerializeField] Tutorial2Phase1 phase1;
    [SerializeField] Tutorial2Phase2 phase2;
    [SerializeField] Tutorial2Phase3 phase3;

    /// <summary>
    /// Set before the dialogue is awaited, so a second push to zero during that dialogue does not
    /// queue it again.
    /// </summary>
    bool hasShownRampageDialogue;

    public override bool shouldShowScoringScreen => false;

    protected override void Init()
    {
      // Phases are passed in the order they run; NextPhase steps through this sequence.
      SetupPhases(phase1, phase2, phase3);

      canvas.worldCamera = Camera.main;

      FightManager.I.onFightStart += NextPhase;
      FightManager.I.flee.onPushedZero += OnRampagePushedZero;
      FightManager.I.flee.onLose += OnRampageLose;
      FightManager.I.avatar.entity.onPostDie += OnPlayerDied;
    }

    void OnDestroy()
    {
      // If the fight manager is already gone there is nothing to unsubscribe from, and
      // dereferencing it would throw.
      if (FightManager.I == null)
        return;

      FightManager.I.onFightStart -= NextPhase;
      FightManager.I.flee.onPushedZero -= OnRampagePushedZero;
      FightManager.I.flee.onLose -= OnRampageLose;
      FightManager.I.avatar.entity.onPostDie -= OnPlayerDied;
    }

    /// <summary>
    /// In any phase but phase 3, a loss on the flee resource is answered by setting it back to the
    /// beast's aggro stat, so only phase 3 leaves that loss in place.
    /// </summary>
    async Task OnRampageLose(ResourceChangeRecord record)
    {
      if (currentPhase != phase3)
        await FightManager.I.flee.SetAmount(FightManager.I.beast.stats.aggro);
    }

    /// <summary>
    /// The reset happens while the screen is fully black: a 1s fade out, the reset, a 0.5s hold and
    /// a 1s fade in, so about 2.5s pass before any dialogue.
    /// </summary>
    async Task OnRampagePushedZero(ResourceChangeRecord record)
    {
      await fadeToBlack.DOFade(1, 1f).WaitForTween();
      await FightManager.I.flee.SetAmount(FightManager.I.beast.stats.aggro);
      await Await.Seconds(0.5f);
      await fadeToBlack.DOFade(0, 1f).WaitForTween();

      if (!hasShownRampageDialogue)
      {
        hasShownRampageDialogue = true;

        await ShowConvo(rampageDialogue);
      }
    }

    /// <summary>
    /// Resurrect and FillToMax are started without awaiting, so the avatar is moved to the ambush
    /// point right after resurrection begins, and the fade-in starts after the 0.5s hold whether or
    /// not they have finished.
    /// </summary>
    async Task OnPlayerDied(DeathRecord record)
    {
      await fadeToBlack.DOFade(1, 1f).WaitForTween();
      AsyncUtils.FireAndForget(() => FightManager.I.avatar.entity.Resurrect(0));
      FightManager.I.avatar.transform.position = FightManager.I.beast.avatarSpawnPoints.ambushPoint;
      AsyncUtils.FireAndForget(() => FightManager.I.avatar.actions.FillToMax());

      await Await.Seconds(0.5f);
      await fadeToBlack.DOFade(0, 1f).WaitForTween();
    }
  }

  [Serializable]
  sealed class Tutorial2Phase1 : TutorialPhase
  {
    public override async void OnBegin()
    {
      var beast = FightManager.I.beast;
      var avatar = FightManager.I.avatar;

      // Hide most UI elements
      FightViewController.I.ramCountView.gameObject.SetActive(false);
      FightViewController.I.beastConditionViewParent.gameObject.SetActive(false);
      FightViewController.I.beastTileModifiersView.gameObject.SetActive(false);
      FightViewController.I.essenceView.gameObject.SetActive(false);
      FightViewController.I.companionsView.gameObject.SetActive(false);
      FightViewController.I.statusEffectListView.gameObject.SetActive(false);
      FightViewController.I.armorInfoListView.gameObject.SetActive(false);

      var beastView = FightViewController.I.beastView;
      beastView.levelView.gameObject.SetActive(false);
      beastView.aggView.gameObject.SetActive(false);
      // Name and element are explicitly kept visible even though most other beast info is hidden.
      beastView.nameField.gameObject.SetActive(true);
      beastView.elementView.gameObject.SetActive(true);
      avatar.weapon.consumablesView.gameObject.SetActive(false);

      // The loop starts at index 1, so view 0 is left as it is, view 1 is shown and every later
      // view is hidden; with four views, 2 and 3 are hidden.
      for (var i = 1; i < FightManager.I.avatar.weapon.abilityViews.Count; i++)
      {
        var view = FightManager.I.avatar.weapon.abilityViews[i];
        view.gameObject.SetActive(i == 0 || i == 1);
      }

      // So players don't accidentally activate abilities that were hidden
      avatar.weapon.enableHotkeys = false;

      // So the arena does not end up using walk-in anims for the beast
      // (we need different animations -- see SetupBeastForAmbushIntro)
      beast.animator.speed = 0;

      // So no tile enlarging plays
      beast.transform.position = Vector3.right * (beast.arenaSize * 2);

      // Only cores that are not vitals and carry a MoteDropper are stopped from dropping motes;
      // vital cores keep their drops.
      foreach (var core in beast.allCores)
      {
        if (!beast.vitals.Contains(core.tile.data) && core.TryGetComponent(out MoteDropper dropper))
          dropper.PreventMotesFromDropping();
      }

      // The offset position and frozen animator apply only while the avatar is set up, and are
      // restored right after.
      FightManager.I.SetupAvatar(IntroMode.AmbushIntro);
      beast.transform.position = Vector3.zero;
      beast.animator.speed = 1;

      // But don't wait for the fight loop to play out -- the ambush ability
      // should be bypassing part of this screens scripted flow
      FightManager.I.RunFightLoop(IntroMode.AmbushIntro, isTutorial: true);
      // The first player turn start ends phase 1; OnEnd removes this handler so it fires once.
      FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
    }

    public override void OnEnd()
    {
      FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
    }

    async Task OnPlayerTurnStart()
    {
      NextPhase();
    }
  }

  [Serializable]
  sealed class Tutorial2Phase2 : TutorialPhase
  {
    public TutorialPrompt generatesChargePrompt;
    public TutorialPrompt spendChargePrompt;
    public AssetReferenceDialogueData introDialogue;
    public AssetReferenceDialogueData chargedDialogue;

    /// <summary>
    /// Remembers the focus state of the previous frame, so prompts change only when focus turns on
    /// or off, not on every frame.
    /// </summary>
    bool wasAnythingSelected;
    bool pollSelectionChanges;
    /// <summary>
    /// Null means no prompt is being managed; polling, ability ready and ability unready then do
    /// nothing.
    /// </summary>
    TutorialPrompt currentPrompt;
    /// <summary>
    /// Once true, the next turn end moves on to phase 3.
    /// </summary>
    bool hadEnoughCharge;

    /// <summary>
    /// Compares against the cost of ability index 1, the ability phase 1 leaves visible; with a
    /// cost of 3, charge 2 gives false and charge 3 gives true.
    /// </summary>
    bool hasEnoughCharge => FightManager.I.avatar.charge >= FightManager.I.avatar.weapon.playerAbilities[1].chargeCost;

    public override void OnBegin()
    {
      // Phase 2 is entered from phase 1's turn-start handler, so this turn's start is handled
      // directly here; later turns come through the event.
      AsyncUtils.FireAndForget(OnTurnBegin);
      FightManager.I.onPlayerTurnStart += OnTurnBegin;
      FightManager.I.onPlayerTurnEnd += OnTurnEnd;
      FightManager.I.avatar.onAbilityStart += OnAbilityStart;
      FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
      FightManager.I.avatar.onAbilityReady += OnAbilityReady;
      FightManager.I.avatar.onAbilityUnready += OnAbilityUnready;

      // Use a polling strategy instead of messing with the cursor events
      // because there are no events on the cursor itself
      pollSelectionChanges = true;
      AsyncUtils.FireAndForget(PollSelectionChanges);
    }

    public override void OnEnd()
    {
      FightManager.I.onPlayerTurnStart -= OnTurnBegin;
      FightManager.I.onPlayerTurnEnd -= OnTurnEnd;
      FightManager.I.avatar.onAbilityStart -= OnAbilityStart;
      FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
      FightManager.I.avatar.onAbilityReady -= OnAbilityReady;
      FightManager.I.avatar.onAbilityUnready -= OnAbilityUnready;

      pollSelectionChanges = false;
    }

    /// <summary>
    /// Runs once per late update until OnEnd clears the flag. Example: hovering an ability with the
    /// mouse makes focus true and hides the prompt; moving off shows it again.
    /// </summary>
    async Task PollSelectionChanges()
    {
      while (pollSelectionChanges)
      {
        if (currentPrompt != null)
        {
          // While using a mouse, treat mouseover as equivalent to cursor focus
          var isMousingOver = PlatformState.isUsingMouse && GalnefenInput.I.currentPointer.HasValue;

          var isAnythingFocused = ToggleButtonGroup.IsAnythingFocused() ||
            isMousingOver ||
            FightManager.I.avatar.weapon.isAbilitySelected;

          if (wasAnythingSelected && !isAnythingFocused)
          {
            wasAnythingSelected = false;
            AsyncUtils.FireAndForget(() => currentPrompt.Show());
          }
          else if (!wasAnythingSelected && isAnythingFocused)
          {
            wasAnythingSelected = true;
            AsyncUtils.FireAndForget(() => currentPrompt.Hide());
          }
        }

        await Await.NextLateUpdate();
      }
    }

    async Task OnTurnBegin()
    {
      // The intro dialogue plays only on the first full turn.
      if (FightManager.I.fullTurnCount == 0)
        await ShowConvo(introDialogue);

      // With enough charge, the current prompt is hidden, the charged dialogue plays, and the
      // spend prompt replaces it; otherwise the generate prompt is used.
      if (hasEnoughCharge)
      {
        if (currentPrompt != null)
          AsyncUtils.FireAndForget(() => currentPrompt.Hide());

        // So prompt doesn't return incorrectly for the generate charge ability
        currentPrompt = null;

        await ShowConvo(chargedDialogue);

        currentPrompt = spendChargePrompt;
        hadEnoughCharge = true;
      }
      else
      {
        currentPrompt = generatesChargePrompt;
      }

      AsyncUtils.FireAndForget(() => currentPrompt.Show());
    }

    /// <summary>
    /// Turns that end before enough charge was reached keep the tutorial in phase 2.
    /// </summary>
    async Task OnTurnEnd()
    {
      if (hadEnoughCharge)
        NextPhase();
    }

    /// <summary>
    /// Handles reaching enough charge in the middle of a turn, when OnTurnBegin would not see it
    /// until the next turn.
    /// </summary>
    async Task OnAbilityEnd(PlayerAbility ability)
    {
      // This could happen when generating charge as the last ability of the turn
      if (FightManager.I.avatar.actions > 0 && hasEnoughCharge)
      {
        // Only need to do this the first time, since the turn ends immediately after
        FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;

        // Setting the flag here makes the coming turn end advance the phase.
        currentPrompt = spendChargePrompt;
        hadEnoughCharge = true;

        await ShowConvo(chargedDialogue);
        AsyncUtils.FireAndForget(() => currentPrompt.Show());
      }
    }

    /// <summary>
    /// Clearing currentPrompt stops polling and the ready and unready handlers from reshowing a
    /// prompt until the next turn or the charged check assigns one.
    /// </summary>
    async Task OnAbilityStart(PlayerAbility ability)
    {
      AsyncUtils.FireAndForget(() => spendChargePrompt.Hide());
      AsyncUtils.FireAndForget(() => generatesChargePrompt.Hide());

      currentPrompt = null;
    }

    /// <summary>
    /// Readying an ability hides the prompt; unreadying it shows the same prompt again.
    /// </summary>
    async Task OnAbilityReady(PlayerAbility ability)
    {
      if (currentPrompt != null)
        AsyncUtils.FireAndForget(() => currentPrompt.Hide());
    }

    async Task OnAbilityUnready(PlayerAbility ability)
    {
      if (currentPrompt != null)
        AsyncUtils.FireAndForget(() => currentPrompt.Show());
    }
  }
}
