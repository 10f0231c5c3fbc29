// The game part's rules: offline earnings, floor balancing, conditions, the tutorial state machine
// and the event bus, through the game's own classes and the transaction database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using aldetor.balancing;
using aldetor.conditions;
using aldetor.game;
using aldetor.statemachine;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.tutorial;
using aldetor.ui;
using aldetor.util;
using UnityEngine;
using Xunit;

namespace aldetor.tests
{
    /// <summary>
    /// Each test builds its state through the same transactions the game applies and then checks
    /// what the balancing, condition, tutorial or event classes compute from it; StartNewGame,
    /// Apply, SetField and GetField come through GameTest.
    /// </summary>
    public class GameRulesTests : GameTest
    {
        /// <summary>
        /// Every transaction here names this tower, and makeTower gives the balancing the same id,
        /// so the simulator's balancing and the database tower describe one tower.
        /// </summary>
        private const string TowerId = "Tower_01";
        /// <summary>
        /// A fixed UTC instant, so leave times, session starts and the simulated absence do not
        /// depend on the clock.
        /// </summary>
        private static readonly DateTime LeaveTime = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Worked numbers for 4 h: the crewed ship starts half way, so its trips end at 30 s, 90 s
        /// and so on, giving 60 trips of 10 credits in the first hour (600) and 120 trips at half
        /// pay in the next two (600). The uncrewed ship also finishes its half trip at 30 s (10),
        /// for 1210 in all. With 30 doubled minutes, the 31 trip ends before 1800 s pay 310 more,
        /// giving 1520.
        /// </summary>
        [Theory]
        [InlineData(4 * 3600, 0, 1210)]   // 1h at x1, 2h at x0.5, the 4th hour earns nothing
        [InlineData(4 * 3600, 30, 1520)]  // the first half hour counts twice
        [InlineData(15, 0, 0)]            // no trip ends
        public void OfflineSimulatorPaysThePhasesAndOnlyCrewedShipsKeepFlying(int _absenceSeconds, int _doubleMinutes, double _credits)
        {
            TowerBalancing tower = makeTower();
            // The argument is the A/B group that the condition tests read back with type 6.
            StartNewGame("gameplay_v02_ref");
            // floor 1 at level 1: 10 credits per 60 s trip; ship 0 has crew, ship 1 has none
            Apply(new BuyShipTransaction(TowerId, 1, 0));
            // A second ship on the same floor, so the two ships differ only in having crew.
            Apply(new BuyShipTransaction(TowerId, 1, 1));
            TowersTowerCrewMember crew = new TowersTowerCrewMember("Ann", "char_1", 1, 0, new List<TowersTowerCrewMemberPerk>());
            Apply(new AddCrewMemberTransaction_v2(TowerId, false, crew));
            // The crew member goes on floor 1's ship 0, the ship the expectations keep flying.
            Apply(new AssignCrewMemberTransaction(TowerId, 1, 0, 0, crew.Id));
            // Both ships are recorded half way through a trip at LeaveTime; the simulator later
            // starts from this suspend state.
            Apply(new LeaveTowerTransaction_v2(TowerId, LeaveTime, new Dictionary<int, float[]> { { 1, new[] { 0.5f, 0.5f } } }));

            // Phases run one after the other: 0 to 1 h at factor 1, then 1 h to 3 h at factor 0.5;
            // no phase covers time after 3 h.
            GlobalOfflineEarningsBalancing earnings = JsonUtility.FromJson<GlobalOfflineEarningsBalancing>(
                "{\"phases\":{\"data\":[{\"phaseTime\":{\"hours\":1},\"phaseFactor\":1},{\"phaseTime\":{\"hours\":2},\"phaseFactor\":0.5}]}}");
            TowerOfflineSimulator simulator = new TowerOfflineSimulator(tower);
            // Phases go to the simulator in the order GetPhases returns them.
            foreach (OfflineEarningsPhase phase in earnings.GetPhases())
            {
                simulator.AddTimeSetting(phase.PhaseTime, phase.PhaseFactor);
            }
            simulator.SetDoubleIncomeDuration(TimeSpan.FromMinutes(_doubleMinutes));
            // Simulates from the suspend state written by the leave transaction up to LeaveTime
            // plus the absence.
            simulator.Simulate(LeaveTime.AddSeconds(_absenceSeconds), TransactionDBManager.Instance.Towers.GetTower(TowerId).SuspendState);

            Assert.True(earnings.IsUnlocked);
            // Compared to 6 decimal places, since the credits are a double built from fractional
            // factors.
            Assert.Equal(_credits, simulator.OfflineCredits, 6);
            // the crewed ship is half way through a trip again; the other waits at its dock
            float[] expected = _absenceSeconds > 60 ? new[] { 0.5f, 0f } : new[] { 0.75f, 0.75f };
            Assert.Equal(expected, simulator.State.GetFloor(1).GetProgress());
        }

