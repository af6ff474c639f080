using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Beasts.Animation;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player.Ability;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Galnefen;

namespace BeastBreaker.Player.Weapons
{
  /// <summary>
  /// Helper script that controls behavior shared between all weapon views.
  /// </summary>
  public abstract class WeaponViewController : MonoBehaviour
  {
    /// <summary>
    /// How fast do we shift our aim to the stick's position? (only applicable to FOLLOW stick mode)
    /// </summary>
    private const float kControllerStickEasing = 1.5f;
    /// <summary>
    /// How fast do we rotate in degrees per second while using a controller?
    /// </summary>
    private const float kControllerRotateSpeed = 15f;
    /// <summary>
    /// How fast do we accelerate our speed while using a controller?
    /// </summary>
    private const float kControllerRotateAccel = 360f;

    /// <summary>
    /// How many degrees can the aim be nudged by?
    /// </summary>
    private const float kControllerNudgeDegrees = 0.2f;

    /// <summary>
    /// Do we want abilities to be mapped to hotkeys?
    /// </summary>
    public bool enableHotkeys { get; set; } = true;

    /// <summary>
    /// The actions returned here are called when the player is about to choose an action.
    /// </summary>
    public AsyncCallback onBeginChoosingAction = new AsyncCallback();

    public Avatar avatar { get; private set; }

    public List<PlayerAbility> playerAbilities { get; private set; }
    public PlayerAbility selectedAbility { get; private set; }
    public System.Action<Avatar> onEquip;
    public System.Action<Avatar> onUnequip;

    [RequireReference]
    public List<PlayerAbilityView> abilityViews;
    [RequireReference]
    public ToggleButton endTurnButton;
    [RequireReference]
    public CanvasGroup canvasGroup;
    [RequireReference]
    public ToggleButtonGroup toggleButtonGroup;
    [RequireReference]
    public ConsumablesView consumablesView;

    public List<Weapon> equipment { get; } = new List<Weapon>();

    /// <summary>
    /// At the start of the player's turn, specifies whether the player needs to manually end their turn.
    /// If set to true, the player can manually press End Turn.
    /// If set to false, the turn ends after primaries and secondaries are selected.
    /// </summary>
    public bool requireManualEndTurn { get; set; }

    public bool isAbilitySelected => selectedAbility != null;
    public bool isEquipped { get; private set; }

    public List<Consumable> consumables => avatar.consumables;

    private bool canUseAbilities = false;

    /// <summary>
    /// May become null after an ability has been selected. Check to see if it's null at the appropriate time for safety.
    /// </summary>
    private CancellationTokenSource resolveAbilityCTS;

    /// <summary>
    /// Stores the most recent frame number on which an ability was selected.
    /// </summary>
    private int abilitySelectFrame;
    /// <summary>
    /// Stores the most recent frame number on which an ability was toggled off.
    /// </summary>
    private int abilityDeselectFrame;
    /// <summary>
    /// Stores the most recent ability that was toggled off. Null if no ability was ever toggled off.
    /// </summary>
    private PlayerAbility lastDeselectedAbility;

    /// <summary>
    /// Our angle while aiming something. In degrees.
    /// </summary>
    private float aimAngle;
    /// <summary>
    /// Custom velocity variable used for rotating weapons with a controller.
    /// </summary>
    private float aimVelocity;
    /// <summary>
    /// The smallest stick magnitude that we've seen this aim.
    /// </summary>
    private float minStickMagnitude;

    /// <summary>
    /// Is the player simultaneously trying to change ability hotkeys while selecting a different ability?
    /// </summary>
    private bool isHotswapping;

    /// <summary>
    /// Returns whether we can affort at least one ability, including consumables
    /// </summary>
    private bool canAffordAtLeastOneAbility => playerAbilities.Any(a => CanAffordAbility(a)) || consumables.Any(c => !c.usedThisTurn);

    /// <summary>
    /// Returns whether we're resolving an ability.
    /// </summary>
    public bool isResolvingAbility { get; private set; }

