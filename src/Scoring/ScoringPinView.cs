/*
 * Shows a scoring pin and lets callers await it, using flags that Advance and the animator signal
 * methods set.
 */
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring
{
	public class ScoringPinView : MonoBehaviour
	{
		public Animator animator;
		public GameObject flash;
		[FMODUnity.EventRef] public string flashEvent;

		public bool isPlaying { get; private set; }
		private bool readyToFinish;
		private bool didFinish;

		/// <summary>
		/// With flyAway, this waits for a second Advance (or one Advance after the animation
		/// completes) and then fires FlyAway; without it, the animation's end or one Advance is
		/// enough.
		/// </summary>
		public async Task Resolve(bool flyAway = true)
		{
			isPlaying = true;
			gameObject.SetActive(true);

			if (flyAway)
			{
				await Await.Until(() => didFinish);
				animator.SetTrigger("FlyAway");
			}
			else
			{
				await Await.Until(() => readyToFinish);
			}
		}

		/// <summary>
		/// The first call while the animation runs jumps it to its end through the Skip trigger;
		/// later calls mark the pin finished.
		/// </summary>
		public void Advance()
		{
			if (!readyToFinish)
			{
				animator.SetTrigger("Skip");
				readyToFinish = true;
				return;
			}

			didFinish = true;
			isPlaying = false;
		}

		#region Animator Signals

		public void Signal_PlayFlash()
		{
			flash.SetActive(true);
			SoundController.I.PlayOneShot(flashEvent);
		}

		public void Signal_OnAnimationComplete()
		{
			readyToFinish = true;
		}

		#endregion
	}
}
