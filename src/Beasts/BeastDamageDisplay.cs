/*
 * Shows a damage or heal amount as signed text and keeps it upright every frame.
 */
using TMPro;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastDamageDisplay : MonoBehaviour
    {
        public TMP_Text text;

        private void Update() {
            // Resets the up direction every frame, so the text stays upright however the parent is
            // rotated.
            transform.up = Vector3.up;
        }

        public void UpdateDisplay(int damageAmnt) {
            // Positive amounts show as damage, for example 5 gives "-5". Zero and negative amounts
            // show as healing, for example -3 gives "+3" and 0 gives "+0".
            text.text = damageAmnt > 0 ? $"-{damageAmnt}" : $"+{Mathf.Abs(damageAmnt)}";
        }
    }
}
