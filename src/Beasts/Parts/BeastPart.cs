/*
 * Serves as the base for beast parts, which need an entity, a tile and a 2D collider on the same
 * object. Awake caches these along with the parent beast for subclasses. Reset, in the editor,
 * adds damage and shader components if they are absent and applies the subclass's tag and layer to
 * the object and its children.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Rendering;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Parts {
	[RequireComponent(typeof(Entity))]
	[RequireComponent(typeof(Tile))]
	[RequireComponent(typeof(Collider2D))]
	public abstract class BeastPart : MonoBehaviour {
		public Entity entity { get; private set; }
		public Tile tile { get; private set; }
		public Beast beast { get; private set; }
		protected abstract GameLayer layer { get; }
		protected abstract string tag { get; }

		protected virtual void Reset() {
			if (gameObject.GetComponent<TileDamageEffect>() == null) {
				gameObject.AddComponent<TileDamageEffect>();
			}
			if (gameObject.GetComponent<BeastShaders>() == null) {
				gameObject.AddComponent<BeastShaders>();
			}
			gameObject.tag = tag;
			gameObject.SetLayerRecursive((int)layer);
		}

		protected virtual void Awake() {
			entity = GetComponent<Entity>();
			tile = GetComponent<Tile>();
			beast = GetComponentInParent<Beast>();
		}
	}
}
