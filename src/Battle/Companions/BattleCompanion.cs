/*
 * Base class for battle companions. It holds the companion's data asset and appear sound, tracks
 * whether the companion has been used, and leaves the actual action to subclasses through the
 * asynchronous Execute.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using UnityEngine;
using Galnefen;
using Random = UnityEngine.Random;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Effects;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Battle.Items;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Player.StatusEffects;
using FMODUnity;
using Unity.Collections.LowLevel.Unsafe;
using UnityAsync;

namespace BeastBreaker.Battle.Companions
{
    public abstract class BattleCompanion : MonoBehaviour
    {
        private bool isUsedInternal;
        /// <summary>
        /// Receives the new used state each time isUsed is assigned.
        /// </summary>
        public event Action<bool> onUsedChanged;

        public bool isUsed
        {
            get
            {
                return isUsedInternal;
            }
            // The event fires on every assignment, even when the value does not change, so
            // listeners must tolerate repeats.
            set
            {
                isUsedInternal = value;
                onUsedChanged?.Invoke(value);
            }
        }

        [SerializeField] private CompanionData companion;
        public CompanionData companionData => companion;
        [EventRef] public string appearSound;

        /// <summary>
        /// Callers await the returned task to know when the companion's whole sequence, delays
        /// included, has finished.
        /// </summary>
        public abstract Task Execute();
    }
}
