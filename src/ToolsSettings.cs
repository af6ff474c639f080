/*
 * ScriptableObject grouping snap tool options and the default prefabs, material and shake used for
 * beast overlays and ability effects.
 */
using ObsaLio;
using UnityEngine;

public class ToolsSettings : ScriptableObject
{
    [Header("Snap Tool")]
    public bool snapToOtherBones;

    [Header("Beast Overlays")]
    public GameObject healthDisplayPrefab;
    public Material beastAttackMaterial;
    public GameObject crackPrefab;
    public GameObject lootPrefab;

    [Header("Default Ability Prefabs")]
    public GameObject avatarAttackParticles;
    public GameObject projectileAttackParticles;

    public ShakeDefinition damageShake;
}
