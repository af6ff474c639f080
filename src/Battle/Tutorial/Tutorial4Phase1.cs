/*
 * The first phase of tutorial four. OnBegin subscribes to core death, ability end and player turn
 * start, and starts loading both potion prefabs into the TutorialBattle group. On the first player
 * turn it plays the intro, gives the charge potion and locks the end-turn and ability buttons
 * until the consumable prompt is done. Once a core is destroyed and an ability then ends, it plays
 * another dialogue and gives the health potion.
 */
#region

using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial4Phase1 : TutorialPhase
    {
        [SerializeField] private AssetReferenceDialogueData introDialogue;
        [SerializeField] private AssetReferenceDialogueData destroyCoresDialogue;
        [SerializeField] private TutorialPrompt prompt;
        [SerializeField] private ConsumableData healthPotion, chargePotion;


        private bool didDestroyCore;
        /// <summary>
        /// Set by the load callbacks and null until those finish, which is why each use waits on
        /// the asset group first.
        /// </summary>
        private Consumable healthPotionPrefab, chargePotionPrefab;


        public override async void OnBegin()
        {
            FightManager.I.beast.onCoreDie += OnCoreDie;
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
            FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
            
            // The callback keeps only the Consumable component of the loaded GameObject.
            BBAssetManager.I.Load<GameObject>(healthPotion.battlePrefab,
                asset => { healthPotionPrefab = asset.GetComponent<Consumable>(); },
                BBAssetGroup.TutorialBattle,
                "battle prefab for consumable \"" + healthPotion.name + "\"");

            BBAssetManager.I.Load<GameObject>(chargePotion.battlePrefab,
                asset => { chargePotionPrefab = asset.GetComponent<Consumable>(); },
                BBAssetGroup.TutorialBattle,
                "battle prefab for consumable \"" + chargePotion.name + "\"");
        }


        private async Task OnPlayerTurnStart()
        {
            // Unsubscribed first, so only the first player turn runs the intro.
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;

            await ShowConvo(introDialogue);
            // Waits for the whole TutorialBattle group so chargePotionPrefab has been assigned
            // before it is added.
            await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.TutorialBattle);

            FightManager.I.avatar.AddConsumable(chargePotionPrefab);
            // End turn stays disabled until FireAndForgetConsumableHint finishes its prompt.
            FightManager.I.avatar.weapon.endTurnButton.interactable = false;
            // Not awaited: the hint runs on its own and this handler returns after starting it.
            FireAndForgetConsumableHint();
        }


        private async void FireAndForgetConsumableHint()
        {
            var avatar = FightManager.I.avatar;
            var tooltip = avatar.weapon.consumablesView.GetComponentInChildren<ShowTooltipWhenSelected>();
            // Tooltips are switched on so the consumables tooltip can be shown during the hint.
            TooltipData.disableTooltips = false;

            // Ability buttons stay off alongside end turn until the prompt hides.
            foreach (var abilityView in avatar.weapon.abilityViews)
                abilityView.button.interactable = false;

            await prompt.Show();
            // Waits until WaitForTooltip completes for the consumables tooltip found above before
            // the prompt is hidden.
            await WaitForTooltip(tooltip, prompt);
            await prompt.Hide();

            avatar.weapon.endTurnButton.interactable = true;

            foreach (var abilityView in avatar.weapon.abilityViews)
                abilityView.button.interactable = true;
        }


        public override void OnEnd()
        {
            FightManager.I.beast.onCoreDie -= OnCoreDie;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
        }


        private async Task OnCoreDie(BeastCore core)
        {
            FightManager.I.beast.onCoreDie -= OnCoreDie;
            didDestroyCore = true;
        }


        private async Task OnAbilityEnd(PlayerAbility ability)
        {
            // Ability ends before any core is destroyed are ignored and the handler stays
            // subscribed.
            if (!didDestroyCore)
                return;

            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
            await ShowConvo(destroyCoresDialogue);
            // The same group wait as for the charge potion, so healthPotionPrefab is set before it
            // is given.
            await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.TutorialBattle);
            FightManager.I.avatar.AddConsumable(healthPotionPrefab);
        }
    }
}
