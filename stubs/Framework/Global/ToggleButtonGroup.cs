// Stand-in for the studio framework's toggle button group (framework not available here): keyboard/gamepad focus over
// its buttons. Focus moves only when asked (Focus, Navigate*); pending focus requests are only recorded. Global
// namespace: the game uses it under both Galnefen and Vodeo.
using System.Collections.Generic;
using Galnefen;
using UnityEngine;

public class ToggleButtonGroup : MonoBehaviour
{
    private static readonly List<ToggleButtonGroup> groups = new List<ToggleButtonGroup>();
    private static readonly Dictionary<ToggleButtonGroup, int> pendingFocus = new Dictionary<ToggleButtonGroup, int>();

    public ToggleButton selectedToggleButton { get; private set; }

    private readonly List<ToggleButton> toggles = new List<ToggleButton>();

    private void OnEnable()
    {
        groups.Add(this);
    }

    private void OnDisable()
    {
        groups.Remove(this);
        pendingFocus.Remove(this);
    }

    public static void RegisterPendingFocus(ToggleButtonGroup group, int index = 0)
    {
        pendingFocus[group] = index;
    }

    public static void UnregisterPendingFocus(ToggleButtonGroup group)
    {
        pendingFocus.Remove(group);
    }

    public static bool IsRegisteredPendingFocus(ToggleButtonGroup group)
    {
        return pendingFocus.ContainsKey(group);
    }

    public static bool IsAnythingFocused()
    {
        return groups.Exists(g => g.selectedToggleButton != null);
    }

    public static void LoseFocusAll(string layer = "Default")
    {
        foreach (ToggleButtonGroup group in groups.ToArray())
        {
            group.LoseFocus();
        }
    }

    // Collects the buttons under root (this object by default), ordered top to bottom, then left to right.
    public void BuildSortedToggleList(RectTransform root = null)
    {
        Transform parent = root != null ? root : transform;
        toggles.Clear();
        toggles.AddRange(parent.GetComponentsInChildren<ToggleButton>());
        toggles.Sort((a, b) =>
        {
            Vector3 pa = a.transform.position;
            Vector3 pb = b.transform.position;
            return pa.y != pb.y ? pb.y.CompareTo(pa.y) : pa.x.CompareTo(pb.x);
        });
    }

    public void Focus(ToggleButton button)
    {
        if (selectedToggleButton == button)
        {
            return;
        }
        ToggleButton previous = selectedToggleButton;
        selectedToggleButton = button;
        if (previous != null)
        {
            previous.RaiseDeselect();
        }
        if (button != null)
        {
            button.RaiseSelect();
        }
    }

    public void LoseFocus()
    {
        Focus(null);
    }

    public void NavigateUp() => Navigate(Vector2.up);
    public void NavigateDown() => Navigate(Vector2.down);
    public void NavigateLeft() => Navigate(Vector2.left);
    public void NavigateRight() => Navigate(Vector2.right);

    // Focuses the nearest button lying in the given direction from the focused one (the first button if none is).
    private void Navigate(Vector2 dir)
    {
        if (toggles.Count == 0)
        {
            BuildSortedToggleList();
        }
        if (selectedToggleButton == null)
        {
            Focus(toggles.Count > 0 ? toggles[0] : null);
            return;
        }
        Vector2 from = selectedToggleButton.transform.position;
        ToggleButton best = null;
        float bestDist = float.MaxValue;
        foreach (ToggleButton toggle in toggles)
        {
            Vector2 delta = (Vector2)toggle.transform.position - from;
            if (toggle == selectedToggleButton || !toggle.gameObject.activeInHierarchy || Vector2.Dot(delta, dir) <= 0f)
            {
                continue;
            }
            if (delta.sqrMagnitude < bestDist)
            {
                best = toggle;
                bestDist = delta.sqrMagnitude;
            }
        }
        if (best != null)
        {
            Focus(best);
        }
    }
}
