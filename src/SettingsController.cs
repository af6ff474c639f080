/*
 * Holds one shared SettingsController, whose state starts as a new BBSettings object.
 */
using BeastBreaker.Data;

namespace BeastBreaker
{
    // Holds the player's options.
    public class SettingsController
    {
        public static SettingsController I { get; } = new SettingsController();

        public object state = new BBSettings();
    }
}
