/*
 * Links a tile to a glyph that is looked up by id and cached on first access, and notifies
 * listeners before removing itself.
 */
using System;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts
{
	public class GlyphTile : MonoBehaviour
	{
		public ArcaneGlyphsData  arcaneGlyphsData;
		public string glyphId;

		private ArcaneGlyphsData.GlyphData glyphData;


		public ArcaneGlyphsData.GlyphData glyph => glyphData ??= arcaneGlyphsData.GetGlyph(glyphId);

		public event Action<GlyphTile> onDestroyed;


		public void Destroy()
		{
			onDestroyed?.Invoke(this);
			// Removes only this component, not its GameObject.
			Destroy(this);
		}
	}
}
