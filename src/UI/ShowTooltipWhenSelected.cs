/*
 * Button selection and pointer enter/exit both end in OnSelected and OnDeselected. OnEnable
 * subscribes to the button's onSelect and onDeselect, and OnDisable unsubscribes and then forces a
 * hide. The two handlers share isShowing, so a second show or hide does nothing and onShow and
 * onHide alternate. While TooltipData.disableTooltips is set nothing is shown, and a subclass can
 * override GetTooltipDetails to supply other text.
 */
using System;
using BeastBreaker.Data;
using Galnefen;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BeastBreaker.UI
{
    // Opens a tooltip while its button is selected (or hovered) and closes it on deselect.
    // Headless: opening logs the tooltip text; the view keeps whether it is showing.
    public class ShowTooltipWhenSelected : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public ToggleButton button;
        public TooltipData defaultTooltip;

        public event Action onShow;
        public event Action onHide;

        public bool isShowing { get; private set; }

        protected virtual void Awake()
        {
            // Falls back to a ToggleButton on the same object; with none, only pointer enter and
            // exit show the tooltip.
            if (button == null)
                button = GetComponent<ToggleButton>();
        }

        protected virtual void OnEnable()
        {
            if (button != null)
            {
                button.onSelect += OnSelected;
                button.onDeselect += OnDeselected;
            }
        }

        protected virtual void OnDisable()
        {
            if (button != null)
            {
                button.onSelect -= OnSelected;
                button.onDeselect -= OnDeselected;
            }
            // Needed because, once unsubscribed, no deselect event can close a tooltip left open.
            OnDeselected();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnSelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnDeselected();
        }

        protected void OnSelected()
        {
            if (TooltipData.disableTooltips || isShowing)
                return;

            TooltipDetail details = GetTooltipDetails();
            isShowing = true;
            Debug.Log($"Tooltip \"{name}\" shown: {details?.title} - {details?.description}");
            onShow?.Invoke();
        }

        protected void OnDeselected()
        {
            if (!isShowing)
                return;

            isShowing = false;
            Debug.Log($"Tooltip \"{name}\" hidden");
            onHide?.Invoke();
        }

        protected virtual TooltipDetail GetTooltipDetails()
        {
            return defaultTooltip != null ? defaultTooltip.details : null;
        }
    }
}
