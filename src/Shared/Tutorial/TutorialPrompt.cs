using System.Threading.Tasks;
using BeastBreaker.UI;
using UnityEngine;

namespace BeastBreaker.Shared.Tutorial
{
    // A hint shown to the player during a tutorial. Headless: showing logs the text, and the
    // prompt only keeps whether it is showing.
    public class TutorialPrompt : MonoBehaviour
    {
        [TextArea] public string text;

        private ShowTooltipWhenSelected hideDuringTooltip;
        private bool hiddenByTooltip;

        public bool isShowing { get; private set; }

        public virtual Task Show()
        {
            if (!isShowing)
            {
                isShowing = true;
                Debug.Log($"Tutorial prompt \"{name}\" shown: {text}");
            }
            return Task.CompletedTask;
        }

        public virtual Task Hide()
        {
            if (isShowing)
            {
                isShowing = false;
                Debug.Log($"Tutorial prompt \"{name}\" hidden");
            }
            return Task.CompletedTask;
        }

        // While the tooltip is open the prompt is hidden, and it comes back when the tooltip closes.
        public void SetHideDuringTooltip(ShowTooltipWhenSelected tooltip)
        {
            ClearHideDuringTooltip();
            hideDuringTooltip = tooltip;
            tooltip.onShow += OnTooltipShow;
            tooltip.onHide += OnTooltipHide;
        }

        public void ClearHideDuringTooltip()
        {
            if (hideDuringTooltip != null)
            {
                hideDuringTooltip.onShow -= OnTooltipShow;
                hideDuringTooltip.onHide -= OnTooltipHide;
                hideDuringTooltip = null;
            }
            hiddenByTooltip = false;
        }

        private void OnTooltipShow()
        {
            if (isShowing)
            {
                hiddenByTooltip = true;
                Hide();
            }
        }

        private void OnTooltipHide()
        {
            if (hiddenByTooltip)
            {
                hiddenByTooltip = false;
                Show();
            }
        }
    }
}
