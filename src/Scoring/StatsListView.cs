/*
 * Builds and animates the list of scored battle statistics. SetData turns the battle and tracking
 * stats into pooled StatView rows and a fresh score resource, Show reveals the rows one by one,
 * and each revealed row adds its weighted points to score, which the label view counts up with a
 * ticking sound. Skip finishes every row and the count-up at once. score is replaced on each
 * SetData, so callers must read it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen.GameDesign.Resources;
using BeastBreaker.Resources;

namespace BeastBreaker.Scoring
{
    public class StatsListView : MonoBehaviour, IAnimatedView
    {
        [SerializeField]
        private PrefabPool statViewPool;

        [SerializeField]
        private Galnefen.GameDesign.Resources.ResourceLabelView scoreView;
        
        /// <summary>
        /// Upper end of the "Score Up" sound parameter: OnScoreTick sends percent × this, so with
        /// the default 30 a tick at 0.5 sends 15.
        /// </summary>
        [SerializeField]
        private float scoreTickParamMax = 30f;

        [SerializeField, EventRef]
        private string scoreTickSound;

        [Header("Strings")]
        [SerializeField]
        private string successLabel = "Success";

        [SerializeField]
        private string reconLabel = "Beast Traits Scouted";

        [SerializeField]
        private string poolLabel = "Pools Remaining";

        [SerializeField]
        private string coresLabel = "Cores Destroyed";

        [SerializeField]
        private string parLabel = "Under Par";

        List<StatView> views = new List<StatView>();

        public Resource score { get; private set; }

        class ShowStat
        {
            public string label;
            public int value;
        }

        void OnEnable()
        {
            scoreView.onValueTick += OnScoreTick;
        }


        void OnDisable()
        {
            scoreView.onValueTick -= OnScoreTick;
        }

        void OnScoreTick(float percent)
        {
            SoundController.I.PlayOneShot(scoreTickSound, "Score Up", percent * scoreTickParamMax);
        }

        public void SetData(BattleEndData battleData, TrackingData trackingData)
        {
            score = new Resource(0);
            scoreView.SetResource(score);
            statViewPool.DespawnAll();
            views.Clear();
            
            //No tracking stats when the tracking was abandoned
            bool abandon = trackingData.stats.Length == 0;
            
            int beastLevel = (int)trackingData.beastStats.level;
            List<ShowStat> stats = new List<ShowStat>();
            
            // Success always scores 100 before the level multiplier, e.g. 200 renown at beast
            // level 2.
            AddStat(successLabel, 100);

            if (!abandon)
                AddStat(reconLabel, trackingData.stats.Single(s => s.id == StatId.Recon).amount);
            
            if (!abandon)
                AddStat(poolLabel, trackingData.stats.Single(s => s.id == StatId.Pool).amount);
            
            AddStat(coresLabel, battleData.stats.Single(s => s.id == StatId.CoresDestroyed).amount);
            AddStat(parLabel, battleData.stats.Single(s => s.id == StatId.RoundsVsPar).amount);
            
            void AddStat(string label, int value)
            {
                ShowStat stat = new ShowStat()
                {
                    label = label,
                    value = value,
                };

                stats.Add(stat);
            }
            
            foreach (ShowStat showStat in stats)
            {
                StatView statView = statViewPool.Spawn<StatView>();

                statView.SetData(showStat.label, showStat.value, beastLevel);
                // Assigned rather than added, so a pooled row reused by a later SetData keeps only
                // this list's handler.
                statView.onScoreRevealed = OnShownScoreToAdd;
                views.Add(statView);
            }
        }

        void OnShownScoreToAdd(int addScore)
        {
            this.score.Gain(addScore);
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            foreach (StatView view in views)
            {
                await view.Show(cancellationToken);

                //Wait for resource updates to catch up
                await Await.Until(() => !scoreView.isAnimating);
            }
        }

        public void Skip()
        {
            foreach (StatView view in views)
            {
                view.Skip();

                // Skipping the count-up after each row leaves the label at the full total once
                // every row has added its points.
                scoreView.SkipAnimation();
            }
        }
    }
}
