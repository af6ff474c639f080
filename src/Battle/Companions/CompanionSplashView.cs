/*
 * Shows a full-screen splash when a companion activates in battle and a short outro when it
 * completes, driven by FightManager.I events subscribed in Start. PlaySplash loads the art and a
 * random dialogue line, plays the animator, waits for an animation signal and then for player
 * input, and fades out. It then starts loading the companion's character sprites, and PlayOutro
 * uses those sprites to set an expression. The sprites are kept until the object is disabled.
 */
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Characters;
using BeastBreaker.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityAsync;
using UnityEngine.AddressableAssets;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;
using AudioType = Galnefen.AudioType;

namespace BeastBreaker.Battle.Companions
{
	public class CompanionSplashView : MonoBehaviour
	{
		[SerializeField] private Image image;
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private Animator animator;
		[SerializeField] private Transform characterParent;
		[SerializeField] private Transform particleParent;
		[SerializeField] private GameObject particlePrefab;
		[SerializeField] private GameObject upgradedParticlePrefab;
		[SerializeField] private ParticleSystem bgParticles;
		[SerializeField] private ParticleSystem bgParticlesUpgraded;
		[SerializeField] private ToggleButton continueButton;
		
		[SerializeField, Cached] private TextView splashText;
		[SerializeField, Cached] private TextView outroText;

		/// <summary>
		/// Set false before each animator trigger and set true only by Signal_AnimationFinished;
		/// PlaySplash and PlayOutro wait on it to know their animation is done.
		/// </summary>
		private bool animationFinished;
		/// <summary>
		/// Filled in by PreloadCharacterSprites after a splash, read by PlayOutro, and destroyed in
		/// OnDisable.
		/// </summary>
		private CharacterSpriteCollection characterSprites;
		
		
		private void Start()
		{
			FightManager.I.onFightStart += OnFightStart;
			FightManager.I.onCompanionActivated += PlaySplash;
			FightManager.I.onCompanionCompleted += PlayOutro;
			
			// The subscriptions above stay registered while the object is inactive, so the
			// handlers still run and reactivate the object themselves.
			gameObject.SetActive(false);
		}


		/// <summary>
		/// PlayOutro ends by deactivating the object, so this destroys the sprites preloaded for
		/// that companion once its outro finishes.
		/// </summary>
		void OnDisable()
		{
			if(characterSprites != null)
			{
				Destroy(characterSprites.gameObject);
				characterSprites = null;
			}
		}

		void OnDestroy()
		{
			// Unsubscribing is skipped when FightManager.I is already null during teardown.
			if(FightManager.I != null)
			{
				FightManager.I.onCompanionActivated -= PlaySplash;
				FightManager.I.onCompanionCompleted -= PlayOutro;
				FightManager.I.onFightStart -= OnFightStart;
			}
		}
		
		
		public async Task PlaySplash(BattleCompanion battleCompanion)
		{
			gameObject.SetActive(true);
			canvasGroup.alpha = 1;
			// Kept hidden until one update after the ShowSplash trigger.
			image.enabled = false;
			
			image.sprite = await BBAssetManager.I.Load<Sprite>(battleCompanion.companionData.splashImage, BBAssetGroup.Current, $"battle splash image for companion \"{battleCompanion.companionData.name}\"");

			CompanionData companion = battleCompanion.companionData;
			
			// Upgrade status selects the dialogue set, the particle prefab and the background
			// particle system.
			bool upgraded = GlobalGameData.I.avatarData.upgradedCompanions.Contains(companion);
			AssetReferenceDialogueData[] dialogues = upgraded ? companion.splashDialogueUpgraded : companion.splashDialogue;
			
			DialogueLineData dialogueLine = await GetDialogueLine(dialogues, battleCompanion);
			splashText.SetString(dialogueLine.text);
			
			animationFinished = false;
			animator.SetTrigger("ShowSplash");

			Instantiate(upgraded ? upgradedParticlePrefab : particlePrefab, particleParent);

            ParticleSystem backgroundParticles = upgraded ? bgParticlesUpgraded : bgParticles;
            backgroundParticles.Play();

            
			SoundController.I.PlayOneShot(battleCompanion.appearSound);

			// Enabling the image a frame after ShowSplash lets the animator act on the trigger
			// before the sprite becomes visible.
			await Await.NextUpdate();
			image.enabled = true;
			
			await Await.Until(() => animationFinished);
			
			// Once the animation signal arrives, the splash holds until the player gives input.
			await GalnefenInput.I.WaitForAnyInput(continueButton);

            backgroundParticles.Stop();
            backgroundParticles.Clear();
            
			await canvasGroup.DOFade(0, .15f).WaitForCompletion();
			// The animator is reset with Clear only after the canvas is fully transparent.
			animator.SetTrigger("Clear");
			image.enabled = false;
			
			// preload spine character for after splash
			PreloadCharacterSprites(battleCompanion.companionData);
		}


