using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Galnefen;
using BeastBreaker.DebugTools.Tools;

namespace BeastBreaker.DebugTools
{
    public class BattleDebugTools : MonoBehaviour
    {
        /// <summary>
        /// Static access point; tools such as InstantWin reach the debug panel through it.
        /// </summary>
        public static BattleDebugTools I;

        [SerializeField] DebugToolViewController viewControllerPrefab;
        [SerializeField] InputAction debugKey;

        DebugToolViewController viewController;

        /// <summary>
        /// Called by tools that act on the battle immediately after being chosen.
        /// </summary>
        public void Dismiss ()
        {

        }
    }
}