        [Fact]
        public void FloorBalancingGivesCostsAndUnlocksByLevel()
        {
            // makeFloor's summary lists the levels, ship unlocks and floor unlocks these numbers
            // come from.
            FloorBalancing floor = makeFloor();

            // Costs are read by 1-based level, so level 1 gives the first entry (0) and level 3
            // gives the third (250).
            Assert.Equal(0, floor.GetUpgradeCost(1));
            Assert.Equal(250, floor.GetUpgradeCost(3));
            Assert.Equal(3, floor.MaxShipCount);
            // ship indices outside the unlock list are clamped to its ends
            Assert.Equal(new double[] { 0, 0, 50, 800, 800 }, new[] { -1, 0, 1, 2, 7 }.Select(floor.GetPurchaseCostForShip));
            // Unlock levels follow the order of the AddShipUnlock calls.
            Assert.Equal(new[] { 1, 1, 3 }, new[] { 0, 1, 2 }.Select(floor.GetUnlockLevelForShip));

            int min, max;
            // From level 1 the next unlock is the bonus at level 2, reported with the range from
            // the current level to the unlock level (1, 2).
            Assert.Equal(FloorUnlockType.Bonus_50, floor.GetNextUnlock(1, out min, out max));
            Assert.Equal((1, 2), (min, max));
            Assert.Equal(FloorUnlockType.New_Ship, floor.GetNextUnlock(2, out min, out max));
            Assert.Equal((2, 3), (min, max));
            // Level 3 holds the last unlock, so nothing is left and None is returned.
            Assert.Equal(FloorUnlockType.None, floor.GetNextUnlock(3, out min, out max));
        }

        // The state: 150 credits, floor 1 at level 3, floor 2 at level 1, 3 ships, 1 crew member, 2 sessions.
        [Theory]
        [InlineData(ConditionType.Credits, NumericComparator.greaterOrEqual, 150, 0, true)]
        [InlineData(ConditionType.Credits, NumericComparator.greater, 150, 0, false)]
        [InlineData(ConditionType.HighestFloor, NumericComparator.equals, 2, 0, true)]
        [InlineData(ConditionType.FloorLevel, NumericComparator.lessOrEqual, 3, 1, true)]
        [InlineData(ConditionType.FloorLevel, NumericComparator.less, 3, 1, false)]
        [InlineData(ConditionType.FloorLevel, NumericComparator.equals, 0, 5, true)]
        [InlineData(ConditionType.ShipsBought, NumericComparator.equals, 3, 0, true)]
        [InlineData(ConditionType.CrewCount, NumericComparator.equals, 1, 0, true)]
        [InlineData(ConditionType.SessionCount, NumericComparator.greater, 1, 0, true)]
        public void NumericConditionsCompareTheGameState(ConditionType _type, NumericComparator _comparator, double _value, int _floorId, bool _holds)
        {
            // Builds the state that the comment above the method describes, in the A/B group
            // gameplay_v02_tutorial.
            makeConditionState();
            // Enums go in as their int values, and the braces are doubled for string.Format.
            // InvariantCulture keeps a dot as the decimal mark on any machine. In the FloorLevel
            // row with floor 5, a floor the state never claims compares as level 0.
            string condition = string.Format(CultureInfo.InvariantCulture, "{{\"type\":{0},\"numericComparator\":{1},\"value\":{2},\"floorId\":{3}}}",
                (int)_type, (int)_comparator, _value, _floorId);

            Assert.Equal(_holds, conditions(condition).Evaluate());
        }

        /// <summary>
        /// An empty list holds. For type 6, comparator 0 holds when the game's A/B group equals the
        /// given group, and comparator 1 turns that around, as the two gameplay_v02_tutorial rows
        /// show.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("{\"type\":6,\"group\":\"gameplay_v02_tutorial\",\"booleanComparator\":0}", true)]
        [InlineData("{\"type\":6,\"group\":\"gameplay_v02_tutorial\",\"booleanComparator\":1}", false)]
        [InlineData("{\"type\":6,\"group\":\"gameplay_v02_ref\",\"booleanComparator\":0}", false)]
        // 150 credits hold, 2 crew members do not
        [InlineData("{\"type\":0,\"numericComparator\":2,\"value\":150},{\"type\":4,\"numericComparator\":2,\"value\":2}", false)]
        public void ConditionListHoldsWhenAllHoldAndKnowsTheABGroup(string _conditions, bool _holds)
        {
            // The state starts a new game in group gameplay_v02_tutorial, which the group rows
            // compare against.
            makeConditionState();

            Assert.Equal(_holds, conditions(_conditions).Evaluate());
        }

