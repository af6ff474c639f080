/*
 * UI entry for one kind of status field. It shows that field's icon, colors and localized name,
 * and gets its tooltip details from the field's tooltip data.
 */
using BeastBreaker.Data;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Battle.StatusFields {

    public class StatusFieldView : ShowTooltipWhenSelected {
        [SerializeField] private Image icon;
        [SerializeField] private Image background;

        [SerializeField, Cached]
        private TextView nameText;
        
        private StatusField statusField;
        
        /// <summary>
        /// Called only for the first field of a kind, so the shown data and tooltip come from that
        /// field even after it is removed while others of its kind remain.
        /// </summary>
        public void SetData(StatusField statusField) {
            this.statusField = statusField;
            icon.sprite = statusField.icon;
            icon.color = statusField.iconColor;
            nameText.localizedString = statusField.displayName;
            background.color = statusField.uiColor;
        }

        protected override TooltipDetail GetTooltipDetails() {
            return statusField.tooltip.details;
        }
    }
    
}
