/*
 * Shows the knife count only for a dagger ability with a base count; any other ability, or a
 * dagger without one, hides the count container.
 */
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    public class DaggerAbilityView : PlayerAbilityView
    {
        public GameObject countContainer;
        public ResourceView countView;
        
        public override void SetAbility(PlayerAbility ability)
        {
            base.SetAbility(ability);
            
            if (ability is DaggerAbility dagger)
            {
                countContainer.SetActive(dagger.hasCount);
                if (dagger.hasCount) countView.SetResource(dagger.count);
            }
            else countContainer.SetActive(false);
        }
    }
}
