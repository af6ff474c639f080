/*
 * Builds one pooled mote row for each mote type in the battle result, then plays them as a group.
 * SetData despawns the old rows and spawns new ones. Show fades in the container and then plays
 * each row's intro one after another. Skip ends the container fade and every row at once. SetData
 * must run before Show or Skip, or the view list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.AssetManagement;
using BeastBreaker.Shared;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// Plain data passed from CollectedMotesView to each MoteView row. It pairs the saved count
    /// with the amount this battle adds.
    /// </summary>
    public class MoteData
    {
        public AssetReferenceSprite fullSprite;
        public AssetReferenceSprite emptySprite;
        public int startMoteCount;
        public int addedMoteCount;
        public int motesPerSpark;
        public string displayName;
    }

    public class CollectedMotesView : MonoBehaviour, IAnimatedView
    {
        [SerializeField]
        private PrefabPool moteViewPool;

        [SerializeField]
        private CanvasGroupFader fader;

        /// <summary>
        /// Rows are stored in spawn order, which is the order Show plays them.
        /// </summary>
        private List<MoteView> views = new List<MoteView>();
        
        /// <summary>
        /// Each call replaces the spawned views of the call before.
        /// </summary>
        public void SetData(BattleEndData battleData)
        {
            moteViewPool.DespawnAll();
            views.Clear();
            // Select is lazy. The ToArray below runs it once, so the spark data is read once per
            // entry.
            var entries = battleData.motes.Select(entry =>
            {
                var moteCount = entry.Value;
                // The starting count comes from the avatar's saved spark data, and the added count
                // from this battle's result.
                var startCount = GlobalGameData.I.avatarData.sparkData.GetMoteCount(entry.Key);
                var sparkCount =  GlobalGameData.I.avatarData.sparkData.GetSparkCount(entry.Key);
                var moteRequired = entry.Key.motesPerSpark;

                return new MoteData()
                {
                    fullSprite = entry.Key.iconFull,
                    emptySprite = entry.Key.iconEmpty,
                    startMoteCount = startCount,
                    addedMoteCount = moteCount,
                    motesPerSpark = moteRequired,
                    displayName = entry.Key.displayName
                };
            });

            foreach (var moteData in entries.ToArray())
            {
                var moteView = moteViewPool.Spawn<MoteView>();
                moteView.SetData(moteData);
                views.Add(moteView);
            }
        }

        public async Task Show(System.Threading.CancellationToken cancellationToken)
        {
            // Start to fade in the parent
            await fader.Show(cancellationToken);

            // Go through all views and play their intro, one after the other
            foreach (var view in views)
            {
                // Each row is awaited before the next starts, so rows reveal one at a time. A
                // row's Show includes its fill-bar animation.
                await view.Show(cancellationToken);
            }
        }

        public void Skip()
        {
            fader.Skip();
            
            foreach (var view in views)
            {
                view.Skip();
            }
        }
    }
}