		/// <summary>
		/// PlaySplash does not await this, so the splash task completes while the prefab may still
		/// be loading. The instance is parented under characterParent and uses the current asset
		/// group for its own loads.
		/// </summary>
		private async void PreloadCharacterSprites(CompanionData companion)
		{
			GameObject prefab = await BBAssetManager.I.Load<GameObject>(companion.spritesPrefab, BBAssetGroup.Current, $"sprite prefab for companion \"{companion.name}\"");
			GameObject spriteObj = Instantiate(prefab, characterParent, false);
			
			characterSprites = spriteObj.GetComponent<CharacterSpriteCollection>();
			characterSprites.assetGroup = BBAssetGroup.Current;

			await characterSprites.Preload(companion.postSplashExpression);
		}


		public async void PlayOutro(BattleCompanion battleCompanion)
		{
			gameObject.SetActive(true);
			canvasGroup.alpha = 1;
			
			CompanionData companion = battleCompanion.companionData;
			bool upgraded = GlobalGameData.I.avatarData.upgradedCompanions.Contains(companion);
			AssetReferenceDialogueData[] dialogues = upgraded ? companion.splashOutroDialogueUpgraded : companion.splashOutroDialogue;
			
			DialogueLineData dialogueLine = await GetDialogueLine(dialogues, battleCompanion);
			outroText.SetString(dialogueLine.text);
			
			// The expression comes from the chosen outro line and is applied to the sprites
			// preloaded after the splash.
			characterSprites.SetExpression(dialogueLine.expression);
			
			animationFinished = false;
			animator.SetTrigger("ShowOutro");
			// Forcing an animator step applies ShowOutro in this frame rather than on the next
			// update.
			animator.Update(Time.deltaTime);
			
			await Await.Until(() => animationFinished);
			
			await canvasGroup.DOFade(0, .15f).WaitForCompletion();
			// Deactivating triggers OnDisable, which destroys the character sprites.
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Starts loading each companion's splash image at fight start without waiting on the
		/// loads, so they are under way before any splash.
		/// </summary>
		private async Task OnFightStart()
		{
			foreach(BattleCompanion companion in FightManager.I.avatar.companions)
				AsyncUtils.FireAndForget(()=>BBAssetManager.I.Load<Sprite>(companion.companionData.splashImage, BBAssetGroup.Current, $"battle splash image for companion \"{companion.companionData.name}\""));
		}


		/// <summary>
		/// Picks one dialogue reference at random from the array, then delegates to the
		/// single-reference overload.
		/// </summary>
		private async Task<DialogueLineData> GetDialogueLine(AssetReferenceDialogueData[] dialogueRefs, BattleCompanion battleCompanion)
		{
			return await GetDialogueLine(dialogueRefs.PickRandom(), battleCompanion);
		}


		/// <summary>
		/// Loads the dialogue asset and returns only its first line.
		/// </summary>
		private async Task<DialogueLineData> GetDialogueLine(AssetReferenceDialogueData dialogueRef, BattleCompanion battleCompanion)
		{
			DialogueDataObj dialogue = await BBAssetManager.I.Load<DialogueDataObj>(dialogueRef, BBAssetGroup.Current, $"companion splash dialogue data for {battleCompanion.companionData.name}");
			return dialogue.data.lines[0];
		}


		/// <summary>
		/// This is the only place animationFinished becomes true. Nothing in this class calls it,
		/// so the waits above end only when it is invoked by name from outside.
		/// </summary>
		private void Signal_AnimationFinished()
		{
			animationFinished = true;
		}
	}
}
