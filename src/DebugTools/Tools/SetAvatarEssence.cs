/*
 * Sets the avatar's essence from a list, either clearing it or loading a new essence prefab by
 * name.
 */
using UnityEngine.AddressableAssets;
using BeastBreaker.Battle.Essences;
using System.Threading.Tasks;

namespace BeastBreaker.DebugTools.Tools
{
    public class SetAvatarEssence : DebugTool
    {
        public override string name { get => "Set Avatar Essence" ; }
        public override bool isToggle { get => false; }

        public SetAvatarEssence(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            // Index 0 is the clearing option; every other entry must match a prefab name under
            // Assets/Battle/Essences.
            string[] choices = new string[] 
            {
                "None",
                "Explosive",
                "ExplosiveStrong",
                "Acid",
                "AcidStrong",
                "Poison",
                "PoisonStrong"
            };
            viewController.ShowChoicePopup(choices).Then(async choice => 
            {
                if (choice == 0)
                {
                    // Passing null removes the essence without loading anything.
                    FightManager.I.avatar.SetEssence(null);
                }
                else
                {
                    // Instantiates a new copy for each pick, e.g. index 4 loads AcidStrong.prefab
                    // and hands its Essence component to the avatar.
                    Essence essence = (await Addressables.InstantiateAsync($"Assets/Battle/Essences/{choices[choice]}.prefab").Task).GetComponent<Essence>();
                    FightManager.I.avatar.SetEssence(essence);
                }
            });
        }
    }
}
