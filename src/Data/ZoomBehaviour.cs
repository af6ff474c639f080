/*
 * Holds tuning values for battle camera zoom and tracking as a ScriptableObject asset created from
 * the editor's asset menu. It has no logic, so what each value does is set by the code that reads
 * it.
 */
using BeastBreaker.Battle;
using BeastBreaker.Battle.Movement;
using UnityEngine;

namespace BeastBreaker.Data
{
	/// <summary>
	/// A pre-configured effect containing adjustments for camera zooming in battle
	/// </summary>
	[CreateAssetMenu (fileName = "NewZoomBehaviour", menuName = "Beast Breaker/Zoom Behaviour")]
	public class ZoomBehaviour : ScriptableObject
	{
		public float startZoom = 0;

		public float zoomPerStepToScale = 0;

		public float zoomPerStepToCore = 0;


		
		[Header ("Steps")]
		public float zoomPerStepNeutral = 0.01f;


		[Header ("Impacts")]
		public float zoomPerScaleImpact = 0;

		public float zoomPerCoreImpact = 0;


		
		/// <summary>
		/// The prediction settings are whole step counts, unlike the float zoom amounts above; both
		/// default to one step.
		/// </summary>
		[Header ("Prediction")]
		public int predictScaleImpactSteps = 1;
		
		public int predictCoreImpactSteps = 1;
		
		

		[Header ("Tweaks")]
		public float maxZoom = 1f;

		public float zoomSnap = 15f;
		public float unzoomSnap = 4f;
		
		
		public float trackingSnap = 15;
		public float trackingLead = 0.5f;
	}
}
