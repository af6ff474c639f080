/*
 * Models a beast bone that can die and be regenerated. Each bone carries a list of linked bones
 * that die along with it. Die marks the bone dead, recurses into the linked bones, and removes the
 * linked bones' child cores from the beast's destroyedCores set. Regenerate clears only this
 * bone's flag, re-registers its child scales with the beast, shows its barriers, and puts the
 * linked bones' cores back into destroyedCores.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastBone : MonoBehaviour
    {
        public bool isAlive => !didDie;
        public bool didDie { get; private set; } = false;

        [Tooltip("Bones that will die when this bone dies")]
        public List<BeastBone> linkedBones;

        public async Task Die(DeathRecord record) {
            // A bone already dead is not taken down again, so a cycle of linked bones ends here.
            if (didDie)
                return;
            // Looked up before any recursion, so the lambdas below use this bone's beast.
            Beast beast = GetComponentInParent<Beast>();
            didDie = true;

            // Recursive: linked bones die in turn.
            foreach (BeastBone bone in linkedBones) {
                // Example: if A links B and B links A, A.Die marks A dead and calls B.Die. B.Die
                // calls A.Die, which returns at once, then drops A's cores. Back in A, B's cores
                // are dropped.
                await bone.Die(record);

                ExecuteOnChildComponents<BeastCore>(bone,
                    core => {
                        beast.destroyedCores.Remove(core);
                    });
            }
        }

        public void Regenerate() {
            Beast beast = GetComponentInParent<Beast>();
            // Only this bone's flag is cleared. Linked bones keep their own state.
            didDie = false;

            ExecuteOnChildComponents<Entity>(this,
                entity => {
                    if (entity.TryGetComponent(out BeastScale beastScale)) {
                        beast.allScales.Add(beastScale);
                        beast.poppedScales.Add(beastScale);
                    }
                });

            ExecuteOnChildComponents<BeastBarrier>(this,
                barrier => {
                    barrier.Show();
                });

            foreach (BeastBone linkedBone in linkedBones) {
                ExecuteOnChildComponents<BeastCore>(linkedBone,
                    core => {
                        beast.destroyedCores.Add(core);
                    });
            }
        }

        public void OnDrawGizmos() {
            Gizmos.color = Color.red.Alpha(0.25f);
            Gizmos.DrawWireSphere(transform.position, 25f);
        }

        private void ExecuteOnChildComponents<T>(MonoBehaviour target, Action<T> action) where T : Component {
            // Searches active objects only, starting at the target itself.
            foreach (T component in target.GetComponentsInChildren<T>()) {
                action.Invoke(component);
            }
        }
    }
}
