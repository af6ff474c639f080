/*
 * Builds a Unity layer mask from a list of modifiers, each of which adds or removes a set of game
 * layers at a given priority. CollisionValue recomputes the mask from scratch every time a
 * modifier is added or removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
    [Serializable]
    public class CollisionModifier
    {
        public enum Type { Add, Remove }

        public Type type;
        public int priority;
        public List<GameLayer> layers;
    }

    public class CollisionValue
    {
        public LayerMask layerMask { get; private set; }

        private class LayerMath
        {
            public bool enabled;
            /// <summary>
            /// Starting at int.MinValue lets the first modifier with a higher priority set the
            /// layer's state.
            /// </summary>
            public int priority = int.MinValue;
        }

        private List<CollisionModifier> modifiers = new List<CollisionModifier>();

        #region Modification
        public void AddModifier(CollisionModifier mod)
        {
            modifiers.Add(mod);
            RecalculateLayerMask();
        }

        public void RemoveModifier(CollisionModifier mod)
        {
            modifiers.Remove(mod);
            RecalculateLayerMask();
        }

        private void RecalculateLayerMask()
        {
            Dictionary<GameLayer, LayerMath> outputMap = new Dictionary<GameLayer, LayerMath>();

            foreach (CollisionModifier mod in modifiers)
            {
                bool isAdd = mod.type == CollisionModifier.Type.Add;

                foreach (GameLayer layer in mod.layers)
                {
                    if (!outputMap.ContainsKey(layer))
                        outputMap[layer] = new LayerMath();

                    // For each layer the highest priority wins, and on a tie the earlier modifier
                    // in the list keeps the layer. Example: Add at priority 1 and Remove at
                    // priority 5 on the same layer leave it off.
                    if (mod.priority > outputMap[layer].priority)
                    {
                        outputMap[layer].enabled = isAdd;
                        outputMap[layer].priority = mod.priority;
                    }
                }
            }

            List<string> outputMask = new List<string>();

            foreach (KeyValuePair<GameLayer, LayerMath> entry in outputMap)
            {
                // Layers whose winning modifier is Remove, and layers no modifier mentions, are
                // left out of the mask.
                if (entry.Value.enabled == true)
                    outputMask.Add(LayerMask.LayerToName((int)entry.Key));
            }

            layerMask = LayerMask.GetMask(outputMask.ToArray());
        }
        #endregion Modification
    }
}
