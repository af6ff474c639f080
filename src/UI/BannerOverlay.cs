using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.UI
{
    // A full-width banner shown over the fight for a while.
    public static class BannerOverlay
    {
        // Completes after the banner has been shown for the given seconds of game time.
        public static async Task ShowBanner(string title, string subtitle, float seconds)
        {
            Debug.Log($"Banner: {title} - {subtitle}");
            await Await.Seconds(seconds);
        }
    }
}
