/*
 * Shows a tooltip panel for an essence by activating its game object and passing the essence
 * data's display name and description to two child text views as localized strings. Hide only
 * deactivates it.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using TMPro;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;
using Async = System.Threading.Tasks.Task;

namespace BeastBreaker.Battle.Consumables {
	public class EssenceTooltipView : MonoBehaviour {
		[SerializeField] [Cached(CacheMode.GetComponentInChildren)] private TextView nameStringEvent;
		[SerializeField] [Cached(CacheMode.GetComponentInChildren)] private TextView descriptionStringEvent;
		public void Show(Essence essence) {
			// A null essence leaves the panel exactly as it was, shown or hidden.
			if (essence == null) return;
			
			gameObject.SetActive(true);

			nameStringEvent.localizedString = essence.data.displayName;
			descriptionStringEvent.localizedString = essence.data.description;
		}
		public void Hide() {
			gameObject.SetActive(false);
		}
	}
}
