using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Player.Weapons;
using Galnefen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

namespace Host
{
    // The player's hands: one command a line, fed to the game only through the stand-in input.
    //   ability N      press "Battle/Ability Hotkey N" once the player can choose
    //   aim X Y        point the mouse at world point (X, Y) from now on
    //   fire           press "Battle/Use Ability" once an ability is selected
    //   end            press "Battle/End Turn" once the player can choose
    //   press ACTION   press any named action (the rest of the line);   confirm / cancel   press that button
    //   click BUTTON   the EventSystem delivers a click to the shown button of that name (the rest of the line; a
    //                  weapon's button on the equipped weapon's view)
    //   hover NAME     the EventSystem delivers a pointer-enter to the shown object of that name (e.g. a tooltip)
    //   unhover NAME   the EventSystem delivers a pointer-exit to it (the tooltip closes)
    //   set VALUE ACTION   give a named action a value (the rest of the line), e.g. a popup's answer
    //   confirm-all    press confirm every second from now on (through the scoring screen)
    //   wait SECONDS   let game time pass;   wait-end   wait until the fight is over
    public class PlayScript
    {
        private readonly Queue<string> lines = new Queue<string>();
        private readonly TextWriter output;
        private string current;
        private float waitUntil = -1f;
        private Vector2? aimTarget;

        public PlayScript(TextReader reader, TextWriter output)
        {
            this.output = output;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0 && !line.StartsWith("#"))
                {
                    lines.Enqueue(line);
                }
            }
        }

        private static WeaponViewController weapon => FightManager.I != null && FightManager.I.avatar != null ? FightManager.I.avatar.weapon : null;

        private static bool canChoose => weapon != null && (bool)weapon.Get("canUseAbilities") && !weapon.isResolvingAbility && !weapon.isAbilitySelected;

        // Called before each frame.
        public void Feed()
        {
            if (aimTarget.HasValue && WorldCamera.I != null)
            {
                Mouse.current.position.value = WorldCamera.I.GetScreenPos(aimTarget.Value);
            }
            if (current == null)
            {
                if (lines.Count == 0)
                {
                    return;
                }
                current = lines.Dequeue();
                waitUntil = -1f;
            }
            if (TryRun(current.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                output.WriteLine($"> {current}");
                current = null;
            }
        }

        // Every weapon's view is in the scene; only the equipped weapon's is shown.
        private static bool Shown(GameObject go)
        {
            WeaponViewController view = go.GetComponentInParent<WeaponViewController>();
            return view == null || view == weapon;
        }

        private bool TryRun(string[] words)
        {
            GalnefenInput input = GalnefenInput.I;
            string name = string.Join(" ", words, 1, words.Length - 1);
            switch (words[0])
            {
                case "ability":
                    if (!canChoose) return false;
                    input.TriggerForOneFrame("Battle/Ability Hotkey " + words[1]);
                    return true;
                case "aim":
                    aimTarget = new Vector2(Number(words[1]), Number(words[2]));
                    return true;
                case "fire":
                    if (weapon == null || !weapon.isAbilitySelected) return false;
                    input.TriggerForOneFrame("Battle/Use Ability");
                    return true;
                case "end":
                    if (!canChoose) return false;
                    input.TriggerForOneFrame("Battle/End Turn");
                    return true;
                case "press":
                    input.TriggerForOneFrame(name);
                    return true;
                case "click":
                    ToggleButton button = Object.FindObjectsOfType<ToggleButton>().FirstOrDefault(b => b.name == name && b.isActiveAndEnabled && Shown(b.gameObject));
                    if (button == null) return false;
                    button.Confirm();
                    return true;
                case "hover":
                    GameObject hovered = Object.FindObjectsOfType<GameObject>()
                        .FirstOrDefault(g => g.name == name && g.GetComponent<IPointerEnterHandler>() != null && Shown(g));
                    if (hovered == null) return false;
                    foreach (IPointerEnterHandler handler in hovered.GetComponents<IPointerEnterHandler>())
                    {
                        handler.OnPointerEnter(new PointerEventData(EventSystem.current));
                    }
                    return true;
                case "unhover":
                    GameObject left = Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name && g.GetComponent<IPointerExitHandler>() != null && Shown(g));
                    if (left == null) return false;
                    foreach (IPointerExitHandler handler in left.GetComponents<IPointerExitHandler>())
                    {
                        handler.OnPointerExit(new PointerEventData(EventSystem.current));
                    }
                    return true;
                case "set":
                    input.SetValue(string.Join(" ", words, 2, words.Length - 2), Number(words[1]));
                    return true;
                case "confirm":
                    input.PressButtonForOneFrame(GalnefenInput.ButtonKind.Confirm);
                    return true;
                case "confirm-all":
                    if (waitUntil < 0f) waitUntil = Time.time;
                    if (Time.time >= waitUntil)
                    {
                        input.PressButtonForOneFrame(GalnefenInput.ButtonKind.Confirm);
                        waitUntil = Time.time + 1f;
                    }
                    return false;
                case "cancel":
                    input.PressButtonForOneFrame(GalnefenInput.ButtonKind.Cancel);
                    return true;
                case "wait-end":
                    return FightManager.I != null && FightManager.I.isFightOver;
                case "wait":
                    if (waitUntil < 0f) waitUntil = Time.time + Number(words[1]);
                    return Time.time >= waitUntil;
                default:
                    throw new InvalidDataException("Unknown play script command: " + string.Join(" ", words));
            }
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    }
}
