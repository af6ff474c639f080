/*
 * Plays the renown part of the scoring screen, filling a level-up bar with the renown earned in a
 * battle. SetData must run first: it stores the avatar, creates gainedRenown and subscribes to the
 * score so that later score changes set the base amount. Show then raises that amount by a bonus
 * for each newly equipped weapon, with bounces and sounds, and animates the bar. Skip reaches the
 * same totals at once. While the object is enabled, the bar's level-up and tick events play
 * sounds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.UI.WeaponSelection;
using UnityEngine;
using System.Linq;
using BeastBreaker.Data;
using UnityAsync;
using Galnefen;
using Galnefen.GameDesign.Resources;
using BeastBreaker.Resources;
using FMODUnity;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
	public class ScoringRenownView : MonoBehaviour, IAnimatedView
	{
		[SerializeField] private ResourceLabelView renownView;
		[SerializeField] private LevelUpBarView levelUpBar;
		[SerializeField] private LinearTable ngpLevelUpBarTable;

		[SerializeField] private EquipGridView equipGrid;

		[SerializeField] private CanvasGroupFader fader;

		[SerializeField] private TextView renownBonusText;
		[SerializeField] private TextView noRenownBonusText;

		//juice
		[SerializeField, Header("Juice")] private float equipmentBounceDelay = 0.3f;
		[SerializeField] private float equipmentBounceScale = 1.1f;
		[SerializeField] private float equipmentTextScale = 1.1f;
		[SerializeField] private float bounceTime = 0.4f;

		//sounds
		[SerializeField, FMODUnity.EventRef, Header("Sounds")]
		private string renownTickSound;

		[SerializeField, FMODUnity.EventRef] private string renownLevelUpSound;
		[SerializeField, FMODUnity.EventRef] private string renownEquipmentBonusSound;
		[SerializeField] private float maxTickSoundParamValue = 30f;

		private int baseRenown;
		private AvatarData avatarData;

		public Resource gainedRenown { get; private set; }

		private void OnEnable()
		{
			levelUpBar.onLevelUp += OnLevelUp;
			levelUpBar.onGainXpTick += OnGainXpTick;
		}

		private void OnDisable()
		{
			levelUpBar.onLevelUp -= OnLevelUp;
			levelUpBar.onGainXpTick -= OnGainXpTick;
		}

		/// <summary>
		/// This also resets the bar to the avatar's current renownExp, so the later animation
		/// starts from the stored experience.
		/// </summary>
		public void SetData(AvatarData avatarData, Resource score)
		{
			this.avatarData = avatarData;
			gainedRenown = new Resource(0, -1);
			renownView.SetResource(gainedRenown);
			score.onChangeAmount += OnScoreChanged;
			equipGrid.ShowEquipped();
			if (GlobalGameData.I.avatarData.isNewGamePlus)
			{
				levelUpBar.linearTable = ngpLevelUpBarTable;
			}

			// The table swap above happens before this call, so New Game Plus values are read from
			// ngpLevelUpBarTable.
			levelUpBar.SetValue(avatarData.renownExp);
			renownBonusText.gameObject.SetActive(false);
			noRenownBonusText.gameObject.SetActive(false);
		}

		private void OnLevelUp(int level)
		{
			SoundController.I.PlayOneShot(renownLevelUpSound);
		}

		/// <summary>
		/// The sound parameter follows how full the current level is: 15 of 60 xp gives 0.25, times
		/// the default maxTickSoundParamValue of 30, which is 7.5.
		/// </summary>
		private void OnGainXpTick(int xp)
		{
			float parameterValue = (float) levelUpBar.values.current.xp / levelUpBar.values.current.threshold;
			SoundController.I.PlayOneShot(renownTickSound, "Renown Up", parameterValue * maxTickSoundParamValue);
		}

		/// <summary>
		/// baseRenown keeps the unboosted score, so each bonus step in Show or Skip is computed
		/// from it rather than from an already boosted amount.
		/// </summary>
		private void OnScoreChanged(ResourceChangeRecord record)
		{
			gainedRenown.SetAmount(record.resultAmount);
			baseRenown = (int) gainedRenown;
		}

		/// <summary>
		/// Each new weapon adds 50% of baseRenown and the total is rounded up: with a base of 7 and
		/// two new weapons, the amount is 11 (7 + 3.5) and then 14. The token is checked only after
		/// each bounce wait and before the bar animates.
		/// </summary>
		public async Task Show(CancellationToken cancellationToken)
		{
			await fader.Show(cancellationToken);
			float bonus = 0;
			int bonusPercent = 0;
			foreach (var weaponView in equipGrid.activeWeaponViews)
			{
				if (weaponView.isNew)
				{
					bonus += .5f;
					bonusPercent += 50;
					gainedRenown.SetAmount((int) Mathf.Ceil(baseRenown + baseRenown * bonus));
					renownBonusText.gameObject.SetActive(true);
					renownBonusText.SetArguments(bonusPercent);
					SoundController.I.PlayOneShot(renownEquipmentBonusSound);
					BounceEquipment(weaponView.transform);
					await Await.Seconds(bounceTime);
					await Await.Seconds(equipmentBounceDelay);
					cancellationToken.ThrowIfCancellationRequested();
				}
			}

			// Only when no weapon was new does the "no bonus" text appear and bounce.
			if (bonus == 0)
			{
				noRenownBonusText.gameObject.SetActive(true);
				BounceNoRenown();
				await Await.Seconds(bounceTime);
			}

			cancellationToken.ThrowIfCancellationRequested();
			await levelUpBar.AnimateToNewValue(avatarData.renownExp + (int) gainedRenown);
			Debug.Log($"Showing total renown gain: {baseRenown} renown + {bonusPercent}% weapon bonus = {gainedRenown.amount} renown");
		}

		/// <summary>
		/// This repeats the bonus rule from Show without any waits, then sets the bar straight to
		/// its final value.
		/// </summary>
		public void Skip()
		{
			fader.Skip();
			levelUpBar.SkipAnimation();
			float bonus = 0;
			int bonusPercent = 0;

			foreach (var weaponView in equipGrid.activeWeaponViews)
			{
				if (weaponView.isNew)
				{
					bonus += .5f;
					bonusPercent += 50;
				}
			}

			if (bonus > 0)
			{
				gainedRenown.SetAmount((int)Mathf.Ceil(baseRenown + baseRenown * bonus));
				renownBonusText.gameObject.SetActive(true);
				renownBonusText.SetArguments(bonusPercent);
			}
			else
			{
				noRenownBonusText.gameObject.SetActive(true);
			}

			var newRenown = levelUpBar.SetValue(avatarData.renownExp + (int)gainedRenown);
			// SetValue skips the animated path, so the level-up animation is started here, without
			// being awaited, when the final level is above the stored renownLevel.
			if (newRenown.level > avatarData.renownLevel)
			{
				FireAndForgetLevelUp();
			}
		}

		/// <summary>
		/// Scales the text from progress t/bounceTime, clamped to 0..1, once per frame. The caller
		/// does not await it; Show waits bounceTime on its own instead.
		/// </summary>
		async void BounceNoRenown()
		{
			float t = 0;
			while (t < bounceTime)
			{
				t += Time.deltaTime;
				float p = Mathf.Clamp01(t / bounceTime);
				noRenownBonusText.transform.localScale = Vector3.one * VoHelp.ReturnLerp(1, equipmentTextScale, p);
				await UnityAsync.Await.NextUpdate();
			}
		}

		async void BounceEquipment(Transform weaponTransform)
		{
			float t = 0;
			while (t < bounceTime)
			{
				t += Time.deltaTime;
				float p = Mathf.Clamp01(t / bounceTime);
				weaponTransform.localScale = Vector3.one * VoHelp.ReturnLerp(1, equipmentBounceScale, p);
				renownBonusText.transform.localScale = Vector3.one * VoHelp.ReturnLerp(1, equipmentTextScale, p);
				await UnityAsync.Await.NextUpdate();
			}
		}

		private async void FireAndForgetLevelUp()
		{
			await levelUpBar.PlayLevelUpAnimation();
		}
	}
}
