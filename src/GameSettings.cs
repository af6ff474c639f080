using BeastBreaker.Data;
using BeastBreaker.Data.Persistence;
using UnityEngine;

/// <summary>
/// Reached through SettingsManager, which loads the asset on first access.
/// </summary>
public class GameSettings : ScriptableObject
{
    public static GameSettings I
    {
        get
        {
            return SettingsManager.I.Game;
        }
    }

    [Header("Collision")]
    public BeastBreaker.CollisionModifier baseCollision;
    public LayerMask avatarCollisionMask;
    public LayerMask damageCollisionMask;

    [Header("Logic")]
    public bool removeBlockAtEndOfTurn;

    [Header("Numbers")]
    public float stepSize = 100;
    public float secondsPerSecond = 1.5f;
    public float secondsSpeedUp = 0.5f;
}
