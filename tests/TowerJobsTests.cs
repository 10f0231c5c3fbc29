// The tower's jobs from the player's taps: upgrading and claiming floors, the floor screen, buying a
// ship, and hiring, assigning and resigning crew, seen in the printed screen, the credits and the
// save state after a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using aldetor.balancing;
using aldetor.crewmember;
using aldetor.example;
using aldetor.game;
using aldetor.game.ui;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.tutorial;
using aldetor.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace aldetor.tests
{
    public class TowerJobsTests : PlayTest
    {
        [Fact]
        public void UpgradingAFloorTakesItsCostAddsTheDockShowsTheBonusesAndStopsAtTheMaxLevel()
        {
            // Without enough credits, the first tap leaves the floor at level 1.
            StartWithShip();
            Tap("upgrade_1");
            Assert.Equal(1, Tower.GetFloor(1).Level);

            // levels 2 to 10 cost 4900
            CurrencyManager.Instance.AddCredits(4950);
            List<string> shown = new List<string>();
            // Nine taps take the floor through levels 2 to 10, so shown[i] is the screen at level
            // i + 2.
            for (int level = 2; level <= 10; level++)
            {
                Tap("upgrade_1");
                shown.Add(Phone.Describe());
            }
            // At level 4 (shown[2]) the second dock is still missing; it appears at level 5
            // (shown[3]).
            Assert.DoesNotContain("ship_1_1", shown[2]);
            Assert.Contains("(ship_1_1)", shown[3]);
            // A +50% bonus is shown at level 8 (shown[6]) and +100% at level 10 (shown[8]).
            Assert.Contains("\"+50%\"", shown[6]);
            Assert.Contains("\"+100%\"", shown[8]);
            Assert.Contains("MaxLevel=\"Max level\"", shown[8]);
            // At the max level the upgrade cost is no longer shown.
            Assert.DoesNotContain("UpgradeCost", shown[8]);
            // A tap at the max level takes nothing, leaving the 50 credits.
            Tap("upgrade_1");
            Assert.Equal(50, CurrencyManager.Instance.Credits);

            Restart();
            Assert.Equal(10, Tower.GetFloor(1).Level);
            Assert.Equal(50, CurrencyManager.Instance.Credits);
            Assert.Contains("Level=\"10\"  (upgrade_1)  (hangar_1)  MaxLevel=\"Max level\"", Phone.Describe());
            // the floor screen at the max level: no increase to a next level
            Tap("hangar_1");
            // The floor screen at the max level shows production and time with no NextProduction
            // part.
            Assert.Contains("Production=\"Production 110\"  Time=\"Time 3 s\"", Phone.Describe());
            // no next unlock: no progress bar, until the part shows a level that has one
            FloorUpgradeUnlockUI unlock = ScreenController.MenuInstance.GetComponentInChildren<FloorUpgradeUnlockUI>();
            // The progress bar is a serialized field on the unlock part, read by reflection.
            GameObject progress = ((Component)GetField(unlock, "ProgressBar")).gameObject;
            Assert.False(progress.activeSelf);
            // Level 1 of Floor_1 has a next unlock at level 5, so the bar is shown again.
            unlock.UpdateUI(1, Resources.Load<FloorBalancing>("balancing/floors/Floor_1"));
            Assert.True(progress.activeSelf);
        }

        [Fact]
        public void HoldingTheUpgradeButtonUpgradesLevelAfterLevelWhileTheCreditsLast()
        {
            StartWithShip();
            // levels 2 to 5 cost 150
            CurrencyManager.Instance.AddCredits(150);
            // The button is held through SetPressed instead of tapped, to drive the repeat
            // upgrade.
            Button upgrade = Phone.Find("upgrade_1");
            upgrade.SetPressed(true);
            EngineLoop.Run(0.4f);
            // Holding for 0.4 s has not yet upgraded the floor.
            Assert.Equal(1, Tower.GetFloor(1).Level);
            EngineLoop.Run(2f);
            upgrade.SetPressed(false);
            // Over two more seconds the hold upgrades to level 5 and stops there, with the 150
            // credits spent to 0.
            Assert.Equal(5, Tower.GetFloor(1).Level);
            Assert.Equal(0, CurrencyManager.Instance.Credits);
        }

        [Fact]
        public void InTheInfoGroupAFloorShowsThatAShipLacksAPilotElseItsIncome()
        {
            StartWithShip();
            // The AB group is written to the statistics and takes effect after the restart.
            TransactionDBManager.Instance.Statistics.meta.SetABGroup("gameplay_v02_info_ui");
            Restart();
            // Without an assigned pilot, the floor shows NoPilot in place of income.
            Assert.Contains("Level=\"1\"  NoPilot=\"A ship has no pilot\"  (upgrade_1)", Phone.Describe());
            TutorialUIManager.Instance.HideUI("info_1");
            Assert.False(UIManager.Instance.IsVisible("info_1"));
            TutorialUIManager.Instance.ShowUI("info_1");
            Assert.True(UIManager.Instance.IsVisible("info_1"));

            // The pilot's two perks are both loot chance.
            TowersTowerCrewMember pilot = member("X", CrewMemberPerkTypes.ExtraLootChance, 0.1f, CrewMemberPerkTypes.ExtraLootChance, 0.1f);
            // Adds the pilot and assigns it on floor 1, the floor whose line is checked below.
            Apply(new AddCrewMemberTransaction_v2("Tower_01", false, pilot), new AssignCrewMemberTransaction("Tower_01", 1, 0, 0, pilot.Id));
            // The 10 credits cover the step to level 2.
            CurrencyManager.Instance.AddCredits(10);
            Tap("upgrade_1");
            Assert.Contains("Level=\"2\"  Income=\"2 /s\"  (upgrade_1)", Phone.Describe());
        }

        [Fact]
        public void ClaimingTheNextFloorTakesItsCostAddsItAndMovesTheConstructionUpUntilTheLast()
        {
            StartWithShip();
            Tap("claim_2");
            // Without credits, the claim tap leaves floor 2 unclaimed.
            Assert.False(Tower.GetFloor(2).IsClaimed);

            CurrencyManager.Instance.AddCredits(60);
            // Printed captures the output of the tap; a claim logs an app event named after the
            // tower and floor.
            Assert.Contains("FB.LogAppEvent(claim_floor_Tower_01_2,", Printed(() => Tap("claim_2")));
            TowersTowerFloor floor = Tower.GetFloor(2);
            // A claimed floor starts at level 1 with research level 10, and the 50 it cost leaves
            // 10 of the 60.
            Assert.True(floor.IsClaimed && floor.Level == 1 && floor.ResearchLevel == 10);
            Assert.Equal(10, CurrencyManager.Instance.Credits);
            string screen = Phone.Describe();
            Assert.Contains("(upgrade_2)", screen);
            // The next claim, floor 3, costs 500.
            Assert.Contains("(claim_3)  Cost=\"Claim for 500\"", screen);

            CurrencyManager.Instance.AddCredits(490);
            Tap("claim_3");
            // The 490 added to the remaining 10 make exactly 500, so the claim leaves 0.
            Assert.Equal(0, CurrencyManager.Instance.Credits);
            // Floor 3 is the last claimable floor, so no claim button is left.
            Assert.DoesNotContain("claim_", Phone.Describe());

            Restart();
            screen = Phone.Describe();
            Assert.Contains("(upgrade_3)", screen);
            Assert.DoesNotContain("Under construction", screen);
        }

        [Fact]
        public void TheFloorScreenShowsTheFloorsStatsItsNextUnlockAndEachShip()
        {
            StartWithShip();
            Tap("ship_1_0");
            Tap("ship_1_0");
            // Two taps on the ship lead to the floor screen, checked through the top screen's
            // name.
            Assert.StartsWith("FloorUpgradeScreen", TopScreen);
            string screen = Phone.Describe();
            // At level 1 the screen lists production 5 with +2 next, the unlock at level 5, the
            // one ship's income and its two crew slots, and the second ship's buy entry.
            foreach (string text in new[] { "Floor=\"Floor 1\"  Level=\"Level 1\"", "Production=\"Production 5\"  NextProduction=\"next level +2\"  Time=\"Time 3 s\"",
                "Level=\"Next unlock at level 5:\"  NewShip=\"a new ship\"", "Income=\"5 credits\"  Duration=\"every 3.0 s\"", "(crew_0_0)", "(crew_0_1)",
                "UnlockLevel=\"Unlocks at level 5\"  (buy_1)  Cost=\"Buy for 100\"" })
            {
                Assert.Contains(text, screen);
            }
        }

        [Fact]
        public void AShipIsBoughtOnlyOnceUnlockedAndAffordableThenItFlies()
        {
            StartWithShip();
            // levels 2 to 5 cost 150
            CurrencyManager.Instance.AddCredits(240);
            Tap("hangar_1");
            Tap("buy_1");
            // At level 1 the second ship is still locked, so buying changes nothing and the floor
            // screen stays on top.
            Assert.StartsWith("FloorUpgradeScreen", TopScreen);
            Tap("CloseButton");
            for (int i = 0; i < 4; i++)
            {
                Tap("upgrade_1");
            }
            Tap("hangar_1");
            Tap("buy_1");
            Assert.StartsWith("FloorUpgradeScreen", TopScreen);
            // The four upgrades to level 5 cost 150 of the 240 credits. The 90 left are short of
            // the 100 price, so the screen stays.
            Assert.Equal(90, CurrencyManager.Instance.Credits);

            CurrencyManager.Instance.AddCredits(10);
            Tap("buy_1");
            Assert.StartsWith("NewShipScreen", TopScreen);
            // With 100 credits the purchase goes through, opens the new-ship screen and spends
            // everything.
            Assert.Equal(0, CurrencyManager.Instance.Credits);
            Assert.True(Tower.GetFloor(1).HasBoughtShip(1));
            Tap("OkButton");
            Tap("CloseButton");
            Tap("ship_1_1");
            // Tapping the bought ship sends it out.
            Assert.Equal(FlyingShipUI.State.FlyOut, ship("ship_1_1").ShipState);
        }

        [Fact]
        public void CrewIsHiredAssignedAndResignedAndACrewedShipFliesByItselfWithItsPerks()
        {
            StartWithShip();
            Tap("hangar_1");
            Tap("crew_0_0");
            Tap("HireButton");
            // Without credits, hiring leaves the list screen on top.
            Assert.StartsWith("CrewMemberListScreen", TopScreen);
            CurrencyManager.Instance.AddCredits(50);
            Tap("HireButton");
            // Reads candidate A from the open roll screen before either is chosen.
            TowersTowerCrewMember a = candidate("characterA");
            Tap("AcceptBButton");
            EngineLoop.Run(1f);
            // The early tap on AcceptB has no effect. After one second, A is accepted, assigned to
            // slot (0, 0), and the 50 credits are spent.
            Tap("AcceptAButton");
            Assert.StartsWith("CrewMemberListScreen", TopScreen);
            Assert.Equal(0, CurrencyManager.Instance.Credits);
            Assert.Equal(a.Id, Tower.GetFloor(1).GetAssignedCrewMember(0, 0));
            Assert.Contains("CrewCount=\"Crew 1\"", Phone.Describe());
            Tap("CloseButton");

            // the second costs 100; B is taken after a reroll through a rewarded ad
            CurrencyManager.Instance.AddCredits(100);
            Tap("crew_0_1");
            double credits = CurrencyManager.Instance.Credits;
            Tap("HireButton");
            // B is read before the reroll; after the reroll it is still the member that AcceptB
            // assigns.
            TowersTowerCrewMember b = candidate("characterB");
            Tap("ClickCatcher");
            Tap("RerollButton");
            EngineLoop.Run(2f);
            Tap("AcceptBButton");
            Assert.Equal(b.Id, Tower.GetFloor(1).GetAssignedCrewMember(0, 1));
            // Exactly 100 credits leave the inventory, so the reroll through the rewarded ad costs
            // none.
            Assert.Equal(credits - 100, TransactionDBManager.Instance.Inventory.currencies.Credits);
            Assert.Equal(1, GetField(TransactionDBManager.Instance.Statistics.ads, "rewardedAds"));

            Tap("ResignButton");
            Assert.Null(Tower.GetFloor(1).GetAssignedCrewMember(0, 1));
            // After the resign, the first member listed is B, and assigning it refills slot (0,
            // 1).
            Tap("member_0_0");
            Tap("AssignButton");
            Assert.Equal(b.Id, Tower.GetFloor(1).GetAssignedCrewMember(0, 1));

            Tap("CloseButton");
            Tap("CloseButton");
            FlyingShipUI flying = ship("ship_1_0");
            float perk = a.GetPerkValue(CrewMemberPerkTypes.Income) + b.GetPerkValue(CrewMemberPerkTypes.Income);
            // Income is the base 5 times one plus both members' income perks, read from the ship's
            // credits field.
            Assert.Equal(5 * (1 + perk), (double)GetField(flying, "credits"), 3);
            perk = a.GetPerkValue(CrewMemberPerkTypes.Duration) + b.GetPerkValue(CrewMemberPerkTypes.Duration);
            // Unload time is the base 3 s scaled by the summed duration perks, never below 2 s.
            // For example, perks of -0.1 and -0.05 give 3 × 0.85 = 2.55 s.
            Assert.Equal(Math.Max(2, 3 * (1 + perk)), (float)GetField(flying, "unloadTime"), 3);
            credits = CurrencyManager.Instance.Credits;
            EngineLoop.Run(10f);
            // Ten seconds without taps earn credits, because the crewed ship flies by itself.
            Assert.True(CurrencyManager.Instance.Credits > credits);

            Restart();
            Assert.Equal(2, Tower.Crew.Count);
            // Both members and their slots survive the restart.
            Assert.Equal(new[] { a.Id, b.Id }, new[] { 0, 1 }.Select(slot => Tower.GetFloor(1).GetAssignedCrewMember(0, slot)));
        }

        [Fact]
        public void ThePickedMemberIsComparedPerkByPerkWithTheOneInTheSlot()
        {
            StartWithShip();
            TowersTowerCrewMember assigned = member("X", CrewMemberPerkTypes.Duration, -0.1f, CrewMemberPerkTypes.ExtraLootChance, 0.1f);
            TowersTowerCrewMember picked = member("Y", CrewMemberPerkTypes.Duration, -0.05f, CrewMemberPerkTypes.Income, 0.3f);
            // X sits in slot (0, 0) and Y is only added, so picking Y compares it with X.
            Apply(new AddCrewMemberTransaction_v2("Tower_01", false, assigned), new AssignCrewMemberTransaction("Tower_01", 1, 0, 0, assigned.Id),
                new AddCrewMemberTransaction_v2("Tower_01", false, picked));
            Tap("hangar_1");
            Tap("crew_0_0");
            Tap("member_0_0");

            // -5% flight time is worse than the slot's -10%, and the slot's loot chance would be lost
            Assert.Contains("Name=\"Y\"  Perk=\"Flight time\"  Value=\"-5%\"  Down=\"worse\"  Perk=\"Income\"  Value=\"+30%\"  Up=\"better\"  "
                + "Perk=\"Double loot chance\"  Value=\"- - -\"  Down=\"lost\"  (AssignButton)", Phone.Describe());
        }

        // ---- helpers

        private static TowersTowerCrewMember member(string _name, CrewMemberPerkTypes _type1, float _value1, CrewMemberPerkTypes _type2, float _value2)
        {
            // Builds a member with exactly the two given perks.
            List<TowersTowerCrewMemberPerk> perks = new List<TowersTowerCrewMemberPerk> { new TowersTowerCrewMemberPerk(_type1, _value1), new TowersTowerCrewMemberPerk(_type2, _value2) };
            return new TowersTowerCrewMember(_name, "human_f", 2, 50, perks);
        }

        private static FlyingShipUI ship(string _id)
        {
            // FindObjectsOfTypeAll also finds inactive ships. Single throws unless exactly one
            // ship has the id.
            return Resources.FindObjectsOfTypeAll<FlyingShipUI>().Single(s => s.InterfaceId == _id);
        }

        /// <summary>
        /// One of the two members that the open roll screen offers.
        /// </summary>
        private static TowersTowerCrewMember candidate(string _field)
        {
            CrewMemberReceivedScreen screen = ScreenController.MenuInstance.GetComponentInChildren<CrewMemberReceivedScreen>();
            // The candidates are fields of the roll screen's config, read by reflection.
            return (TowersTowerCrewMember)GetField(GetField(screen, "config"), _field);
        }
    }
}
