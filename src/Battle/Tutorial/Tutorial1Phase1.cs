/*
 * Opens the first tutorial battle with most of the fight interface hidden, plays the avatar's
 * unaware intro while the beast is parked off screen, then starts the fight loop in tutorial mode.
 * On player turn start it fades in only the beast's name and element, slides in the first ability,
 * and advances to the next phase. OnEnd removes that handler.
 */
using System;
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial1Phase1 : TutorialPhase
    {
        public float beastNameElementFadeIn = 0.5f;
        public float delayBetweenBeastInfoAndAbility = 0.35f;
        public float abilitySlideIn = 0.5f;
        public Ease abilitySlideInEase = Ease.OutQuad;

        /// <summary>
        /// Returns to its caller at the first await, so the intro and fight start carry on in the
        /// background.
        /// </summary>
        public override async void OnBegin()
        {
            var beast = FightManager.I.beast;
            var avatar = FightManager.I.avatar;
            
            FightViewController.I.beastView.gameObject.SetActive(false);
            FightViewController.I.ramCountView.gameObject.SetActive(false);
            FightViewController.I.beastConditionViewParent.gameObject.SetActive(false);
            FightViewController.I.beastTileModifiersView.gameObject.SetActive(false);
            FightViewController.I.essenceView.gameObject.SetActive(false);
            FightViewController.I.companionsView.gameObject.SetActive(false);
            FightViewController.I.statusEffectListView.gameObject.SetActive(false);
            FightViewController.I.armorInfoListView.gameObject.SetActive(false);
            FightViewController.I.blockDisplay.gameObject.SetActive(false);
            FightViewController.I.chargeDisplay.gameObject.SetActive(false);
            avatar.weapon.endTurnButton.gameObject.SetActive(false);
            avatar.weapon.abilityViews[0].transform.parent.gameObject.SetActive(false);
            avatar.weapon.consumablesView.gameObject.SetActive(false);
            avatar.weapon.enableHotkeys = false;

            // Beast animation is frozen while it waits off screen; position and speed are restored
            // after the intro.
            beast.animator.speed = 0;
            // Start Beast far off screen
            beast.transform.position = Vector3.right * beast.arenaSize * 2;
            FightManager.I.SetupAvatar(IntroMode.UnawareIntro);
            AsyncUtils.FireAndForget(() => FightViewController.I.PlayIntroZoom());
            await avatar.PlayAdvantageIntro(beast.avatarSpawnPoints.unawarePoint);
            await Await.Seconds(0.5f);

            beast.transform.position = Vector3.zero;
            beast.animator.speed = 1;
            // During the tutorial we do a slowed version of regrow, since its super overwehlming first turn of combat with regrow off cooldown and no abilities
            beast.regrowSpeedMod = 0.2f;
            FightManager.I.RunFightLoop(IntroMode.AmbushIntro, isTutorial: true);

            // Subscribed only after the intro and fight loop start, so the handler is not attached
            // during the intro.
            FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
        }

        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
        }

        private async System.Threading.Tasks.Task OnPlayerTurnStart()
        {
            var beastView = FightViewController.I.beastView;
            beastView.levelView.gameObject.SetActive(false);
            beastView.aggView.gameObject.SetActive(false);
            beastView.strView.gameObject.SetActive(false);
            beastView.defView.gameObject.SetActive(false);
            beastView.gameObject.SetActive(true);
            beastView.nameField.gameObject.SetActive(true);
            beastView.elementView.gameObject.SetActive(true);

            // Added so the name and element can start at alpha 0 and be faded in.
            var nameCanvasGroup = beastView.nameField.gameObject.AddComponent<CanvasGroup>();
            var elementCanvasGroup = beastView.elementView.gameObject.AddComponent<CanvasGroup>();
            nameCanvasGroup.alpha = 0;
            elementCanvasGroup.alpha = 0;

            // Starts at index 1, so every ability view except the first stays hidden.
            for (int i = 1; i < FightManager.I.avatar.weapon.abilityViews.Count; i++)
                FightManager.I.avatar.weapon.abilityViews[i].gameObject.SetActive(false);

            // Name and element fade in together from time 0, then a pause follows; with defaults
            // that is 0.5 s plus 0.35 s, 0.85 s in all.
            var seq = DOTween.Sequence();
            seq.Insert(0, nameCanvasGroup.DOFade(1, beastNameElementFadeIn));
            seq.Insert(0, elementCanvasGroup.DOFade(1, beastNameElementFadeIn));
            seq.AppendInterval(delayBetweenBeastInfoAndAbility);

            await new WaitForTween(seq);
            FightManager.I.avatar.weapon.abilityViews[0].transform.parent.gameObject.SetActive(true);
            // The ability's first child is shifted 400 units left of its stored x, then tweened
            // back to that x.
            var rt = (RectTransform)FightManager.I.avatar.weapon.abilityViews[0].transform.GetChild(0);
            var startPos = rt.anchoredPosition;
            rt.anchoredPosition = new Vector2(startPos.x - 400, startPos.y);
            await new WaitForTween(rt.DOAnchorPosX(startPos.x, abilitySlideIn).SetEase(abilitySlideInEase));
            
            // Rebuilt once the ability view is active again, before the tutorial moves on.
            FightManager.I.avatar.weapon.toggleButtonGroup.BuildSortedToggleList();
            NextPhase();
        }
    }
}
