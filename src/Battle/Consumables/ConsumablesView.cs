/*
 * Keeps one pooled slot view per consumable the avatar holds, driven by the avatar's added and
 * removed events once SetAvatar is called. Each slot's toggle is re-raised as onConsumableToggled
 * with the consumable's ability. EnableAll and DisableAll set every slot's usability, and
 * EnableAll leaves consumables already used this turn unusable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;
using Async = System.Threading.Tasks.Task;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.Consumables {
	public class ConsumablesView : MonoBehaviour {
		[SerializeField] private PrefabPool slotPool;
		
		[SerializeField] [Cached] private ToggleButtonGroup toggleButtonGroup;
		public event Action<PlayerAbility, bool> onConsumableToggled;

		private readonly List<ConsumableSlotView> slots = new();
		private Avatar avatar;
		
		public void SetAvatar(Avatar avatar) {
			this.avatar = avatar;
			avatar.onConsumableAdded += OnConsumableAdded;
			avatar.onConsumableRemoved += OnConsumableRemoved;
		}
		private void OnDestroy() {
			if (avatar == null) return;
			
			avatar.onConsumableAdded -= OnConsumableAdded;
			avatar.onConsumableRemoved -= OnConsumableRemoved;
		}
		private async Async OnConsumableAdded(Consumable consumable) {
			var slot = slotPool.Spawn<ConsumableSlotView>();
			slot.SetConsumable(consumable);
			slot.onToggled += OnSlotToggled;
			slots.Add(slot);
			
			// The group's toggle list is rebuilt from this transform one update after the spawn,
			// not in the same frame.
			await Await.NextUpdate();
			
			toggleButtonGroup.BuildSortedToggleList(transform as RectTransform);
		}
		private async Async OnConsumableRemoved(Consumable consumable) {
			// The consumable must have a slot here: FindIndex returns -1 otherwise, and the
			// indexer then throws.
			var index = slots.FindIndex(x => x.consumable == consumable);
			// Clearing the consumable first unsubscribes the slot from the consumable's
			// onSetUsedState before the slot goes back to the pool.
			slots[index].SetConsumable(null);
			slots[index].onToggled -= OnSlotToggled;
			
			slotPool.Despawn(slots[index]);
			slots.RemoveAt(index);
		}
		public void EnableAll() {
			foreach (var slot in slots) {
				slot.button.isUsable = !slot.consumable.usedThisTurn;
			}
		}
		public void DisableAll() {
			foreach (var slot in slots) {
				slot.button.isUsable = false;
			}
		}
		public ConsumableSlotView GetConsumableView(PlayerAbility ability) {
			// SingleOrDefault returns null when no slot holds this ability and throws if more than
			// one does.
			return slots.SingleOrDefault(s => s.consumable.ability == ability);
		}
		
		private void OnSlotToggled(Consumable consumable, bool isOn) {
			onConsumableToggled?.Invoke(consumable.ability, isOn);
		}
	}
}
