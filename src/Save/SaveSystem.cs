using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Save
{
    // Keeps the autosaves in memory; nothing is written to disk.
    public class SaveSystem
    {
        public static SaveSystem I { get; } = new SaveSystem();

        // The tracking data of the last battle autosave, null before one.
        public TrackingData battleAutosave { get; private set; }

        public Task AutosaveBattle(TrackingData trackingData, bool notify)
        {
            battleAutosave = trackingData;
            Debug.Log("Autosaved battle");
            return Task.CompletedTask;
        }
    }
}
