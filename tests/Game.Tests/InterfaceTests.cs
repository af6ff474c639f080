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
            FightViewController.I = null;
            var holder = new GameObject("Fight Manager");
            holder.SetActive(false);
            FightManager fightManager = holder.AddComponent<FightManager>();

            FightViewController first = Controller(fightManager);
            Controller(fightManager);

            Assert.Same(first, FightViewController.I);
        }

        private static FightViewController Controller(FightManager fightManager)
        {
            var view = new GameObject("Fight View");
            view.SetActive(false);
            FightViewController controller = view.AddComponent<FightViewController>();
            controller.fightManager = fightManager;
            view.SetActive(true);
            return controller;
        }
    }
}
