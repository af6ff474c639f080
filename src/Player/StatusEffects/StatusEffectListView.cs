/*
 * Keeps one pooled icon view per status effect on an avatar. SetAvatar subscribes to the avatar's
 * add and remove events. Each add spawns a view from the pool and records it; each remove finds
 * the view showing that effect, despawns it and drops it from the list. OnDestroy unsubscribes
 * only if SetAvatar was called.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class StatusEffectListView : MonoBehaviour
	{
		public PrefabPool viewPool;

		private List<StatusEffectView> views = new List<StatusEffectView>();
		private Avatar avatar;

		public void SetAvatar(Avatar avatar)
		{
			this.avatar = avatar;
			avatar.onStatusEffectAdded += OnStatusEffectAdded;
			avatar.onStatusEffectRemoved += OnStatusEffectRemoved;
		}
		
        private void OnDestroy()
        {
			if (avatar == null) return;
			avatar.onStatusEffectAdded -= OnStatusEffectAdded;
			avatar.onStatusEffectRemoved -= OnStatusEffectRemoved;
        }

        private async Task OnStatusEffectAdded(StatusEffect statusEffect)
        {
	        StatusEffectView view = viewPool.Spawn<StatusEffectView>();
	        view.SetStatusEffect(statusEffect);
	        views.Add(view);
        }

        private async Task OnStatusEffectRemoved(StatusEffect statusEffect)
        {
	        int i = views.FindIndex(x=>x.statusEffect == statusEffect);
	        if (i != -1)
	        {
		        viewPool.Despawn(views[i]);
		        views.RemoveAt(i);
	        }
	        else
	        {
		        // Reached when the removed effect has no view, for example one added before
		        // SetAvatar subscribed.
		        Debug.LogWarning($"Couldn't find view for {statusEffect} to remove?",this);
	        }
        }
	}
}
