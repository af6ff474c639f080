// Stand-in for the studio framework's text stamps (framework not available here): floating texts such as damage
// numbers. Nothing is drawn; the manager keeps the last stamp. Global namespace, as the game reaches these without
// importing a framework namespace (VisualSettings holds StampInfo fields).
using System;
using UnityEngine;

[Serializable]
public class StampInfo
{
}

public class VoStampManager : SingletonManager<VoStampManager>
{
    public string lastText { get; private set; }
    public Vector3 lastPosition { get; private set; }

    // restrictBounds is the rectangle that keeps the stamp on screen.
    public void Stamp(string text, Color color, Vector3 position, StampInfo info, Transform parent = null, Sprite icon = null,
        Rect? restrictBounds = null)
    {
        lastText = text;
        lastPosition = position;
    }
}