    public virtual async Task EquipTo(Avatar avatar)
    {
      // Paired with the removal in OnDestroy, not in Unequip. Equipping twice without destroying
      // would subscribe twice.
      endTurnButton.onConfirm += OnClickEndTurn;

      this.avatar = avatar;
      avatar.weapon = this;

      playerAbilities = new List<PlayerAbility>();
      foreach (Weapon weapon in equipment)
      {
        foreach (AbilityData abilityData in weapon.GetAllAbilities())
        {
          bool isUpgraded = GlobalGameData.I.avatarData.equipment.IsAbilityUpgraded(weapon, abilityData);

          AssetReference prefabRef = isUpgraded ? abilityData.upgradedBattlePrefab : abilityData.battlePrefab;
          // Abilities load one at a time in equipment order, so the toolbar slot order follows
          // weapon and ability order.
          GameObject go = await prefabRef.InstantiateAsync(transform, false).Task;

          // Could not asynchronously load the prefab.
          if (go == null)
          {
            throw new Exception($"Could not instantiate prefab for ability \"{abilityData.GetDisplayName(isUpgraded)}\" (\"{abilityData.name}\")");
          }

          PlayerAbility ability = go.GetComponent<PlayerAbility>();
          if (ability == null)
          {
            throw new Exception($"Could not get player ability component for \"{abilityData.GetDisplayName(isUpgraded)}\" (\"{abilityData.name}\")");
          }

          ability.Initialize(avatar, isUpgraded, abilityData);
          playerAbilities.Add(ability);
        }
      }

      // Only the first abilityViews.Count abilities get a toolbar slot. Any extra abilities are
      // loaded but have no button.
      for (int i = 0; i < abilityViews.Count; i++)
      {
        if (i < playerAbilities.Count)
        {
          PlayerAbility ability = playerAbilities[i];
          abilityViews[i].gameObject.SetActive(true);
          abilityViews[i].SetAbility(ability);
          abilityViews[i].onToggled += OnToggleAbility;
        }
        else
        {
          abilityViews[i].gameObject.SetActive(false);
        }
      }

      // Everything starts unusable. Abilities only become usable inside ResolveTurn through
      // EnableAffordableAbilities.
      DisableAllAbilities();

      // We disable the button when we equip. We then enable it at the start of each battle turn.
      Debug.Log("Equip: Disable Canvas Group Interactable");
      
      avatar.onConsumableRemoved += OnConsumableRemoved;
      consumablesView.SetAvatar(avatar);
      consumablesView.onConsumableToggled += OnToggleAbility;

      // Consume inputs that were queued before we started processing action maps
      BBToolbox.I.input.StartProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Left"), -1f, -1f);
      BBToolbox.I.input.StartProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Right"), -1f, -1f);

      DisableAllAbilities();
      isEquipped = true;

      onEquip?.Invoke(avatar);
    }

    public virtual void Unequip()
    {
      foreach (PlayerAbilityView view in abilityViews)
      {
        view.onToggled -= OnToggleAbility;
        view.ClearAbility();
      }

      consumablesView.onConsumableToggled -= OnToggleAbility;

      avatar.onConsumableRemoved -= OnConsumableRemoved;
      isEquipped = false;
      
      onUnequip?.Invoke(avatar);

      avatar = null;
    }

    public void SetEquipment(IEnumerable<Weapon> equipment)
    {
      // This appends to the list and never clears it. It has to be called before EquipTo for the
      // abilities to load.
      this.equipment.AddRange(equipment);
    }

