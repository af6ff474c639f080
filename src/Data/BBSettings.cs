using System;

namespace BeastBreaker.Data
{
    // The player's options, as held by SettingsController.state.
    [Serializable]
    public class BBSettings
    {
        [Serializable]
        public class GameOptions
        {
            // Scales the camera zoom that follows the avatar's shots; 0 turns it off.
            public float zoomIntensity = 1f;
        }

        public GameOptions game = new GameOptions();
    }
}
