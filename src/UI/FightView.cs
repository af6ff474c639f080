using UnityEngine;

namespace BeastBreaker.UI
{
    // The battle HUD layout; playfield is the area of the canvas the arena is fitted into.
    public class FightView : MonoBehaviour
    {
        public RectTransform playfield;
    }
}
