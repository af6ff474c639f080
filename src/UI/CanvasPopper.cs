using UnityEngine;

namespace BeastBreaker.UI
{
    // Gives a UI element a short pop when its value changes. Display only: nothing to draw
    // headless.
    public class CanvasPopper : MonoBehaviour
    {
        public void Pop()
        {
        }
    }
}
