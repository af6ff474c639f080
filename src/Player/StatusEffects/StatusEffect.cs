/*
 * Base for timed avatar status effects, whose strength and remaining duration live in a Resource
 * value. Initialize must run first: it stores the avatar, creates the value, subscribes to player
 * turn start and calls the subclass's StartListeners. Each player turn start takes losePerTurn off
 * the value and asks the avatar to remove the effect once the value is empty. OnDestroy
 * unsubscribes, calls StopListeners and clears the avatar.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen;
using Galnefen.AssetManagement;

namespace BeastBreaker.Player.StatusEffects
{
	public abstract class StatusEffect : AddressableMonoBehaviour
	{
		public enum DuplicateBehavior
		{
			Reset,
			Add
		}

		public enum EffectType
		{
			Positive,
			Negative,
		}

		public Resource value { get; private set; }
		public TooltipData tooltipData;

		public int losePerTurn = 1;
		
		public AssetReferenceSprite icon;
		
		[FMODUnity.EventRef]
		public string triggerSound;
		
		[Tooltip("How the status effect's value changes when a status effect of the same type is added")]
		public DuplicateBehavior duplicateBehavior;
		[Tooltip("Some status effects like Protection will prevent a Negative status from being added")]
		public EffectType effectType = EffectType.Positive;
		protected Avatar avatar;

		public void Initialize(Avatar avatar,int initialValue)
		{
			this.avatar = avatar;
			value = new Resource(initialValue);
			Debug.Log($"Initializing {name} with value {value.amount}",this);
			
			VoSingleton<FightManager>.I.onPlayerTurnStart += OnPlayerTurnStart;
			
			StartListeners();
		}

        protected abstract void StartListeners();
		protected abstract void StopListeners();
		
		
        private void OnDestroy()
        {
			if(VoSingleton<FightManager>.I!=null)
				VoSingleton<FightManager>.I.onPlayerTurnStart -= OnPlayerTurnStart;
			StopListeners();
			avatar = null;
		}

		/// <summary>
		/// Merges a repeat of this effect. Add grows the value by the new amount. Reset raises the
		/// value to the new amount only if it is larger: a current 2 with an incoming 3 becomes 3,
		/// but an incoming 1 leaves it at 2.
		/// </summary>
		public void OnDuplicateAdded(int value)
		{
			switch (duplicateBehavior)
			{
				case DuplicateBehavior.Add:
					AsyncUtils.FireAndForget(()=>this.value.Gain(value,false));
					break;
				case DuplicateBehavior.Reset:
					if(value > (int)this.value) AsyncUtils.FireAndForget(()=>this.value.SetAmount(value));
					break;
			}
		}

		public TooltipDetail GetTooltipDetails()
		{
			return tooltipData.details;
		}
		
		protected virtual async Task OnPlayerTurnStart()
		{
			await value.Lose(losePerTurn);
			if (value.isEmpty)
			{
				avatar.RemoveStatusEffect(this);
			}
		}
		
		public virtual void OnRemoved()
		{
				
		}

		/// <summary>
		/// Does nothing when no trigger sound is set.
		/// </summary>
		protected void PlayActivateSound()
		{
			if (!string.IsNullOrEmpty(triggerSound))
			{
				SoundController.I.PlayOneShot(triggerSound);
			}
		}

		public class TooltipVariables
		{
			public string value;
		}
	}
}
