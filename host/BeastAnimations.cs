using System.Linq;
using UnityEngine;

namespace Host
{
    // The beast's animator controller as data, in place of the .controller and .anim assets: for each trigger the
    // brains set, the clip it starts and the animation events on it (the Signal_* receivers in Beast.cs).
    public static class BeastAnimations
    {
        public const string Speed = "Primary Animation Speed";

        public static RuntimeAnimatorController Build()
        {
            RuntimeAnimatorController controller = Common();
            // An attack: the setup pose is held at 1s until the player's turn is over, then the attack lands.
            controller.animationClips.Add(Attack("AttackLeft", "Left"));
            return controller;
        }

        // The clips every beast has: idle, the two intros, the rampage and the stun.
        public static RuntimeAnimatorController Common()
        {
            var controller = new RuntimeAnimatorController();
            controller.parameters.Add(new AnimatorControllerParameter { name = Speed, type = AnimatorControllerParameterType.Float, defaultFloat = 1f });
            controller.animationClips.Add(new AnimationClip { name = "Idle", length = 1f, isLooping = true });
            controller.animationClips.Add(Clip("IntroAmbush", 2.5f, Event(1f, "Signal_TurnSetUp"), Event(2f, "Signal_TurnResolved")));
            controller.animationClips.Add(Clip("IntroUnaware", 2.5f, Event(1f, "Signal_TurnSetUp"), Event(2f, "Signal_TurnResolved")));
            controller.animationClips.Add(Clip("Rampage", 1.5f, Event(1f, "Signal_RampageFinished")));
            controller.animationClips.Add(Clip("Stunned", 1.5f, Event(0.5f, "Signal_StunnedSetup"), Event(1f, "Signal_TurnResolved")));
            return controller;
        }

        // Each trigger that a clip starts is a Trigger parameter of the controller, as in the engine (the debug tool
        // "Play Animation" lists them); called on the beast's prefab once it is built.
        public static void Triggers(RuntimeAnimatorController controller)
        {
            foreach (AnimationClip clip in controller.animationClips.Where(c => c.trigger != null))
            {
                controller.parameters.Add(new AnimatorControllerParameter { name = clip.trigger, type = AnimatorControllerParameterType.Trigger });
            }
        }

        public static AnimationClip Attack(string trigger, string attackName)
        {
            return Clip(trigger, 3f,
                Event(1f, "Signal_TurnSetUp"),
                new AnimationEvent { time = 2f, functionName = "Signal_TriggerAttack", stringParameter = attackName },
                Event(2.5f, "Signal_TurnResolved"));
        }

        public static AnimationEvent Event(float time, string function, string parameter = null)
        {
            return new AnimationEvent { time = time, functionName = function, stringParameter = parameter };
        }

        public static AnimationClip Clip(string trigger, float length, params AnimationEvent[] events)
        {
            var clip = new AnimationClip { name = trigger, trigger = trigger, length = length, next = "Idle", speedParameter = Speed };
            clip.events.AddRange(events);
            return clip;
        }
    }
}
