using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.UI
{
    // The hover tooltip of an ability button: keeps the ability it describes and opens and closes
    // through its HoverPopup.
    public class PlayerAbilityDetailView : MonoBehaviour
    {
        public HoverPopup hoverPopup;

        public AbilityData abilityData { get; private set; }
        public bool isUpgraded { get; private set; }

        private void Awake()
        {
            if (hoverPopup == null)
                hoverPopup = GetComponent<HoverPopup>();
            if (hoverPopup == null)
                hoverPopup = gameObject.AddComponent<HoverPopup>();
        }

        public void SetData(AbilityData abilityData, bool isUpgraded, bool showCosts, bool showUpgrade)
        {
            this.abilityData = abilityData;
            this.isUpgraded = isUpgraded;
        }
    }
}
