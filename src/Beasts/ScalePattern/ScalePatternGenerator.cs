/*
 * Builds an editor preview of beast scales: it picks a random enabled ScalePattern and asks it for
 * outline polygons, passing this component so the pattern can read these settings. Outlines may
 * then pass through VoHelp2D.ClipShapeIntersect with the hard outline. Each surviving outline
 * becomes inner and outer meshes plus a collider under a fresh "Mesh Preview" child. Generation
 * runs from the "Show Preview" context menu, and each run destroys the previous preview first. The
 * chosen pattern is kept so OnDrawGizmos can let it draw its own gizmos when showPatternGizmos is
 * set.
 */
using System.Collections.Generic;
using ClipperLib;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Beasts.ScalePattern {
	public class ScalePatternGenerator : MonoBehaviour {
		// --GENERAL
		[Header("General")]
		public Vector2 origin = Vector2.zero;
		[Range(-180,180)]
		public float angle = 0;

		/// <summary>
		/// Offsets passed to VoHelp2D.ExpandShape, innerExpand for the inner outline and
		/// outerExpand for the outer one.
		/// </summary>
		public float innerExpand = -2;
		public float outerExpand = 2;

		/// <summary>
		/// Outlines whose VoHelp2D.GetArea result is below this are skipped before any offsetting
		/// is done.
		/// </summary>
		public float minArea = 1500;

		/// <summary>
		/// Passed to both ExpandShape calls together with round joins on closed polygons.
		/// </summary>
		public float arcTolerance = 30;

		// SHAPE PATTERNS
		[Header("Pattern: Single")]
		public bool enableSingle = true;
		[Header("Pattern: Grid")]
		public bool enableGrid = false;
		[ShowIfBool("enableGrid")]
		public float gridCellWidth = 100;
		[ShowIfBool("enableGrid")]
		public float gridCellHeight = 100;
		[ShowIfBool("enableGrid")]
		public bool gridAlignToCorner = false;
		[Header("Pattern: Hex")]
		public bool enableHex = false;
		[ShowIfBool("enableHex")]
		public float hexRadius = 50;
		[Header("Pattern: Circles")]
		public bool enableCircles = false;
		[ShowIfBool("enableCircles")]
		public float circleRadius = 50;
		[ShowIfBool("enableCircles")]
		public float circleResolution = 30;
		[Header("Pattern: Penrose P3")]
		public bool enablePenroseP3 = false;
		[ShowIfBool("enablePenroseP3")]
		public float p3SideScale = 100;

		// Pointers
		[Header("Pointers")]
		public PolygonCollider2D softOutline;  // Pointer to the SoftOutline component
		public PolygonCollider2D hardOutline;  // Pointer to the HardOutline component
		public Material innerMaterial;
		public Material outerMaterial;
		/// <summary>
		/// Root of the last preview; GenerateShapes destroys it before building a new one, so a
		/// rerun replaces the preview instead of stacking another.
		/// </summary>
		public GameObject generatedPreview;

		/// <summary>
		/// Rebuilt on each run and holds only outlines that passed the area check and got both
		/// offset outlines.
		/// </summary>
		private List<ScaleShape> shapes;
		/// <summary>
		/// Set only after a run gets past the pattern and soft outline checks; OnDrawGizmos reads
		/// it.
		/// </summary>
		private ScalePattern lastPattern;

		[ContextMenu("Show Preview")]
		public void ShowPreview() {
			GenerateShapes();
		}

		/// <summary>
		/// A new instance of each enabled pattern joins the candidate list, and PickRandom chooses
		/// one. With nothing enabled it returns null, which GenerateShapes reports as an error.
		/// </summary>
		private ScalePattern GetScalePattern() {
			var pickList = new List<ScalePattern>();
			if (this.enableSingle) pickList.Add(new ScalePattern_Single());
			if (this.enablePenroseP3) pickList.Add(new ScalePattern_PenroseP3());
			if (this.enableGrid) pickList.Add(new ScalePattern_Grid());
			if (this.enableHex) pickList.Add(new ScalePattern_Hex());
			if (this.enableCircles) pickList.Add(new ScalePattern_Circles());

			if (pickList.Count <= 0) return null;

			return pickList.PickRandom<ScalePattern>();
		}

		/// <summary>
		/// Needs an enabled pattern and a soft outline, and returns before touching the old preview
		/// if either is missing. A missing hard outline is allowed and just skips the clipping
		/// step.
		/// </summary>
		private void GenerateShapes() {
			var pattern = this.GetScalePattern();

			if (pattern == null) {
				Debug.LogError("Generate Shape Failure: No available scale patterns");
				return;
			}

			if (this.softOutline == null) {
				Debug.LogError("Generate Shape Failure: Cannot generate shapes without soft outline");
				return;
			}

			// DestroyImmediate because this runs from a context menu, where deferred Destroy is
			// not available outside play mode.
			if (this.generatedPreview != null) {
				DestroyImmediate(this.generatedPreview);
			}

			List<List<Vector2>> outlineShapes = pattern.GenerateOutlines(this);

			//apply hard limiter
			if (this.hardOutline != null)
			{
				// After RemoveAt the index steps back so the element that shifted into slot i is
				// checked rather than skipped.
				for (int i = 0; i < outlineShapes.Count; i++)
				{
					outlineShapes[i] = VoHelp2D.ClipShapeIntersect(outlineShapes[i], new(this.hardOutline.points));
					//remove null shapes
					if (outlineShapes[i] == null)
					{
						outlineShapes.RemoveAt(i);
						i--;
					}
				}
			}

			//create shape deets
			this.shapes = new List<ScaleShape>();
			foreach (var shape in outlineShapes) {
				var scaleShape = new ScaleShape(shape);

				//bypass checks
				if (VoHelp2D.GetArea(scaleShape.baseOutline) < this.minArea) continue;

				// Either offset coming back null drops the whole shape, so every stored shape has
				// both an inner and an outer outline.
				scaleShape.innerOutline = VoHelp2D.ExpandShape(scaleShape.baseOutline, this.innerExpand, this.arcTolerance, JoinType.jtRound, EndType.etClosedPolygon);
				if (scaleShape.innerOutline == null) continue;

				scaleShape.outerOutline = VoHelp2D.ExpandShape(scaleShape.baseOutline, this.outerExpand, this.arcTolerance, JoinType.jtRound, EndType.etClosedPolygon);
				if (scaleShape.outerOutline == null) continue;

				//insert with bypass checks
				this.shapes.Add(scaleShape);
			}

			this.lastPattern = pattern;

			this.generatedPreview = new GameObject("Mesh Preview");
			this.generatedPreview.transform.SetParent(this.transform, false);

			var scaleIndex = 0;
			foreach (var scaleShape in this.shapes) {
				var shapeObj = new GameObject($"Scale [{scaleIndex}]");
				shapeObj.transform.SetParent(this.generatedPreview.transform, false);
				// The scale object sits at the inner outline's center. The mesh and collider
				// points below are shifted by this same position so they keep their place in
				// generator space.
				shapeObj.transform.localPosition = (Vector2)VoHelp2D.GetCenter(scaleShape.innerOutline);

				// Inner mesh is moved one unit along -z relative to the outer one, so the two
				// overlapping meshes are at different depths.
				this.CreatePathMesh(scaleShape.innerOutline, shapeObj.transform, "InnerScale", this.innerMaterial, -1);
				this.CreatePathMesh(scaleShape.outerOutline, shapeObj.transform, "OuterScale", this.outerMaterial, 0);

				// Same shift as in CreatePathMesh. For example, a point (120, 40) on a scale
				// centered at (100, 30) becomes (20, 10) on the collider.
				var outerOutline = new List<Vector2>();
				foreach (var point in scaleShape.outerOutline) {
					outerOutline.Add(point - (Vector2)shapeObj.transform.localPosition);
				}

				var shapeCollider = shapeObj.AddComponent<PolygonCollider2D>();
				shapeCollider.SetPath(0, outerOutline.ToArray());

				scaleIndex++;
			}
		}

		/// <summary>
		/// The parent's localPosition must already be set, because each path point is made relative
		/// to it. The z offset is added to the world position after parenting.
		/// </summary>
		private void CreatePathMesh(List<Vector2> path, Transform parent, string name, Material material, float zOffset = 0) {
			var outlineObj = new GameObject(name);
			outlineObj.transform.SetParent(parent, false);
			outlineObj.transform.position += Vector3.forward * zOffset;

			var offsetPath = new List<Vector2>();
			foreach (var point in path) {
				offsetPath.Add(point - (Vector2)parent.localPosition);
			}

			outlineObj.AddComponent<MeshFilter>();
			var meshRenderer = outlineObj.AddComponent<MeshRenderer>();
			// The outline must be assigned before Generate runs; the material is set afterwards on
			// the renderer.
			var meshGenerator = outlineObj.AddComponent<MeshGenerator>();

			meshGenerator.outline = offsetPath;
			meshGenerator.Generate();

			meshRenderer.sharedMaterial = material;
		}

		/// <summary>
		/// Marks the origin with a yellow sphere of radius 10 and draws the soft outline's points
		/// in black. Both go through this generator's transform, not the collider's own.
		/// </summary>
		private void OnDrawGizmos() {
			Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(this.transform.TransformPoint(this.origin), 10);

			if (this.softOutline != null) {
				Gizmos.color = Color.black;
				for (var i = 0; i < this.softOutline.points.Length; i++) {
					// Each point is joined to the next index after WrapCount is applied with the
					// point count.
					Gizmos.DrawLine(this.transform.TransformPoint(this.softOutline.points[i]), this.transform.TransformPoint(this.softOutline.points[(i+1).WrapCount(this.softOutline.points.Length)]));
				}
			}

			if (this.lastPattern != null && this.showPatternGizmos) {
				this.lastPattern.OnDrawGizmos(this.transform);
			}
		}

		public bool showPatternGizmos;

		/// <summary>
		/// Snaps the origin to whole units on every inspector change; Mathf.RoundToInt turns (10.4,
		/// -3.6) into (10, -4).
		/// </summary>
		private void OnValidate() {
			this.origin = new Vector2(Mathf.RoundToInt(this.origin.x), Mathf.RoundToInt(this.origin.y));
		}
	}
}
