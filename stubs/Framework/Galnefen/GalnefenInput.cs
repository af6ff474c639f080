// Stand-in for the Galnefen framework's input (framework not available here). The host feeds it through the plain
// members under "Host feeding": a triggered action or a button press counts during exactly one frame (the next frame
// the engine runs), values stay until changed. Disable requests are only counted: the game still reads actions while
// one is held (the weapon fires under its own disable request).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Galnefen
{
    public class GalnefenInput : MonoBehaviour
    {
        public enum ButtonKind
        {
            Up,
            Down,
            Left,
            Right,
            Confirm,
            Cancel
        }

        private static GalnefenInput instance;

        public static GalnefenInput I
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("GalnefenInput").AddComponent<GalnefenInput>();
                }
                return instance;
            }
        }

        public PlayerInput playerInput;
        // Set by the host: the pointer's UI position, if any.
        public Vector2? currentPointer;

        public bool isDisabled => disableRequests > 0;

        private int disableRequests;
        private readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        private readonly Dictionary<string, int> triggeredFrames = new Dictionary<string, int>();
        private readonly Dictionary<ButtonKind, int> buttonFrames = new Dictionary<ButtonKind, int>();
        private readonly HashSet<InputAction> processedActions = new HashSet<InputAction>();
        private readonly List<TaskCompletionSource<bool>> anyInputWaits = new List<TaskCompletionSource<bool>>();

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        // ---- Host feeding ----

        public void TriggerForOneFrame(string action)
        {
            triggeredFrames[action] = Time.frameCount + 1;
            OnInputFed();
        }

        public void PressButtonForOneFrame(ButtonKind button)
        {
            buttonFrames[button] = Time.frameCount + 1;
            OnInputFed();
        }

        public void SetValue(string action, Vector2 value)
        {
            GetAction(action).value = value;
        }

        public void SetValue(string action, float value)
        {
            GetAction(action).value = value;
        }

        // ---- Read by the game ----

        public InputAction GetAction(string action)
        {
            if (!actions.TryGetValue(action, out InputAction inputAction))
            {
                inputAction = new InputAction(action);
                actions[action] = inputAction;
            }
            return inputAction;
        }

        public bool IsActionTriggered(string action)
        {
            return triggeredFrames.TryGetValue(action, out int frame) && frame == Time.frameCount;
        }

        // A held action repeats; headless, every frame the host triggers it counts as a repeat.
        public bool IsActionRepeating(string action, bool includeFirstPress)
        {
            return IsActionTriggered(action);
        }

        public float GetActionFloat(string action)
        {
            return GetAction(action).value is float value ? value : 0f;
        }

        public void StartProcessingAction(InputAction action, float repeatDelay, float repeatInterval)
        {
            processedActions.Add(action);
        }

        public void StopProcessingAction(InputAction action)
        {
            processedActions.Remove(action);
        }

        public void AddDisableRequest()
        {
            disableRequests++;
        }

        public void RemoveDisableRequest()
        {
            disableRequests = Mathf.Max(0, disableRequests - 1);
        }

        public bool IsUpButtonDown(string context = null) => IsButtonDown(ButtonKind.Up);
        public bool IsDownButtonDown(string context = null) => IsButtonDown(ButtonKind.Down);
        public bool IsLeftButtonDown(string context = null) => IsButtonDown(ButtonKind.Left);
        public bool IsRightButtonDown(string context = null) => IsButtonDown(ButtonKind.Right);
        public bool IsConfirmButtonDown(string context = null) => IsButtonDown(ButtonKind.Confirm);
        public bool IsCancelButtonDown(string context = null) => IsButtonDown(ButtonKind.Cancel);

        // Completes on the next input the host feeds, or when the given button is confirmed.
        public async Task WaitForAnyInput(ToggleButton button = null)
        {
            TaskCompletionSource<bool> wait = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            anyInputWaits.Add(wait);
            Action confirmed = () => wait.TrySetResult(true);
            if (button != null)
            {
                button.onConfirm += confirmed;
            }
            try
            {
                await wait.Task;
            }
            finally
            {
                anyInputWaits.Remove(wait);
                if (button != null)
                {
                    button.onConfirm -= confirmed;
                }
            }
        }

        private bool IsButtonDown(ButtonKind button)
        {
            return buttonFrames.TryGetValue(button, out int frame) && frame == Time.frameCount;
        }

        private void OnInputFed()
        {
            foreach (TaskCompletionSource<bool> wait in anyInputWaits.ToArray())
            {
                wait.TrySetResult(true);
            }
        }
    }
}
