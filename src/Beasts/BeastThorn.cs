/*
 * Keeps a thorn's attack in step with whether its entity is alive, and fires it when the parent
 * beast resolves. Start subscribes to the entity's die and resurrect events and to the beast's
 * regrow and pre-resolve events. It also builds a hidden copy of the thorn's visuals, which every
 * later resolve reuses. On pre-resolve, a living thorn hides its attack and kills its own entity.
 * It then shows the copy at the tile center, triggers the attack and slides the copy toward
 * thornVisualTarget before hiding it again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts
{
	public class BeastThorn : MonoBehaviour
	{
		/// <summary>
		/// Holds only enabled thorns, because OnEnable adds each one and OnDisable removes it.
		/// </summary>
		public static List<BeastThorn> allThorns = new List<BeastThorn>();

		public Vector2 thornTarget
		{
			get => thornVisualTarget;
			set => thornVisualTarget = value;
		}


		[SerializeField] private float animationDuration = 0.15f;
		[SerializeField] public BeastAttack attack;
		[SerializeField] private GameObject[] thornVisuals;
		[SerializeField] private Vector2 thornVisualTarget;
		private Beast beast;
		private GameObject fakeThorn;


		public Entity entity { get; private set; }


		private void OnEnable()       { allThorns.Add(this); }
		private void OnDisable()      { allThorns.Remove(this); }

		private void Start()
		{
			if (attack == null)
			{
				Debug.LogWarning("BeastThorn does not have an attack assigned to it!", this);
				// Returning here leaves entity and beast unset, so no events are subscribed and
				// OnDestroy's null check skips unsubscribing.
				return;
			}

			entity = GetComponent<Entity>();
			beast = GetComponentInParent<Beast>();

			entity.onDie += OnDie;
			entity.onResurrect += OnResurrect;
			beast.onPostRegrowParts += OnPostRegrowParts;
			beast.onPreResolve += OnBeastPreResolve;

			if (entity.isAlive)
			{
				attack.gameObject.SetActive(true);
				attack.Show();
			}
			else
			{
				attack.Hide();
				attack.gameObject.SetActive(false);
			}

			// Create the fake thorn
			fakeThorn = new GameObject("Fake Thorn");
			fakeThorn.transform.SetParent(transform, false);
			fakeThorn.transform.position = GetComponent<Tiles.Tile>().GetCenter();
			fakeThorn.SetActive(false);
			foreach (GameObject thornVisual in thornVisuals)
			{
				var clone = Instantiate(thornVisual, fakeThorn.transform, false);
				// Instantiate keeps the prefab's local offset, so it is overwritten with the
				// negated parent offset. This puts each clone on the thorn's own origin while
				// fakeThorn sits at the tile center, and moving fakeThorn then carries every clone
				// together.
				clone.transform.localPosition = -fakeThorn.transform.localPosition;
			}
		}

		private void OnDestroy()
		{
			if (entity == null || beast == null) return;

			entity.onDie -= OnDie;
			entity.onResurrect -= OnResurrect;
			beast.onPostRegrowParts -= OnPostRegrowParts;
			beast.onPreResolve -= OnBeastPreResolve;
		}

		private void OnValidate()
		{
			// Attempt to auto populate the thorn visuals:
			if (thornVisuals == null || thornVisuals.Length == 0 || thornVisuals[0] == null)
			{
				List<GameObject> children = new();
				foreach (Transform child in transform)
				{
					// Collects only direct children whose names contain "InnerTile" or "Mortar",
					// and only when the array is empty or its first slot is null.
					if (child.name.Contains("InnerTile") || child.name.Contains("Mortar"))
					{
						children.Add(child.gameObject);
					}
				}

				thornVisuals = children.ToArray();
			}
		}

		private async Task OnPostRegrowParts()
		{
			// Uncancel runs even for a dead thorn, but the attack is shown again only while the
			// entity is alive.
			attack.Uncancel();
			if (entity.isAlive)
			{
				attack.Show();
			}
		}

		private async Task OnBeastPreResolve()
		{
			// Kill self
			if (entity.isAlive)
			{
				attack.Hide();
				// Dying is not awaited, so the attack and the fake-thorn animation start in the
				// same frame as the death.
				AsyncUtils.FireAndForget(() => entity.Die(null, false));

				// The center is read again on each resolve because the tile may have moved since
				// Start.
				fakeThorn.transform.position = GetComponent<Tiles.Tile>().GetCenter();
				fakeThorn.SetActive(true);

				beast.PlaySoundEvent("Thorn");
				UI.FightViewController.I.beastView.atkPopper.Pop();

				await attack.TriggerAttack();

				// thornVisualTarget is local to the thorn and is converted to world space here;
				// the move is linear over animationDuration, 0.15 s by default.
				await fakeThorn.transform.DOMove(transform.TransformPoint(thornVisualTarget), animationDuration).SetEase(Ease.Linear).WaitForCompletion();

				fakeThorn.SetActive(false);
			}
		}

		private async Task OnDie(Records.DeathRecord record)     { attack.gameObject.SetActive(false); }
		private async Task OnResurrect()                         { attack.gameObject.SetActive(true); }
	}
}
