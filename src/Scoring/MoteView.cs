/*
 * Shows one mote type as a level-up bar, with each level worth motesPerSpark motes. SetData loads
 * the empty and full icons, sets the name, and sets the bar to the starting count. Show fades the
 * row in and animates the bar up to start plus added. Skip jumps straight to that total. While the
 * row is enabled, bar events play a tick sound per gain and a completion sound per level-up.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using FMODUnity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// Handles the logic for displaying how many motes you got and what level you are
    /// </summary>
    public class MoteView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] 
        private CanvasGroupFader fader;

        [SerializeField] 
        private LevelUpBarView fillBar;

        [SerializeField] 
        private Image moteCountFill;
        
        [SerializeField] 
        private Image icon;

        [SerializeField] 
        private TextView nameView;

        [SerializeField]
        private float tickSoundParamMax = 10;

        [SerializeField]
        [EventRef]
        private string tickSound;

        [SerializeField]
        [EventRef]
        private string completeSound;
        
        private MoteData moteData;
        private int remainingMotes;
        
        /// <summary>
        /// Handlers are added on enable and removed on disable. Rows that are disabled, such as
        /// pooled ones not in use, play no sounds. Enabling a row again does not stack the
        /// handlers.
        /// </summary>
        private void OnEnable()
        {
            fillBar.onLevelUp += OnLevelUp;
            fillBar.onGainXpTick += OnGainTick;
        }

        private void OnDisable()
        {
            fillBar.onLevelUp -= OnLevelUp;
            fillBar.onGainXpTick -= OnGainTick;
        }

        private void OnGainTick(int xp)
        {
            // The sound parameter grows with the fill. For example, 3 of 10 xp gives 0.3, which
            // times a tickSoundParamMax of 10 sends 3 as "Mote Up".
            var fillFraction = (float)fillBar.values.current.xp / (float)fillBar.values.current.threshold;
            SoundController.I.PlayOneShot(tickSound, "Mote Up", fillFraction * tickSoundParamMax);
        }

        private void OnLevelUp(int level)
        {
            SoundController.I.PlayOneShot(completeSound);
        }

        public void SetData(MoteData moteData)
        {
            this.moteData = moteData;
            // The empty sprite goes on the icon and the full sprite on the fill image. Each is
            // assigned when its load callback runs.
            BBAssetManager.I.Load<Sprite>(moteData.emptySprite, (asset) =>
            {
                icon.sprite = asset;
            }, BBAssetGroup.CORE, $"empty {moteData.displayName} mote sprite");
            
            BBAssetManager.I.Load<Sprite>(moteData.fullSprite, (asset) =>
            {
                moteCountFill.sprite = asset;
            }, BBAssetGroup.CORE, $"full {moteData.displayName} mote sprite");
            
            nameView.SetString(moteData.displayName);

            fillBar.xpPerLevel = moteData.motesPerSpark;
            fillBar.SetValue(moteData.startMoteCount);
        }
        
        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);
            // Show finishes only when the bar animation finishes, so the parent's loop waits for
            // this row.
            await fillBar.AnimateToNewValue(moteData.startMoteCount + moteData.addedMoteCount);
        }

        public void Skip()
        {
            fader.Skip();
            // The level is read before the skip and the new value, so the comparison below uses
            // the level the player last saw.
            var shownLevel = fillBar.values.level;
            fillBar.SkipAnimation();
            
            // Jumps to the final total; a result above the level shown means the skipped fill
            // crossed a threshold, so the level-up effect still plays.
            var result = fillBar.SetValue(moteData.startMoteCount + moteData.addedMoteCount);
            if (result.level > shownLevel)
            {
                FireAndForgetLevelUp();
            }
        }

        /// <summary>
        /// Async void lets Skip return without waiting for the level-up animation.
        /// </summary>
        private async void FireAndForgetLevelUp()
        {
            await fillBar.PlayLevelUpAnimation();
        }
    }
}
