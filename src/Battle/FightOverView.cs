/*
 * Shows the end-of-fight overlay. Awake hides it through the CanvasGroup, and Show makes it
 * visible and awaits the alert that matches the end condition.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Battle
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FightOverView : MonoBehaviour
    {
        [SerializeField] private TextAlertView diedAlertView;
        [SerializeField] private TextAlertView rampageAlertView;
        [SerializeField] private TextAlertView beastDefeated;
        
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // With alpha zero and raycasts blocked off, the overlay stays invisible and lets
            // clicks through until Show runs.
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        }

        public async Task Show(EndCondition endCondition)
        {
            // The object is activated here in case it was disabled, and the CanvasGroup is then
            // made visible and input-blocking.
            gameObject.SetActive(true);
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;

            // Show completes when the chosen alert's task completes; an unknown condition only
            // logs and returns at once.
            switch (endCondition)
            {
                case EndCondition.AVATAR_DIED:
                    await diedAlertView.ShowAlert();
                    break;
                case EndCondition.BEAST_FLED:
                // Abandoning reuses the rampage alert.
                case EndCondition.ABANDONED:
                    await rampageAlertView.ShowAlert();
                    break;
                case EndCondition.BEAST_DIED:
                    await beastDefeated.ShowAlert();
                    break;
                default:
                    Debug.LogError($"Unimplemented EndCondition {endCondition} in FightOverView");
                    break;
            }
        }
    }
}
