// Stand-in for TextMesh Pro (engine not available here): text components that keep their string and style values.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;
        public float fontSizeMin;
        public float fontSizeMax = 72f;
        public bool enableAutoSizing;
        public int maxVisibleCharacters = 99999;

        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}

namespace UnityEngine.TextCore
{
    // Only the namespace is imported by the game (MotePickup.cs); this keeps it resolvable.
    public struct FaceInfo
    {
    }
}
