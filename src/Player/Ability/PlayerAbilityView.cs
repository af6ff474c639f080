/*
 * UI button for one player ability: SetAbility binds an ability, loads its icon, shows its cost
 * and any weapon-specific counter, and hooks pulse and highlight reactions to dagger and hammer
 * resources, while ClearAbility unhooks those and unbinds. Toggling raises onToggled when the
 * button is usable, and hovering or selecting summons a shared detail popup, raising onShowTooltip
 * and onHideTooltip. Each frame it rechecks the ability's steps and rebuilds the step text when
 * they change. Call ClearAbility before binding another ability, or handlers from the earlier one
 * stay hooked.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using Galnefen.Localization;
using BeastBreaker.Resources;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galnefen.Attributes;
using Toggle = Galnefen.ToggleButton;

namespace BeastBreaker.Player.Ability
{
    public class PlayerAbilityView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Raised with the bound ability and the new toggle state, but only when the button is
        /// usable.
        /// </summary>
        public event Action<PlayerAbility, bool> onToggled;
        public event Action onShowTooltip;
        public event Action onHideTooltip;
        
        /// <summary>
        /// Null until SetAbility and after ClearAbility; Update and SpawnPopup do nothing while it
        /// is null.
        /// </summary>
        public PlayerAbility ability { get; private set; }
        
        public Image icon;
        public GameObject upgradeFrame;
        [Cached]
        public TextView nameField;
        public Toggle button;
        
        [Header("Resource Views")]
        public ResourceView costView;
        public ResourceView ammoView;
        public ResourceView knifeCountView;
        public CanvasPopper daggerPopper;
        public ResourceView hammerInertiaView;
        public GameObject hammerBuffer;
        public CanvasPopper hammerPopper;
        
        [Header("Steps")]
        public TMP_Text stepCountField;
        public string stepCountString;
        public Image stepImage;
        public Sprite playerStepIcon;
        public Sprite projectileStepIcon;
        
        [Header("Tooltip")]
        public PlayerAbilityDetailView popupPrefab;
        public Transform hoverAttachPoint;
        
        private PlayerAbilityDetailView popup;
        /// <summary>
        /// Last step value written to the field, so Update rebuilds the text only when the value
        /// changes.
        /// </summary>
        private int showingSteps;
        
        private void OnEnable()
        {
            // Button handlers are hooked only while this view is enabled.
            button.onToggle += OnToggleButton;
            button.onSelect += OnButtonSelected;
            button.onDeselect += OnButtonDeselected;
        }
        private void OnDisable()
        {
            button.onToggle -= OnToggleButton;
            button.onSelect -= OnButtonSelected;
            button.onDeselect -= OnButtonDeselected;
        }
        
        private void Update()
        {
            if (ability == null) return;

            // Tooltips can be turned off while one is showing, so an open popup is dismissed on
            // the next frame, once.
            if (TooltipData.disableTooltips && popup != null && popup.hoverPopup.isSummoned)
                DestroyPopup();
                
            // Steps can change after binding, for example when a hammer's combo rises, so they are
            // polled every frame.
            int steps = (int)ability.GetSteps();
            if (steps != showingSteps) UpdateStepField(steps);
        }
        
        public virtual void SetAbility(PlayerAbility ability)
        {
            this.ability = ability;
            
            // The icon stays hidden until the asynchronous load hands back the sprite, so the
            // previous sprite is not shown meanwhile.
            icon.enabled = false;
            BBAssetManager.I.Load(ability.icon, asset =>
            {
                icon.sprite = asset;
                icon.enabled = true;
            }, BBAssetGroup.UI, $"{ability.name} ability icon");
            
            if (nameField != null) nameField.localizedString = this.ability.displayName;
            
            upgradeFrame.SetActive(ability.isUpgraded);
            
            // All weapon-specific views are hidden first; the switch below turns on only those the
            // bound ability uses.
            ammoView.gameObject.SetActive(false);
            knifeCountView.gameObject.SetActive(false);
            
            hammerInertiaView.gameObject.SetActive(false);
            hammerBuffer.SetActive(false);
            
            stepImage.sprite = ability.movementType == AbilityMovementType.Projectile ? projectileStepIcon : playerStepIcon;
            costView.SetResource(this.ability.chargeCost);

            switch (ability)
            {
                // A dagger with no count matches no case, so its counter stays hidden.
                case DaggerAbility dagger when dagger.hasCount:
                    knifeCountView.SetResource(dagger.count);
                    knifeCountView.gameObject.SetActive(dagger.hasCount);
                    dagger.count.onGain += OnGainDagger;
                    break;
                case HammerAbility hammer:
                    hammerInertiaView.SetResource(hammer.combo);
                    hammerInertiaView.gameObject.SetActive(true);
                    hammer.combo.onGain += OnGainCombo;
                    hammer.combo.onFirstGain += OnActivateCombo;
                    hammer.combo.onBecomeZero += OnDeactivateCombo;
                    break;
                case BowAbility bow:
                    // The bow shows its ammo cost through a fresh Resource built from that cost,
                    // and it is hidden unless the cost is above zero.
                    ammoView.SetResource(new Resources.Resource(bow.ammoCost, -1, false));
                    ammoView.gameObject.SetActive(bow.ammoCost > 0);
                    break;
            }
            
            UpdateStepField((int) ability.GetSteps());
            // The toggle is reset so a newly bound ability starts unselected.
            button.isOn = false;
        }

        public void ClearAbility()
        {
            switch (ability)
            {
                case HammerAbility hammer:
                    hammer.combo.onGain -= OnGainCombo;
                    hammer.combo.onFirstGain -= OnActivateCombo;
                    hammer.combo.onBecomeZero -= OnDeactivateCombo;
                    break;
                case DaggerAbility dagger:
                    dagger.count.onGain -= OnGainDagger;
                    break;
            }
            
            costView.ClearResource();
            ability = null;
        }

        private void UpdateStepField(int steps)
        {
            showingSteps = steps;
            // The text comes from the ability data template and upgrade state; the steps argument
            // is only recorded, not printed directly.
            stepCountField.text = AbilityTextUtil.BuildTooltipString(ability.abilityData, stepCountString, ability.isUpgraded);
        }
        
        private void OnToggleButton(bool isOn)
        {
            // An unusable button cannot stay on: turning it on is undone at once, and onToggled is
            // not raised.
            if (button.isUsable)
            {
                // Any open tooltip is dismissed before listeners react to the toggle.
                DestroyPopup();
                onToggled?.Invoke(ability, isOn);
            }
            else if (isOn)
            {
                button.isOn = false;
            }
        }
        private void OnButtonSelected()
        {
            SpawnPopup();
        }
        private void OnButtonDeselected()
        {
            DestroyPopup();
        }
        
        public void OnPointerEnter(PointerEventData pointerData)
        {
            SpawnPopup();
        }
        public void OnPointerExit(PointerEventData pointerData)
        {
            DestroyPopup();
        }

        /// <summary>
        /// Dagger count gains and combo gains pulse their poppers; the hammer buffer shows from the
        /// combo's first gain until the combo drops to zero.
        /// </summary>
        private void OnGainDagger(ResourceChangeRecord record)
        {
            daggerPopper.Pop();
        }
        private void OnGainCombo(ResourceChangeRecord record)
        {
            hammerPopper.Pop();
        }
        private void OnActivateCombo(ResourceChangeRecord record)
        {
            hammerBuffer.SetActive(true);
        }
        private void OnDeactivateCombo(ResourceChangeRecord record)
        {
            hammerBuffer.SetActive(false);
        }
        
        private void SpawnPopup()
        {
            // Nothing shows while tooltips are turned off globally or while no ability is bound.
            if (TooltipData.disableTooltips) return;
            if (ability == null) return;
            
            // The popup is instantiated only once and reused on later hovers or selections; it is
            // dismissed, not destroyed, and shows the ability bound at each summon.
            if (popup == null)
            {
                popup = Instantiate(popupPrefab, hoverAttachPoint);
                popup.hoverPopup.AttachTo(hoverAttachPoint);
            }
            popup.SetData(ability.abilityData, ability.isUpgraded, true, false);
            popup.hoverPopup.Summon();
            
            onShowTooltip?.Invoke();
        }
        
        private void DestroyPopup()
        {
            // The popup is dismissed rather than destroyed so it can be reused; if none was ever
            // made, nothing happens and onHideTooltip is not raised.
            if (popup == null) return;
            
            popup.hoverPopup.Dismiss();
            onHideTooltip?.Invoke();
        }
    }
}
