/*
 * Shows an entity's health number, glyph icon and vital marker on a canvas. WatchEntity subscribes
 * to the entity's health changes, and each change redraws the display. The update methods read the
 * watched entity, so WatchEntity must run before them. StopWatchingEntity unsubscribes and clears
 * the entity. Each frame the display is also kept upright and unmirrored against its parent.
 */
using UnityEngine;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using TMPro;
using UI = UnityEngine.UI;

namespace BeastBreaker.Beasts
{
	[SelectionBase]
	public class BeastHealthDisplay : MonoBehaviour
	{
		public TMP_Text text;
		public UnityEngine.UI.Image glyph;
		public UnityEngine.UI.Image vital;
		public Canvas canvas;
		
		Entity entity;
		GlyphTile glyphTile;
		Color glyphColor;
		Transform t;
		Transform parent;

		public int orderInLayer
		{
			get => canvas.sortingOrder;
			set => canvas.sortingOrder = value;
		}
		
		void Awake()
		{
			t = transform;
			parent = t.parent;
		}

		public void WatchEntity(Entity entity)
		{
			glyphTile = entity.GetComponent<GlyphTile>();
			this.entity = entity;
			entity.health.onChangeAmount += UpdateDisplay;
			// The glyph's starting color is saved as its "active" color, which UpdateGlyphDisplay
			// restores in place of gray.
			glyphColor = glyph.color;
	        UpdateDisplay();
		}
		
		public void StopWatchingEntity()
		{
			// Throws if no entity is being watched, for example on a second call.
			entity.health.onChangeAmount -= UpdateDisplay;
            entity = null;
		}

		void Update()
		{
			// KLUDGE: Don't inherit parent's rotation
			t.up = Vector3.up;
			
			// Keep text un-stretched based on parent
			var scale = t.localScale;
			var parentScale = parent.lossyScale;
			// Giving the local scale the same sign as the parent's makes the world scale positive.
			// For example, a parent x of -2 turns a local x of 1 into -1, giving +2 in world
			// space, so the text is not mirrored.
			scale.x = Mathf.Abs(scale.x) * (parentScale.x < 0 ? -1 : 1);
			scale.y = Mathf.Abs(scale.y) * (parentScale.y < 0 ? -1 : 1);
			t.localScale = scale;
		}
		
		public void UpdateGlyphDisplay(ArcaneGlyphsData.GlyphData glyphData)
		{
			glyph.gameObject.SetActive(glyphData != null);
			glyph.sprite = glyphData?.sprite;
			
			if (entity.isBeastScale || (entity.isInvulnerable && glyphTile != null))
			{
				glyph.color = glyphColor;
			}
			else
			{
				glyph.color = Color.gray;
			}
		}
		
		public void UpdateDisplay(ResourceChangeRecord record = null)
		{
			UpdateGlyphDisplay(glyphTile != null ? glyphTile.glyph : null);
			
			var beast = entity.GetComponent<BeastCore>()?.beast;
			// The vital marker appears only when the entity has a BeastCore whose beast lists it
			// as vital.
			vital.gameObject.SetActive(beast != null && beast.vitalEntities.Contains(entity));
			
			// Beast scales with a maximum of one health show no number.
			if (entity.isBeastScale && entity.health.max == 1)
			{
				text.gameObject.SetActive(false);
			}
			else
			{
				text.text = entity.health.amount.ToString();
				text.gameObject.SetActive(true);
			}
		}
	}
}