        [Fact]
        public void TutorialJumpsBackToItsLabelWhileTheConditionHolds()
        {
            LabelCmd label = new LabelCmd();
            SetField(label, "name", "again");
            WaitForButtonCmd waitForTap = new WaitForButtonCmd();
            SetField(waitForTap, "interfaceId", "next");
            JumpCmd jump = new JumpCmd();
            SetField(jump, "name", "again");
            // With the steps below, the jump is taken while the credits are under 100 and skipped
            // once they reach 100.
            SetField(jump, "conditions", conditions("{\"type\":0,\"numericComparator\":0,\"value\":100}"));
            TrackEventCmd track = new TrackEventCmd();
            SetField(track, "eventName", "tutorial_loop_left");
            // the last entry was added without its data yet: it is left out
            TutorialConfig config = makeTutorial(label, waitForTap, jump, track, null);

            Assert.True(config.Evaluate());
            Assert.Equal(4, config.Commands.Count);
            StateMachine machine = new StateMachine(config.Commands);
            // The label completes at once and the machine stops on the wait command at index 1.
            machine.Update();
            Assert.Equal(1, machine.CommandIndex);

            // fewer than 100 credits: back to the label, waiting for the next tap
            UIManager.Instance.NotifyButtonClicked("next");
            // The tap ends the wait, and the jump's condition holds at 0 credits. The machine goes
            // back to the label and passes it, so it waits again at index 1 within this one
            // update.
            machine.Update();
            Assert.Equal(1, machine.CommandIndex);
            Assert.False(machine.IsFinished);

            // At 100 credits the jump's condition no longer holds.
            CurrencyManager.Instance.AddCredits(100);
            UIManager.Instance.NotifyButtonClicked("next");
            // The jump falls through to the tracking command, which ends the list, so the machine
            // finishes in this update.
            machine.Update();
            Assert.True(machine.IsFinished);
        }

        [Fact]
        public void EachButtonThatRegisteredIsReportedWhenItLeaves()
        {
            List<string> left = new List<string>();
            UIManager.Instance.ButtonUnregistered += (_button) => left.Add(_button.InterfaceId);
            // The button gets no interface id, so it registers under the empty string.
            SimpleButton button = new GameObject("Button").AddComponent<SimpleButton>();
            Assert.True(UIManager.Instance.IsRegistered(""));

            // Unity destroys objects at the end of the frame, so the unregister event comes only
            // after EngineLoop.Frame.
            UnityEngine.Object.Destroy(button.gameObject);
            EngineLoop.Frame();
            Assert.Equal(new[] { "" }, left);
        }

        [Fact]
        public void EventBusDeliversByTypeAndListenersMayLeaveWhileNotified()
        {
            EventBus bus = new EventBus();
            List<string> received = new List<string>();
            Action<object> onUpgrade = (_msg) => received.Add("upgrade " + ((FloorUpgradeMessage)_msg).floorId);
            Action<object> onClaimLate = (_msg) => received.Add("claim late");
            Action<object> onClaim = null;
            onClaim = (_msg) =>
            {
                received.Add("claim " + ((FloorClaimMessage)_msg).floorId);
                // During the first claim, this listener removes itself and the other claim
                // listener. onClaimLate, though added for the same type, is not called, so a
                // removal during Notify also skips listeners not yet reached.
                bus.RemoveListener(onClaim);
                bus.RemoveListener(onClaimLate);
            };
            bus.AddListener<FloorClaimMessage>(onClaim);
            bus.AddListener<FloorClaimMessage>(onClaimLate);
            bus.AddListener<FloorUpgradeMessage>(onUpgrade);

            bus.Notify(new FloorClaimMessage { floorId = 2 });
            // Both claim listeners are gone by now, so this notify adds nothing.
            bus.Notify(new FloorClaimMessage { floorId = 3 });
            // No listener is registered for this type, and the claim and upgrade listeners do not
            // receive it.
            bus.Notify(new FloorResearchMessage { floorId = 2 });
            bus.Notify(new FloorUpgradeMessage { floorId = 4 });
            bus.RemoveListener(onUpgrade);
            // Removed before this notify, so "upgrade 5" never appears.
            bus.Notify(new FloorUpgradeMessage { floorId = 5 });

            Assert.Equal(new[] { "claim 2", "upgrade 4" }, received);
        }

