/*
 * Implements a breakable beast scale that registers with its beast in Awake and reports its death
 * back to the beast. A scale marked startDead is killed during Setup without being awaited.
 * Resurrection reactivates its object and flashes its tile.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Parts {
	[DisallowMultipleComponent]
	public class BeastScale : BeastBreakable {
		[SerializeField] public bool startDead = false;
		public const float kFlashIntensity = 0.5f;

		private BeastAppearance beastAppearance;

		protected override GameLayer layer {
			get { return GameLayer.BeastScale; }
		}

		protected override string tag {
			get { return "BeastScale"; }
		}

		protected override void Awake() {
			base.Awake();
			entity.onDie += OnDie;
			entity.onResurrect += OnResurrect;
			beast.allScales.Add(this);
			this.beastAppearance = beast.GetComponent<BeastAppearance>();
		}

		public override void Setup() {
			base.Setup();
			if (startDead) {
				AsyncUtils.FireAndForget(() => entity.Die(entity, false, false, false, null));
			}
		}

		/// <summary>
		/// Removes the handlers added in Awake; they stay subscribed while the object is disabled
		/// and are removed only on destruction.
		/// </summary>
		private void OnDestroy() {
			entity.onDie -= OnDie;
			entity.onResurrect -= OnResurrect;
		}

		private async Task OnDie(DeathRecord death) {
			if (beast != null) {
				await beast.OnScaleDestroyed(this);
			}
		}

		// Sprite flashes instead of "resurrecting" but functionally is the same
		private void OnResurrect() {
			gameObject.SetActive(true);
			tile.Flash(new Color(0.5f, 0.084f, 0.26f), 1f);
		}
	}
}
