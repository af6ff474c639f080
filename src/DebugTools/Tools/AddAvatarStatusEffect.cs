/*
 * Asks for a status effect name, then an amount, and applies a newly loaded effect of that name to
 * the avatar.
 */
using UnityEngine.AddressableAssets;
using BeastBreaker.Player.StatusEffects;
using System.Threading.Tasks;

namespace BeastBreaker.DebugTools.Tools
{
    public class AddAvatarStatusEffect : DebugTool
    {
        public override string name { get => "Add Avatar Status Effect" ; }
        public override bool isToggle { get => false; }

        public AddAvatarStatusEffect(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            // Each entry is placed straight into the prefab address, so it must match a file name
            // under Assets/Battle/PlayerStatusEffects.
            string[] choices = new string[] 
            {
                "Concentration",
                "Hardened",
                "IncreaseHaste",
                "IncreaseLaunch",
                "IncreaseStrength",
                "Vigor",
                "Invulnerable",
                "Parry",
                "Protection",
                "Retaliate",
                "Riposte",
                "Toxin",
                "Sluggish",
                "Stymied",
                "Sapped",
                "Dazed"
            };
            // The value popup opens only after a choice is made, and the returned index selects
            // from choices.
            viewController.ShowChoicePopup(choices).Then(async choice => 
            {
                viewController.ShowValuePopup().Then(async value =>
                {
                    // Instantiates a new copy of the prefab on every use and takes its
                    // StatusEffect component, e.g. index 0 with value 3 loads Concentration.prefab
                    // and adds it with 3.
                    StatusEffect effect = (await Addressables.InstantiateAsync($"Assets/Battle/PlayerStatusEffects/{choices[choice]}.prefab").Task).GetComponent<StatusEffect>();
                    FightManager.I.avatar.AddStatusEffect(effect, value);
                });
            });
        }
    }
}
