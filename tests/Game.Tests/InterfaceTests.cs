/*
 * Exercises FightViewController's singleton and SelectionGroup's focus rules on objects built
 * directly, with no fight running. The helpers build components on inactive objects so their
 * fields can be set before Unity wakes them. Group fills its button list, and Buttons can also
 * make a separate set for a later replacement.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.UI;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The interface's own classes: the fight view's singleton and the selection groups of buttons.
    public class InterfaceTests
    {
        [Fact]
        public void ASecondFightViewControllerLeavesTheFirstInPlace()
        {
            // Clearing the static instance keeps a controller from an earlier test from counting
            // as the first one.
            FightViewController.I = null;
            var holder = new GameObject("Fight Manager");
            // Unity runs no Awake on an inactive object, so this FightManager never starts.
            holder.SetActive(false);
            FightManager fightManager = holder.AddComponent<FightManager>();

            FightViewController first = Controller(fightManager);
            Controller(fightManager);

            // The second controller's activation must not take over the singleton.
            Assert.Same(first, FightViewController.I);
        }

        private static FightViewController Controller(FightManager fightManager)
        {
            var view = new GameObject("Fight View");
            view.SetActive(false);
            // Activation comes only after fightManager is assigned, so the controller's Awake and
            // OnEnable already see it.
            FightViewController controller = view.AddComponent<FightViewController>();
            controller.fightManager = fightManager;
            view.SetActive(true);
            return controller;
        }

        private static SelectionGroup Group(int count, out Button[] buttons)
        {
            var group = new GameObject("Group").AddComponent<SelectionGroup>();
            buttons = Buttons(group, count);
            group.buttons.AddRange(buttons);
            return group;
        }

        private static Button[] Buttons(SelectionGroup group, int count)
        {
            // Makes one Button per index on the group's object, named "Button 0", "Button 1" and
            // so on.
            return Enumerable.Range(0, count).Select(i => group.gameObject.Add<Button>("Button " + i)).ToArray();
        }

        [Fact]
        public void FirstFocusSelectsWithinTheListWithoutAUsableButtonOrPastItsEnd()
        {
            SelectionGroup group = Group(2, out Button[] buttons);
            // With wrapping off and neither button usable, Focus still settles on index 0.
            group.wrapSelection = false;
            buttons[0].interactable = buttons[1].interactable = false;
            group.Focus();
            Assert.Equal(0, group.selectedIndex);

            group = Group(2, out buttons);
            // An index past the end (5 for two buttons) lands on the last button.
            group.Focus(5);
            Assert.Same(buttons[1], group.selectedButton);
        }

        [Fact]
        public void ReplacingTheListWhileFocusedSelectsAButtonOfTheNewList()
        {
            // An EventSystem must exist so the button selected by the replacement can be read
            // back.
            EventSystem events = new GameObject("Event System").AddComponent<EventSystem>();
            SelectionGroup group = Group(2, out _);
            group.Focus();

            Button[] fresh = Buttons(group, 2);
            group.ReplaceFullList(new List<Selectable>(fresh));

            Assert.Same(fresh[0].gameObject, events.currentSelectedGameObject);
        }

        [Fact]
        public void WrappingPastAnInactiveLastButtonSkipsAFirstButtonThatIsNotInteractable()
        {
            SelectionGroup group = Group(3, out Button[] buttons);
            // Focusing index 2 and then losing focus leaves the last button as the place the next
            // Focus starts from.
            group.Focus(2);
            group.LoseFocus();
            buttons[2].gameObject.SetActive(false);
            buttons[0].interactable = false;

            // Focus starts again from the last button, and wraps around to the first usable one.
            group.Focus();
            Assert.Same(buttons[1], group.selectedButton);
        }
    }
}
