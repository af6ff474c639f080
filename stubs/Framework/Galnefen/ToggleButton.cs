// Stand-in for the Galnefen framework's toggle button (framework not available here). Nothing is drawn; the button
// keeps its state and raises its events: setting isOn to a new value raises onToggle, focus from its group raises
// onSelect/onDeselect, and the host presses it with Confirm(), which also flips it.
using System;
using UnityEngine;

namespace Galnefen
{
    public class ToggleButton : MonoBehaviour
    {
        public bool interactable = true;
        public bool isUsable = true;
        public ToggleButtonGroup group;

        public event Action<bool> onToggle;
        public event Action onConfirm;
        public event Action onSelect;
        public event Action onDeselect;

        private bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                onToggle?.Invoke(value);
            }
        }

        private void Awake()
        {
            if (group == null)
            {
                group = GetComponentInParent<ToggleButtonGroup>(true);
            }
        }

        // Host feeding: a click or confirm press on the button; a click also flips the toggle (raising onToggle).
        public void Confirm()
        {
            if (interactable)
            {
                onConfirm?.Invoke();
                isOn = !isOn;
            }
        }

        internal void RaiseSelect()
        {
            onSelect?.Invoke();
        }

        internal void RaiseDeselect()
        {
            onDeselect?.Invoke();
        }
    }
}
