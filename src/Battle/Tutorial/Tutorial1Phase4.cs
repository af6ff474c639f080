/*
 * Runs a spotlight sequence with input blocked: after a short delay it hides beast tiles and
 * tooltips and uses an extra camera over a darkened overlay to draw only the core layer, then only
 * the scale layer, while each point prompt is shown in turn. Once both prompts finish, the phase
 * advances, and OnEnd reverses the input, tooltip, overlay, camera and tile changes.
 */
using Battle;
using BeastBreaker.Data;
using BeastBreaker.Shared.BeastParts;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [System.Serializable]
    internal sealed class Tutorial1Phase4 : TutorialPhase
    {
        public Camera camera;
        public LayerMask coreLayer;
        public LayerMask scaleLayer;
        
        public TutorialPointPrompt corePrompt;
        public TutorialPointPrompt scalePrompt;
        public Image darkenOverlay;

        public float delayBeforeFirstPrompt = 0.5f;

        public override async void OnBegin()
        {
            // OnBegin is async void, so whatever calls it does not wait for this delay or for the
            // prompts below.
            await Await.Seconds(delayBeforeFirstPrompt);
            
            // lock input
            GalnefenInput.I.AddDisableRequest();
            FightManager.I.beast.GetComponent<TutorialBeastTileHighlightData>().HideTiles();
            ToggleButtonGroup.LoseFocusAll("Default");
            TooltipData.disableTooltips = true;
            var canvasGroup = FightViewController.I.canvasTransform.GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = false;
            
            camera.gameObject.AddComponent<CameraMatchOrthoSize>().Init(Camera.main);
            camera.gameObject.SetActive(true);
            
            darkenOverlay.enabled = true;
            
            // The camera draws only the core layer while the core prompt is open, and switches to
            // the scale layer only after that Show call completes.
            camera.cullingMask = coreLayer;
            await corePrompt.Show();
            camera.cullingMask = scaleLayer;
            await scalePrompt.Show();
            
            canvasGroup.blocksRaycasts = true;
            
            NextPhase();
        }

        public override void OnEnd()
        {
            camera.gameObject.SetActive(false);
            GalnefenInput.I.RemoveDisableRequest();
            TooltipData.disableTooltips = false;
            darkenOverlay.enabled = false;
            FightManager.I.beast.GetComponent<TutorialBeastTileHighlightData>().ShowTiles();
        }
    }
}
