/*
 * Keeps one UI entry for each kind of status field on the field. Fields are grouped by their name
 * up to "(Clone)", with a count of how many are alive. The entry is spawned from the pool when the
 * first field of a kind appears and despawned when its count drops back to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields {
    public class StatusFieldListView : MonoBehaviour {
        [SerializeField] private PrefabPool viewPool;
        private readonly Dictionary<string, StatusFieldView> views = new();
        private readonly Dictionary<string, int> counts = new();
        
        void Awake() {
            FightManager.I.onStatusFieldAdded += OnFieldAdded;
            FightManager.I.onStatusFieldRemoved += OnFieldRemoved;
        }
        
        private void OnDestroy() {
            if (FightManager.I == null)
                return;
            
            FightManager.I.onStatusFieldAdded -= OnFieldAdded;
            FightManager.I.onStatusFieldRemoved -= OnFieldRemoved;
        }

        private void OnFieldAdded(StatusField statusField) {
            var baseName = BaseName(statusField);
            // Example: two "Poison(Clone)" fields share one view and leave its count at 2.
            if (views.ContainsKey(baseName)) {
                counts[baseName]++;
                return;
            }
            
            var view = viewPool.Spawn<StatusFieldView>();
            view.SetData(statusField);
            views[baseName] = view;
            counts[baseName] = 1;
        }
        
        private void OnFieldRemoved(StatusField statusField) {
            var baseName = BaseName(statusField);
            // A removal for a name with no view is ignored, so the counts cannot go below zero.
            if (views.TryGetValue(baseName, out var view)) {
                counts[baseName]--;
                if (counts[baseName] == 0) {
                    viewPool.Despawn(view);
                    views.Remove(baseName);
                }
            }
        }
        
        /// <summary>
        /// Requires the name to contain "(Clone)", as Unity names instantiated copies; the trimmed
        /// text before it is the key, so "Poison Field (Clone)" becomes "Poison Field".
        /// </summary>
        private string BaseName(StatusField statusField) {
            return statusField.name.Substring(0, statusField.name.IndexOf("(Clone)", StringComparison.OrdinalIgnoreCase)).Trim();
        }
    }
    
}
