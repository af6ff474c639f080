/*
 * Drives the music around a battle from FightManager events that are subscribed in Awake. On
 * wake-up it plays the expedition's battle track, stops the biome's overworld track if the two
 * differ, and sets one element parameter. At fight end it stops those tracks and plays the biome's
 * lose or win track. The musicTrack field keeps the track that was started, so later handlers stop
 * that same one. When the beast's identity has milkDeathSequence set, the win track starts at
 * about-to-die instead, and fight end does nothing more for a beast death.
 */
using BeastBreaker.Data;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Battle
{
    public class BattleMusicController : MonoBehaviour, ISceneDataReceiver
    {
        private MusicTrack musicTrack;

        /// <summary>
        /// This is read from the current beast's identity on every access, so it follows whichever
        /// beast FightManager holds when a handler runs.
        /// </summary>
        private bool doPlayWinMusicEarly => FightManager.I.beast.identity.milkDeathSequence;

        private void Awake()
        {
            FightManager.I.onBeastWakeUp += OnBeastWakeUp;
            FightManager.I.onBeastAboutToDie += OnBeastAboutToDie;
            FightManager.I.onFightEnd += OnFightEnd;
        }

        private void OnDestroy()
        {
            // FightManager may already be gone during scene teardown, and this check keeps the
            // unsubscribes from reaching it then.
            if (FightManager.I == null)
            {
                return;
            }
            FightManager.I.onBeastWakeUp -= OnBeastWakeUp;
            FightManager.I.onBeastAboutToDie -= OnBeastAboutToDie;
            FightManager.I.onFightEnd -= OnFightEnd;
        }

        public void OnReceivedData(SceneData data)
        {
            SceneTransitioner.SceneTransitionMetadata metadata = data.GetData<SceneTransitioner.SceneTransitionMetadata>();
            // Only entering the scene from a loaded save starts music here; a normal entry waits
            // for OnBeastWakeUp.
            if (metadata != null && metadata.justLoadedSave)
            {
                // Play appropriate music if we just loaded a save to battle scene (e.g. retrying a battle)
                if (GlobalGameData.I != null && GlobalGameData.I.selectedExpedition != null)
                {
                    musicTrack = GlobalGameData.I.selectedExpedition.musicTrack;
                    SoundController.I.PlayMusic(musicTrack);
                }
            }
        }

        private async Task OnBeastWakeUp()
        {
            if (GlobalGameData.I.selectedExpedition == null)
            {
                return;
            }

            musicTrack = GlobalGameData.I.selectedExpedition.musicTrack;
            MusicTrack overworldTrack = GlobalGameData.I.selectedExpedition.biome.musicTrack;
            // The overworld track is stopped only when it differs, so a track shared by biome and
            // expedition goes straight into PlayMusic without being stopped first.
            if (musicTrack != overworldTrack)
            {
                SoundController.I.StopMusic(overworldTrack);
            }

            SoundController.I.PlayMusic(musicTrack);
            // Any element type other than these four sets no music parameter.
            switch (FightManager.I.beast.identity.element.type)
            {
                case BeastElementType.Earth:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.Earth, 1f);
                    break;
                case BeastElementType.Wind:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.Wind, 1f);
                    break;
                case BeastElementType.Thunder:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.Thunder, 1f);
                    break;
                case BeastElementType.Water:
                    SoundController.I.SetMusicParameter(musicTrack, MusicParameter.Water, 1f);
                    break;
            }
        }

        private async Task OnBeastAboutToDie()
        {
            if (doPlayWinMusicEarly)
            {
                SoundController.I.StopMusic(musicTrack);
                // musicTrack still names the battle track after this, which is why OnFightEnd must
                // skip its stop-and-play for a beast death in this mode.
                SoundController.I.PlayMusic(GlobalGameData.I.selectedExpedition.biome.winTrack);
            }
        }

        private async Task OnFightEnd(EndCondition endCondition)
        {
            // This pairs with OnBeastAboutToDie: the same flag that started the win track early
            // makes this handler return, so the win track is not restarted.
            if (endCondition == EndCondition.BEAST_DIED && doPlayWinMusicEarly)
            {
                // We already played the win music
                return;
            }

            SoundController.I.StopMusic(musicTrack);

            MusicTrack overworldTrack = GlobalGameData.I.selectedExpedition.biome.musicTrack;
            if (musicTrack != overworldTrack)
            {
                SoundController.I.StopMusic(overworldTrack);
            }

            switch (endCondition)
            {
                case EndCondition.AVATAR_DIED:
                case EndCondition.ABANDONED:
                case EndCondition.BEAST_FLED:
                    SoundController.I.PlayMusic(GlobalGameData.I.selectedExpedition.biome.loseTrack);
                    break;
                case EndCondition.BEAST_DIED:
                    // After a beast death the win track plays only when a score screen is shown or
                    // no chained quest follows; otherwise the music stays stopped.
                    if (FightManager.I.doShowScoreScreen || !FightManager.I.willChainQuest)
                    {
                        SoundController.I.PlayMusic(GlobalGameData.I.selectedExpedition.biome.winTrack);
                    }
                    break;
            }
        }
    }
}
