/*
 * Holds one consumable's battle state. It keeps a Resource of remaining uses, built in Awake with
 * data.uses passed as both of its values. It also keeps a per-turn used flag, and every assignment
 * of that flag is passed on to onSetUsedState listeners.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Combos;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using UnityAsync;
using UnityEngine;
using Galnefen.AssetManagement;
using Async = System.Threading.Tasks.Task;

namespace BeastBreaker.Battle.Consumables {
	public class Consumable : AddressableMonoBehaviour {
		public Resource uses { get; private set; }
		public Action<bool> onSetUsedState;
		public ConsumableData data;
		public PlayerAbility ability;

		private bool _usedThisTurn;
		public bool usedThisTurn {
			get => _usedThisTurn;
			set {
				_usedThisTurn = value;
				onSetUsedState?.Invoke(value);
			}
		}
		private async void Awake() {
			uses = new Resource(data.uses, data.uses);
			usedThisTurn = false;
		}
	}
}