        // ---- helpers

        private static void makeConditionState()
        {
            StartNewGame("gameplay_v02_tutorial");
            CurrencyManager.Instance.AddCredits(150);
            UpgradeFloorTransaction upgrade = new UpgradeFloorTransaction(TowerId, 1, 3);
            // The state keeps 150 credits, which the Credits rows depend on.
            upgrade.SetCost(0, 150, LeaveTime);
            Apply(upgrade);
            // Floor 2 becomes the highest floor, at level 1.
            Apply(new ClaimFloorTransaction(TowerId, 2));
            // One ship on floor 1 and two on floor 2 give the 3 ships bought.
            Apply(new BuyShipTransaction(TowerId, 1, 0));
            Apply(new BuyShipTransaction(TowerId, 2, 0));
            Apply(new BuyShipTransaction(TowerId, 2, 1));
            Apply(new AddCrewMemberTransaction_v2(TowerId, false, new TowersTowerCrewMember("Ann", "char_1", 1, 0, new List<TowersTowerCrewMemberPerk>())));
            // Two session starts an hour apart give the session count of 2.
            Apply(new SessionStartTransaction(LeaveTime));
            Apply(new SessionStartTransaction(LeaveTime.AddHours(1)));
        }

        private static ConditionList conditions(string _entries)
        {
            // Wraps comma-separated entries in one JSON array, so an empty string yields a list
            // with no conditions.
            return JsonUtility.FromJson<ConditionList>("{\"conditions\":[" + _entries + "]}");
        }

        /// <summary>
        /// A tutorial asset as the balancing gives it: each command a base64 blob made by CommandUtil.
        /// </summary>
        private static TutorialConfig makeTutorial(params ICommand[] _commands)
        {
            List<string> entries = new List<string>();
            foreach (ICommand command in _commands)
            {
                List<UnityEngine.Object> objects;
                // A null command becomes an entry with no data; the objects that serializing
                // returns are not used.
                entries.Add(command == null ? "{}" : "{\"data\":\"" + CommandUtil.SerializeCommandBase64(command, out objects) + "\"}");
            }
            TutorialConfig config = ScriptableObject.CreateInstance<TutorialConfig>();
            // The command list is set on the private field, as the serialized asset would hold it.
            SetField(config, "commands", JsonUtility.FromJson<CommandList>("{\"commands\":[" + string.Join(",", entries) + "]}"));
            return config;
        }

        /// <summary>
        /// One floor: levels 1-3 cost 0, 100, 250 and make 10, 20, 30 credits per 60 s trip with 2, 2, 3
        /// ships; ships unlock at levels 1, 1, 3 for 0, 50, 800; bonus at level 2, new ship at level 3.
        /// </summary>
        private static FloorBalancing makeFloor()
        {
            FloorBalancing floor = ScriptableObject.CreateInstance<FloorBalancing>();
            // Entries are added to the list the floor already holds, not to a copy.
            FloorBalancingEntryList levels = (FloorBalancingEntryList)GetField(floor, "balancing");
            double[] costs = { 0, 100, 250 };
            int[] ships = { 2, 2, 3 };
            for (int i = 0; i < 3; i++)
            {
                FloorBalancingEntry entry = new FloorBalancingEntry();
                // The credits for levels 1 to 3 come out as 10, 20 and 30 per 60 s trip.
                entry.Set(costs[i], 10 * (i + 1), 60, ships[i]);
                levels.Add(entry);
            }
            // Ship unlocks are added in ship index order, as levels and purchase costs.
            floor.AddShipUnlock(1, 0);
            floor.AddShipUnlock(1, 50);
            floor.AddShipUnlock(3, 800);
            FloorUnlockList unlocks = (FloorUnlockList)GetField(floor, "unlocks");
            FloorUnlockEntry bonus = new FloorUnlockEntry();
            bonus.Set(2, FloorUnlockType.Bonus_50);
            unlocks.Add(bonus);
            FloorUnlockEntry newShip = new FloorUnlockEntry();
            newShip.Set(3, FloorUnlockType.New_Ship);
            unlocks.Add(newShip);
            return floor;
        }

        private static TowerBalancing makeTower()
        {
            TowerBalancing tower = ScriptableObject.CreateInstance<TowerBalancing>();
            SetField(tower, "id", TowerId);
            // The tower's top floor level equals the three levels makeFloor defines.
            SetField(tower, "maxFloorLevel", 3);
            ((FloorList)GetField(tower, "floors")).Add(makeFloor());
            return tower;
        }

    }
}
