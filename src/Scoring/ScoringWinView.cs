/*
 * Fills the victory panel from the scene's battle and tracking data and groups its animated parts
 * into four ordered reveal phases, which the score screen plays one phase at a time: the result
 * fader and battle stats, the renown view, the collected motes and clues, then the companion view.
 * Show must run before revealPhases or gainedRenown are read, since it creates the phase list and
 * gives the renown view its data.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
    public class ScoringWinView : MonoBehaviour
    {
        [Cached]
        [SerializeField]
        private TextView beastText;
        
        [SerializeField]
        private CanvasGroupFader resultFader;

        [SerializeField]
        private StatsListView battleStats;

        [SerializeField]
        private ScoringRenownView renownView;

        [SerializeField]
        private ScoringCompanionView companionView;

        [SerializeField]
        private CollectedMotesView collectedMotesView;

        [SerializeField]
        private CollectedCluesView collectedCluesView;

        public List<List<IAnimatedView>> revealPhases { get; private set; }
        
        public int gainedRenown
        {
            get
            {
                return renownView.gainedRenown.amount;
            }
        }

        public void Show(SceneData sceneData)
        {
            gameObject.SetActive(true);
            
            BattleEndData battleData = sceneData.GetData<BattleEndData>();
            TrackingData trackingData = sceneData.GetData<TrackingData>();

            string beastName = trackingData.beastIdentity.displayName;

            beastText.SetArguments(beastName, trackingData.beastStats.level.amount);

            //Phase 1: Show the result
            List<IAnimatedView> resultPhase = new List<IAnimatedView>();

            battleStats.SetData(battleData, trackingData);
            
            resultPhase.Add(resultFader);
            resultPhase.Add(battleStats);
            
            //Phase 2: Clear battle renown
            List<IAnimatedView> battleRenownPhase = new List<IAnimatedView>();
            
            // battleStats.SetData has just created a fresh score resource starting at zero; the
            // renown view is handed that same resource, which grows as each stat row reveals, so
            // this must come after battleStats.SetData.
            renownView.SetData(GlobalGameData.I.avatarData, battleStats.score);
            battleRenownPhase.Add(renownView);
            
            //Phase 3: Motes and clues collected
            List<IAnimatedView> collectedPhase = new List<IAnimatedView>();
            
            collectedMotesView.SetData(battleData);
            collectedPhase.Add(collectedMotesView);

            collectedCluesView.SetData(trackingData);
            collectedPhase.Add(collectedCluesView);
            
            //Phase 4: Companion call
            List<IAnimatedView> companionPhase = new List<IAnimatedView>();
            
            companionView.Setup(battleData.endCondition);
            companionPhase.Add(companionView);

            // Rebuilt on every Show, so phases from an earlier result never carry over.
            revealPhases = new List<List<IAnimatedView>>();
            revealPhases.Add(resultPhase);
            revealPhases.Add(battleRenownPhase);
            revealPhases.Add(collectedPhase);
            revealPhases.Add(companionPhase);
        }
    }
}