    /// <summary>
    /// Plays out the process of the player choosing actions.
    /// </summary>
    public virtual async Task ResolveTurn()
    {
      canUseAbilities = true;
      // Consumables become usable again at the start of each turn.
      foreach (Consumable consumable in consumables)
      {
        consumable.usedThisTurn = false;
      }
      
      ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, 0);
      TileAfterImage.FadeAllAfterImages();
      bool usedAbility = true;
      // The turn continues while abilities are still allowed, something is affordable (an ability
      // or an unused consumable), and both fighters are alive.
      while (canUseAbilities && canAffordAtLeastOneAbility && FightManager.I.beast.isAlive && avatar.isAlive)
      {
        // The choosing-action callbacks only run after an action actually resolved, not after a
        // cancelled aim. The condition is checked again after them, since they may kill the avatar
        // or drain charge.
        if (usedAbility)
        {
          await onBeginChoosingAction.Invoke();
          if (!avatar.isAlive || !canAffordAtLeastOneAbility) break;
        }
        
        usedAbility = await ChooseAndResolveAnAbility();
        
        TileAfterImage.FadeAllAfterImages();
      }

      // With manual end turn, the toolbar stays interactive until EndTurn clears canUseAbilities.
      if (canUseAbilities && requireManualEndTurn)
      {
        canvasGroup.interactable = true;
        toggleButtonGroup.BuildSortedToggleList(null);
        await Await.Until(() => !canUseAbilities);
      }

      ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);
      await EndTurn();
      await Await.Seconds(0.25f);
    }

    public virtual async Task<bool> ChooseAndResolveAnAbility()
    {
      // An ability still selected from the last pass is deselected and then reselected, so it gets
      // readied again. It is kept only if it is still affordable and either aims freely or was
      // reached by hotswapping.
      if (selectedAbility != null)
      {
        PlayerAbility usedAbility = selectedAbility;

        await DeselectAbility();
        Debug.Log(usedAbility + ": " + isHotswapping + " / " + usedAbility.movementType);
        if (CanAffordAbility(usedAbility) && (usedAbility.movementType != Data.AbilityMovementType.MANUAL_MOVE || isHotswapping))
        {
          await SelectAbility(usedAbility);
        }
      }

      // Allow the player to select a new ability for their next action.
      canvasGroup.interactable = true;
      EnableAffordableAbilities();

      bool canContinue = await WaitUntilAbilityIsSelected();
      if (canContinue)
      {
        toggleButtonGroup.LoseFocus();
        PlayerAbility ability = selectedAbility;
        // Reuses a source that is still there, so a cancel issued before this point still reaches
        // the aim loop. DeselectAbility and EndTurn cancel it to end aiming early.
        resolveAbilityCTS ??= new CancellationTokenSource();

        // Allow the player to resolve an ability.
        bool hasResolvedAbility = await ResolveSelectedAbility(resolveAbilityCTS);
        // The source is dropped after each resolve, so the next action gets a fresh, uncancelled
        // one. Anything that cancels between actions finds null and does nothing.
        resolveAbilityCTS?.Dispose();
        resolveAbilityCTS = null;

        // Only deselect when the ability that was resolved is still the selected one. If the
        // player hotswapped while aiming, the new choice stays selected for the next loop pass.
        if (selectedAbility == ability && selectedAbility != null)
        {
          await DeselectAbility();
        }

        return hasResolvedAbility;
      }
      else
      {
        return false;
      }
    }

    private void OnDestroy()
    {
      if (BBToolbox.I == null) return;

      if (BBToolbox.I.input.playerInput != null)
      {
        BBToolbox.I.input.StopProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Left"));
        BBToolbox.I.input.StopProcessingAction(BBToolbox.I.input.GetAction("Battle/Nudge Right"));
      }

      // Clean up the global reference to the toggle group.
      if (ToggleButtonGroup.IsRegisteredPendingFocus(toggleButtonGroup))
      {
        ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);
      }

      endTurnButton.onConfirm -= OnClickEndTurn;
    }

    /// <summary>
    /// This is async void, so awaits here do not block the next frame's Update. Only one input is
    /// handled per frame, with Cancel checked first.
    /// </summary>
    private async void Update()
    {
      if (!isEquipped || isResolvingAbility)
      {
        return;
      }

      // Cancel the current action and return the player to the ability selection phase.
      if (GalnefenInput.I.IsActionTriggered("Battle/Cancel"))
      {
        await DeselectAbility();
      }

      else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 1") && enableHotkeys)
      {
        // Hotkeys index abilityViews directly, so there must be at least four views.
        await TryChoosingAbility(abilityViews[0].ability);

      }

      else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 2") && enableHotkeys)
      {
        await TryChoosingAbility(abilityViews[1].ability);
      }

      else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 3") && enableHotkeys)
      {
        await TryChoosingAbility(abilityViews[2].ability);
      }

      else if (GalnefenInput.I.IsActionTriggered("Battle/Ability Hotkey 4") && enableHotkeys)
      {
        await TryChoosingAbility(abilityViews[3].ability);
      }

      else if (GalnefenInput.I.IsActionTriggered("Battle/End Turn"))
      {
        await EndTurn();
      }
    }

    /// <summary>
    /// Waits until the player has selected an ability or ends their battle turn.
    /// </summary>
    /// <returns>Whether to stop waiting because an ability is now selected.</returns>
    private async Task<bool> WaitUntilAbilityIsSelected()
    {
      await Await.Until(() => selectedAbility != null || !canUseAbilities);
      return canUseAbilities;
    }

    /// <summary>
    /// Resolves a player's ability, in this order:
    /// 1. Aim the ability.
    /// 2. If the user successfully aims the ability, fire it.
    ///
    /// IMPORTANT: This can be interrupted by selecting a different ability during the aiming process. Check the return value to determine that the original ability succeeded.
    /// </summary>
    /// <param name="tokenSource">Cancellation token for detecting when the ability has been deselected and the operation should end early.</param>
    /// <returns>Whether the ability was successfully aimed and fired.</returns>
    private async Task<bool> ResolveSelectedAbility(CancellationTokenSource tokenSource)
    {
      PlayerAbility ability = selectedAbility;

      string abilityName = ability.displayName;
      if (string.IsNullOrEmpty(abilityName))
      {
        abilityName = ability.ToString();
      }

      Debug.Log($"Selected ability \"{abilityName}\"");

      canvasGroup.interactable = true;
      // Input is disabled while aiming and enabled again afterwards. Each Add has exactly one
      // matching Remove, so the two calls must stay balanced.
      GalnefenInput.I.AddDisableRequest();
      
      bool hasSuccessfullyAimedAbility = true;
      
      Debug.Log($"Aiming ability \"{abilityName}\"");
      // Abilities with MANUAL_MOVE skip the interactive aim and fire along the angle already
      // stored, unless they were reached by hotswapping.
      if (ability.movementType != AbilityMovementType.MANUAL_MOVE || isHotswapping)
      {
        hasSuccessfullyAimedAbility = await AimSelectedAbility(tokenSource);
      }
      else
      {
        await avatar.AimProjectiles(VoHelp2D.GetVector(aimAngle));
      }

      GalnefenInput.I.RemoveDisableRequest();

      // Fire the ability if the player didn't deselect it while aiming it.
      if (hasSuccessfullyAimedAbility)
      {
        Debug.Log($"Firing ability \"{abilityName}\"");
        DisableAllAbilities();
        // This flag makes Update, OnToggleAbility and TryChoosingAbility ignore input while the
        // ability fires.
        isResolvingAbility = true;
        await FireSelectedAbility();
        isResolvingAbility = false;
        Debug.Log($"Done firing ability \"{abilityName}\"");
        return true;
      }
      else
      {
        Debug.Log($"Canceled ability \"{abilityName}\"");
        return false;
      }
    }
    
    /// <summary>
    /// Gives the player the ability to aim an ability.
    /// Allows the player to deselect the ability and to select other abilities at any time. Use `tokenSource.Token.IsCancellationRequested` to check for this.
    /// </summary>
    /// <param name="tokenSource">A cancellation token that's cancelled when the ability is deselected or otherwise should be resolved. Note that it should _not_ invalidate mana or charge costs.</param>
    /// <returns>Whether the ability was successfully aimed before the function terminated.</returns>
    private async Task<bool> AimSelectedAbility(CancellationTokenSource tokenSource)
    {
      BBToolbox.I.cursor.SetAiming(true);

      // Wait until the player aims and fires the ability.
      while (!tokenSource.IsCancellationRequested)
      {
        // Abilities can stop aiming if the player taps despite the ability being invalid.
        bool shouldContinueAiming = await AimProjectilesOfSelectedAbility();
        if (shouldContinueAiming)
        {
          // Aiming only reacts on a frame after the one that selected the ability. Otherwise the
          // same press that selected it could count as "Use Ability" and fire at once.
          bool canKeepAbilitySelected = Time.frameCount > abilitySelectFrame;
          // Start firing the ability.
          if (canKeepAbilitySelected && GalnefenInput.I.IsActionTriggered("Battle/Use Ability"))
          {
            BBToolbox.I.cursor.SetAiming(false);
            return true;
          }
          else if (canKeepAbilitySelected && !isHotswapping && selectedAbility != null)
          {
            bool shouldDeselect = false;
            Galnefen.ToggleButton selectedToggleButtonDirty = GetAbilityButton(selectedAbility);

            // Simultaneously allow the player to switch ability hotkeys, skipping over buttons that can't be used.
            do
            {
              if (GalnefenInput.I.IsUpButtonDown("Hotswap"))
              {
                if (!shouldDeselect)
                {
                  TooltipData.disableTooltips = true;
                  toggleButtonGroup.Focus(selectedToggleButtonDirty);
                }

                toggleButtonGroup.NavigateUp();
                isHotswapping = true;
              }
              else if (GalnefenInput.I.IsDownButtonDown("Hotswap"))
              {
                if (!shouldDeselect)
                {
                  TooltipData.disableTooltips = true;
                  toggleButtonGroup.Focus(selectedToggleButtonDirty);
                }

                toggleButtonGroup.NavigateDown();
                isHotswapping = true;
              }
              else if (GalnefenInput.I.IsLeftButtonDown("Hotswap"))
              {
                if (!shouldDeselect)
                {
                  TooltipData.disableTooltips = true;
                  toggleButtonGroup.Focus(selectedToggleButtonDirty);
                }

                toggleButtonGroup.NavigateLeft();
                isHotswapping = true;
              }
              else if (GalnefenInput.I.IsRightButtonDown("Hotswap"))
              {
                if (!shouldDeselect)
                {
                  TooltipData.disableTooltips = true;
                  toggleButtonGroup.Focus(selectedToggleButtonDirty);
                }

                toggleButtonGroup.NavigateRight();
                isHotswapping = true;
              }

              shouldDeselect = false;

              // The player switched abilities by navigating until some ability was focused.
              if (isHotswapping)
              {
                Galnefen.ToggleButton focusedToggleButton = toggleButtonGroup.selectedToggleButton;
                PlayerAbilityView playerAbilityView = focusedToggleButton != null ? focusedToggleButton.GetComponent<PlayerAbilityView>() : null;
                var consumableView = focusedToggleButton != null ? focusedToggleButton.GetComponent<ConsumableSlotView>() : null;

                ToggleButton newToggleButton = null;
                if (playerAbilityView != null)
                {
                  newToggleButton = playerAbilityView.button;
                }
                else if (consumableView != null)
                {
                  newToggleButton = consumableView.button;
                }
                
                if (newToggleButton != null)
                {
                  // Choosing a usable button deselects the current ability, stops aiming and turns
                  // the new button on. That fires OnToggleAbility, which selects the new ability.
                  if (newToggleButton.isUsable)
                  {
                    // Deselect and reselect the ability the player is choosing with this new ability view.
                    await DeselectAbility();
                    await avatar.StopAiming();
                    newToggleButton.isOn = true;
                  }
                  else
                  {
                    shouldDeselect = true;
                  }
                }
              }
            }
            while (shouldDeselect);

            // Focus is cleared after a hotswap so later navigation does not keep moving through
            // the toolbar.
            ToggleButtonGroup.LoseFocusAll("Default");
            selectedToggleButtonDirty = null;
          }
          else if (canKeepAbilitySelected)
          {
            if (isHotswapping)
            {
              isHotswapping = false;
            }
          }
        }
        else if (GalnefenInput.I.IsActionTriggered("Battle/Use Ability") && !EventSystem.current.IsPointerOverGameObject())
        {
          // Cancel aiming (unreadies the ability) and return the player to ability selection without finishing the battle turn.
          await DeselectAbility();
        }

        await Await.NextUpdate();
      }

      await avatar.StopAiming();
      BBToolbox.I.cursor.SetAiming(false);
      TooltipData.disableTooltips = false;
      return false;
    }

    private async Task<bool> AimProjectilesOfSelectedAbility()
    {
      // We're not aiming with the controller and we're hovering over the UI.
      if (!PlatformState.isUsingGamepad && EventSystem.current.IsPointerOverGameObject())
      {
        await avatar.StopAiming();
        return false;
      }

      bool isShiftingAngle = false;

      #region Update Angle

      // Nudge the player's angle while using the mouse.
      if (BBToolbox.I.input.IsActionRepeating("Battle/Nudge Left", true))
      {
        aimAngle += kControllerNudgeDegrees;
      }
      else if (BBToolbox.I.input.IsActionRepeating("Battle/Nudge Right", true))
      {
        aimAngle -= kControllerNudgeDegrees;
      }
      // Rotate the player's angle while using a controller.
      float rotateLeftSpeed = BBToolbox.I.input.GetActionFloat("Battle/Rotate Left");
      if (rotateLeftSpeed > 0f)
      {
        // Update speed and velocity.
        aimAngle += kControllerRotateSpeed * rotateLeftSpeed * Time.deltaTime;
        // The angle moves both directly, at 15 degrees per second, and through a velocity that
        // grows by 360 degrees per second per second. The longer the input is held, the faster the
        // turn.
        aimVelocity += kControllerRotateAccel * rotateLeftSpeed * Time.deltaTime;
        isShiftingAngle = true;
      }

      float rotateRightSpeed = BBToolbox.I.input.GetActionFloat("Battle/Rotate Right");
      if (rotateRightSpeed > 0f)
      {
        // Update speed and velocity.
        aimAngle -= kControllerRotateSpeed * rotateRightSpeed * Time.deltaTime;
        aimVelocity -= kControllerRotateAccel * rotateRightSpeed * Time.deltaTime;
        isShiftingAngle = true;
      }

      // Update the player's angle based on the stick's movement. Can apply to gamepads and keyboard.
      Vector2 stick = BBToolbox.I.input.GetAction("Battle/Aim").ReadValue<Vector2>();

      if (PlatformState.isUsingMouse)
      {
        // Update the player angle based on where the player's clicking.
        Vector2 mousePos = Mouse.current.position.ReadValue();
        Vector3 mouseWorldPos = WorldCamera.I.GetWorldPos(mousePos);
        aimAngle = VoHelp2D.GetAngle(mouseWorldPos - avatar.transform.position);

        // Hide the aim if we're going off-screen.
        bool isInBounds = mousePos.x >= 0f && mousePos.x <= Screen.width
                                           && mousePos.y >= 0f && mousePos.y <= Screen.height;
        // Moving the mouse outside the screen deselects the ability completely, not just hides the
        // aim.
        if (!isInBounds)
        {
          await DeselectAbility();
          return false;
        }
      }
      else if (PlatformState.isUsingGamepad)
      {
        // Don't immediately move to a direction. Instead read the minimum direction the player has pushed towards.
        if (stick != Vector2.zero)
        {
          float magnitude = stick.magnitude;
          float angle = VoHelp2D.GetAngle(stick.normalized);

          // Stick input smaller than the largest magnitude seen so far is ignored. This stops the
          // aim from drifting while the stick springs back toward centre. Releasing the stick
          // resets the minimum to 0.
          if (magnitude >= minStickMagnitude)
          {
            // Avoid snapping to the minimum magnitude.
            minStickMagnitude = Mathf.Min(magnitude, 0.95f);

            // Snap to the stick's angle when turning sharply.
            if (Mathf.Abs(Mathf.DeltaAngle(aimAngle, angle)) > 90f)
            {
              aimAngle = angle;
            }
            else
            {
              aimAngle = Mathf.LerpAngle(aimAngle, angle, kControllerStickEasing * Time.deltaTime);
            }
          }
        }
        else
        {
          minStickMagnitude = 0f;
        }
      }

      // Don't accelerate to infinity.
      if (!isShiftingAngle)
      {
        aimVelocity = 0f;
      }
      // Move towards the angle while using the controller. Don't move while hovering on the board.
      else
      {
        aimAngle += aimVelocity * Time.deltaTime;
      }
      #endregion

      await avatar.AimProjectiles(VoHelp2D.GetVector(aimAngle));
      return true;
    }

    /// <summary>
    /// Activates the given ability and applies any necessary effects.
    /// </summary>
    private async Task FireSelectedAbility()
    {
      await avatar.StartAbility();
      // The charge is paid after StartAbility and before the shot resolves. Consumables are not
      // charged here.
      PayForAbility(selectedAbility);
      await avatar.ResolveShoot();
      await avatar.EndAbility();

      OnAbilityEnd(selectedAbility);
    }

    protected virtual bool CanAffordAbility(PlayerAbility ability)
    {
      // Charge must be at least the cost. An ability that costs exactly the current charge is
      // affordable.
      return ability.chargeCost <= avatar.charge;
    }

    protected virtual void PayForAbility(PlayerAbility ability)
    {
      // Costs of zero or less never call Lose. A fractional cost is truncated by the int cast.
      if (ability.chargeCost > 0)
      {
        avatar.charge.Lose((int)ability.chargeCost);
      }
    }

    protected virtual void OnAbilityEnd(PlayerAbility ability) { }

    private async void OnConsumableRemoved(Consumable consumable)
    {
      // Deselects the ability when the consumable behind it is removed, so a used-up item cannot
      // stay selected.
      if (consumable.ability == selectedAbility)
      {
        await DeselectAbility();
      }
    }

    /// <summary>
    /// Call this when any ability ability has been toggled by the player, either by clicking, or by pressing the corresponding ability hotkey.
    /// </summary>
    private async void OnToggleAbility(PlayerAbility ability, bool isOn)
    {
      // Toggles are ignored while firing, so the selection cannot change partway through an
      // ability.
      if (isResolvingAbility) return;
      
      if (isOn && selectedAbility != ability)
      {
        // Deselect the selected ability.
        await DeselectAbility();

        // Select the ability if we can afford it and we haven't just deselected the ability this frame.
        bool isUsingConsumable = consumablesView.GetConsumableView(ability) != null;
        if ((isUsingConsumable || CanAffordAbility(ability))
            && (ability != lastDeselectedAbility || (Time.frameCount > abilityDeselectFrame + 4)))
        {
          await SelectAbility(ability);
        }
        // Reset toggle status if the ability's actually not this ability.
        else
        {
          // The rejected ability's own button is turned back off.
          Galnefen.ToggleButton selectedToggleButton = GetAbilityButton(ability);
          if (selectedToggleButton != null)
          {
            selectedToggleButton.isOn = false;
          }
        }
      }
      // If we unselect the current ability, deselect it.
      else if (!isOn && selectedAbility == ability)
      {
        await DeselectAbility();
      }
    }

    private async void OnClickEndTurn()
    {
      await EndTurn();
    }

    /// <summary>
    /// Tells the player to pick the given ability as if they had done so on the HUD.
    /// Doesn't work when you're resolving an ability.
    /// </summary>
    private async Task TryChoosingAbility(PlayerAbility ability)
    {
      if (isResolvingAbility)
      {
        return;
      }

      // Toggle the ability off if the player pressed the button twice.
      if (ability == selectedAbility)
      {
        await DeselectAbility();
      }

      // Otherwise, select the new ability.
      else
      {
        await SelectAbility(ability);
      }
    }

    /// <summary>
    /// Selects the ability that the player's about to use.
    /// </summary>
    private async Task SelectAbility(PlayerAbility ability)
    {
      // Consumables skip the charge check. Anything else must be affordable before it can be
      // selected; an empty slot has no ability to check.
      bool canSelectAbility = ability is ConsumableAbility || ability != null && CanAffordAbility(ability);

      if (ability == null || ability == selectedAbility || !canSelectAbility) return;

      // Immediately deselect the current ability, in case the deselection animation is awaited.
      if (selectedAbility != null)
      {
        // The old selection is deselected without cancelling the token, so an aim loop that is
        // already running keeps going with the new ability.
        await DeselectAbility(true);
      }

      selectedAbility = ability;
      // This throws if the ability has neither an ability view nor a consumable view.
      GetAbilityButton(selectedAbility).isOn = true;

      abilitySelectFrame = Time.frameCount;
      toggleButtonGroup.LoseFocus();
      // This is registered again by DeselectAbility and at the start of a turn, so focus returns
      // to the toolbar once nothing is selected.
      ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);

      // Ready the ability.
      await avatar.ReadyAbility(ability);
    }

    /// <summary>
    /// Deselects the ability that the player was about to use, if the player has not chosen one yet.
    /// </summary>
    /// <param name="skipCancelToken">Optimization when you want to deselect ability and aiming interrupt token is already cancelled by something.</param>
    protected async Task DeselectAbility(bool skipCancelToken = false)
    {
      if (selectedAbility != null)
      {
        if (!skipCancelToken)
        {
          // Cancel aiming
          resolveAbilityCTS?.Cancel();
        }

        PlayerAbility ability = selectedAbility;
        // The selection is cleared before any await, so re-entrant calls see no selection and do
        // nothing.
        selectedAbility = null;
        
        Galnefen.ToggleButton selectedToggleButton = GetAbilityButton(ability);
        if (selectedToggleButton != null)
        {
          selectedToggleButton.isOn = false;
        }

        // Keep track of the last ability we've selected and when we did so. This is used to avoid rapid ability toggles.
        abilityDeselectFrame = Time.frameCount;
        lastDeselectedAbility = ability;

        ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, 0);

        await avatar.UnreadyAbility(ability);
      }
    }

    private void EnableAffordableAbilities()
    {
      toggleButtonGroup.BuildSortedToggleList(null);
      
      foreach (PlayerAbilityView view in abilityViews)
      {
        if (view.ability == null) continue;

        bool canAfford = CanAffordAbility(view.ability);
        view.button.isUsable = canAfford;
      }

      consumablesView.EnableAll();
    }

    private void DisableAllAbilities()
    {
      foreach (PlayerAbilityView view in abilityViews)
      {
        view.button.isUsable = false;
      }

      consumablesView.DisableAll();
    }

    private PlayerAbilityView GetAbilityView(PlayerAbility ability)
    {
      if (ability == null) return null;

      // SingleOrDefault throws if two views hold the same ability.
      return abilityViews.SingleOrDefault(v => v.ability == ability);
    }

    private Galnefen.ToggleButton GetAbilityButton(PlayerAbility ability)
    {
      var playerAbilityView = GetAbilityView(ability);

      var consumableView = consumablesView.GetConsumableView(ability);

      if (playerAbilityView != null) return playerAbilityView.button;
      if (consumableView != null) return consumableView.button;

      return null;
    }

    /// <summary>
    /// Resolves the end of a player's battle turn.
    /// </summary>
    public async virtual Task EndTurn()
    {
      // EndTurn cancels any aim in progress and ends the ResolveTurn loop. It can be called from
      // the button, the hotkey or ResolveTurn itself.
      resolveAbilityCTS?.Cancel();
      canUseAbilities = false;
      
      Debug.Log("End turn: Disable Canvas Group Interactable");
      DisableAllAbilities();
    }
  }
}
