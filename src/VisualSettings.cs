using UnityEngine;

/// <summary>
/// Reached through SettingsManager, which loads the asset on first access.
/// </summary>
public class VisualSettings : ScriptableObject
{
    public static VisualSettings I
    {
        get
        {
            return SettingsManager.I.Visuals;
        }
    }

    [Header("Colors")]
    public Color varPositiveColor;
    public Color varNegativeColor;
    public Color hoverColor;

    [Header("Materials")]
    public Material triggerTileMaterial;
    public Material triggerTileMaterialUI;

    [Header("Text Stamps")]
    public StampInfo genericStamp;
    public StampInfo damageStamp;
    public StampInfo sparkStamp;
}
