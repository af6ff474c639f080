/*
 * Remembers which expression a portrait should show; preloading finishes at once and loads
 * nothing.
 */
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using UnityEngine;

namespace BeastBreaker.Characters
{
    // A character portrait that shows one expression at a time.
    public class CharacterSpriteCollection : MonoBehaviour
    {
        public BBAssetGroup assetGroup;

        public string expression { get; private set; }

        /// <summary>
        /// Returns an already completed task and ignores the expression, so awaiting it never
        /// waits.
        /// </summary>
        public Task Preload(string expression)
        {
            return Task.CompletedTask;
        }

        public void SetExpression(string expression)
        {
            this.expression = expression;
        }
    }
}
