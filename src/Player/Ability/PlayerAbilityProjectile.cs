/*
 * Serializable inspector settings that PlayerAbility reads to spawn, space, delay, shape and stop
 * its projectiles, or to set up the avatar's own projectile under Player movement.
 */
using System;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    [Serializable]
    public class PlayerAbilityProjectile
    {
        public Projectile prefab;
        public ProjectileRepeatMode repeatMode;

        /// <summary>
        /// Read only in Fixed mode as the exact number of projectiles.
        /// </summary>
        [ShowIfEnum(nameof(repeatMode), nameof(ProjectileRepeatMode.Fixed))]
        public int repeatCount;

        /// <summary>
        /// The avatar's truncated charge is divided by this with integer division to give the
        /// count.
        /// </summary>
        [ShowIfEnum(nameof(repeatMode), nameof(ProjectileRepeatMode.Charge))]
        public int chargePerRepeat;

        /// <summary>
        /// Added once per repeat index to shootDelay, so projectile i waits shootDelay + i *
        /// delayPerRepeat.
        /// </summary>
        [HideIfEnum(nameof(repeatMode), nameof(ProjectileRepeatMode.None))]
        public float delayPerRepeat;

        public ProjectileAngleShape angleShape;

        /// <summary>
        /// Used only for Cone: Circle spreads the projectiles evenly over 360 degrees.
        /// </summary>
        [ShowIfEnum(nameof(angleShape), nameof(ProjectileAngleShape.Cone))]
        public float angleBetweenProjectiles;
        
        [Header("Area of Effect")]
        public bool isAoe;
        [ShowIfBool(nameof(isAoe))]
        public AoeData aoeData;

        public bool moveToAboveLayer;
        public bool doesModifyCollision;
        [ShowIfBool(nameof(doesModifyCollision))]
        public CollisionModifier collisionModifier;
        /// <summary>
        /// When false, leftover projectiles are still queued for destruction if they have no
        /// shooter.
        /// </summary>
        public bool destroyWhenDone = true;
        
        [ShowIfEnum(nameof(repeatMode), nameof(ProjectileRepeatMode.Variable))]
        public VariableReference repeatVariable = new VariableReference();
        
        [Header("Movement")]
        [Tooltip("Multiplies the projectile's speed by an amount.\nex. 0.5 is half speed, 2.0 is double speed")]
        public float speedMultiplier = 1f;
        [Tooltip("How many seconds to wait before firing")]
        public float shootDelay = 0.1f;
        /// <summary>
        /// When false, the ability's impact handler stops the projectile at its first impact.
        /// </summary>
        public bool doesBounce = true;
    }
}
