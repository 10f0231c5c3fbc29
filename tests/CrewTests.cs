// The crew rules: the perks of the crew hired and assigned through the transactions change a ship's
// income, duration and level (ShipHelper), and the drop config gives costs, perks, looks and names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using aldetor.balancing;
using aldetor.crewmember;
using aldetor.game.ui;
using aldetor.ships;
using aldetor.transactions;
using aldetor.transactions.db;
using UnityEngine;
using Xunit;

namespace aldetor.tests
{
    public class CrewTests : GameTest
    {
        /// <summary>
        /// The same id names the TowerBalancing built in makeTower and every crew transaction,
        /// which ties the applied crew state to that balancing.
        /// </summary>
        private const string TowerId = "Tower_01";

        // crew per ship 0, "|" between members, "Type:value" between perks; ship 1 stays without crew
        [Theory]
        [InlineData("", 10, 60, 0)]                                          // no crew: no idle income
        [InlineData("Income:0.5,Duration:-0.25", 15, 45, 15.0 / 45)]
        [InlineData("Income:0.5,Duration:-0.25|BonusLevel:1,Income:0.1", 32, 75, 32.0 / 75)] // level 2: 20 per 100 s
        [InlineData("Duration:-0.95", 10, 4, 10.0 / 4)]                      // not below the fly in + out time
        public void CrewPerksChangeTheirShipsIncomeAndDuration(string _crew, double _income, double _duration, double _perSecond)
        {
            TowerBalancing tower = makeTower();
            StartNewGame();
            // RemoveEmptyEntries makes the empty crew string give zero members, so nothing is
            // added or assigned and the ship keeps its base values.
            string[] members = _crew.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            for (int slot = 0; slot < members.Length; slot++)
            {
                // Each perk is "Type:value". The type is parsed by enum name, so an unknown name
                // throws. The value is parsed with the invariant culture, so "0.5" reads the same
                // whatever the machine's culture.
                List<TowersTowerCrewMemberPerk> perks = members[slot].Split(',').Select(p => p.Split(':'))
                    .Select(p => new TowersTowerCrewMemberPerk((CrewMemberPerkTypes)Enum.Parse(typeof(CrewMemberPerkTypes), p[0]), float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)))
                    .ToList();
                TowersTowerCrewMember member = new TowersTowerCrewMember("Crew " + slot, "human_f", 1, 100, perks);
                // The member is added first, and the assignment then refers to it by member.Id. It
                // is placed in slot number slot, with the same 1 and 0 that ShipHelper is asked
                // about below.
                Apply(new AddCrewMemberTransaction_v2(TowerId, false, member));
                Apply(new AssignCrewMemberTransaction(TowerId, 1, 0, slot, member.Id));
            }

            // Worked numbers: one member with Income 0.5 and Duration -0.25 gives 10 × 1.5 = 15
            // credits and 60 × 0.75 = 45 s. With two members, BonusLevel 1 lifts the ship to level
            // 2 (20 credits, 100 s), the incomes add up to 0.6 (20 × 1.6 = 32) and the duration
            // becomes 100 × 0.75 = 75. Values are compared to 4 decimal places.
            Assert.Equal(_income, ShipHelper.GetShipIncome(tower, 1, 0), 4);
            // With Duration -0.95 the trip would be 60 × 0.05 = 3 s, but the expected 4 is the 1.5
            // s fly-in plus the 2.5 s fly-out clip from makeTower.
            Assert.Equal(_duration, ShipHelper.GetShipDuration(tower, 1, 0), 4);
            Assert.Equal(_perSecond, ShipHelper.GetShipIncomePerSecond(tower, 1, 0), 4);
            // Ship 1 must keep exactly its base level 1 values (10 credits, 60 s, no income per
            // second), so crew on ship 0 does not leak into other ships.
            Assert.Equal(new[] { 10, 60, 0.0 }, new[] { ShipHelper.GetShipIncome(tower, 1, 1), ShipHelper.GetShipDuration(tower, 1, 1), ShipHelper.GetShipIncomePerSecond(tower, 1, 1) });
        }

        [Fact]
        public void DropConfigGivesTheCostByCountAndLooksAndNamesThatMatch()
        {
            CrewMemberDropConfig config = makeDropConfig();
            // the n-th crew member; the last price repeats
            Assert.Equal(new double[] { 100, 250, 1000, 1000 }, new[] { 1, 2, 3, 7 }.Select(n => config.GetCost(n)));

            Assert.Equal(CrewMemberSpecies.Alien, config.GetCharacterById("alien_m").Species);
            // An id that no character has gives null rather than throwing.
            Assert.Null(config.GetCharacterById("nobody"));
            // Over 50 random draws, each character must resolve back to the very same object by
            // its id, and each generated name must come from the name list for that character's
            // species and gender.
            for (int i = 0; i < 50; i++)
            {
                CrewMemberCharacter character = config.GetRandomCharacter();
                Assert.Same(character, config.GetCharacterById(character.Id));
                string name = config.GenerateRandomName(character.Species, character.Gender);
                Assert.Contains(name, character.Species == CrewMemberSpecies.Human ? new[] { "Ann", "Bea" } : new[] { "Zork" });
            }
        }

        [Fact]
        public void DropConfigRollsATierAndItsNumberOfDistinctPerksWithinRange()
        {
            CrewMemberDropConfig config = makeDropConfig();
            // per tier: type -> (min, max)
            var ranges = new Dictionary<int, Dictionary<CrewMemberPerkTypes, float[]>>
            {
                { 1, new Dictionary<CrewMemberPerkTypes, float[]> { { CrewMemberPerkTypes.Income, new[] { 0.05f, 0.1f } }, { CrewMemberPerkTypes.Duration, new[] { -0.1f, -0.05f } } } },
                { 2, new Dictionary<CrewMemberPerkTypes, float[]> { { CrewMemberPerkTypes.Income, new[] { 0.1f, 0.2f } }, { CrewMemberPerkTypes.Duration, new[] { -0.2f, -0.1f } }, { CrewMemberPerkTypes.BonusLevel, new[] { 1f, 2f } } } },
            };
            var tiers = new HashSet<int>();
            for (int i = 0; i < 300; i++)
            {
                int tier;
                // The tier comes back through the out parameter and decides both how many perks
                // there are and which ranges apply.
                List<TowersTowerCrewMemberPerk> perks = config.GenerateRandomPerks(out tier);
                tiers.Add(tier);
                // In the config, tier 1 has perkCount 1 and tier 2 has perkCount 2, so the perk
                // count must equal the tier number.
                Assert.Equal(tier, perks.Count);
                // No perk type may repeat within one roll.
                Assert.Equal(perks.Count, perks.Select(p => p.Type).Distinct().Count());
                foreach (TowersTowerCrewMemberPerk perk in perks)
                {
                    float[] range = ranges[tier][perk.Type];
                    Assert.InRange(perk.Value, range[0], range[1]);
                    // whole percent, or whole levels
                    float shown = perk.Type.isPercentage() ? perk.Value * 100 : perk.Value;
                    // Rounding is compared to 3 decimals because float maths leaves small errors.
                    // For example, 0.07 × 100 can come out as 7.0000005, which still passes, while
                    // 0.075 gives 7.5, which fails.
                    Assert.Equal(Mathf.Round(shown), shown, 3);
                }
            }
            // Both tiers must come up at least once across the 300 rolls.
            Assert.Equal(new[] { 1, 2 }, tiers.OrderBy(t => t));
        }

        // ---- helpers

        /// <summary>
        /// Costs 100, 250, 1000; tier 1 (chance 3) one perk, tier 2 (chance 1) two perks; a human woman
        /// and an alien man with their names.
        /// </summary>
        private static CrewMemberDropConfig makeDropConfig()
        {
            return JsonUtility.FromJson<CrewMemberDropConfig>(@"{
                ""costs"": { ""data"": [100, 250, 1000] },
                ""tiers"": [
                    { ""chance"": 3, ""perkCount"": 1, ""perks"": [ { ""type"": 1, ""min"": 0.05, ""max"": 0.1 }, { ""type"": 3, ""min"": -0.1, ""max"": -0.05 } ] },
                    { ""chance"": 1, ""perkCount"": 2, ""perks"": [ { ""type"": 1, ""min"": 0.1, ""max"": 0.2 }, { ""type"": 3, ""min"": -0.2, ""max"": -0.1 }, { ""type"": 5, ""min"": 1, ""max"": 2 } ] } ],
                ""characters"": [ { ""id"": ""human_f"", ""species"": 0, ""gender"": 1 }, { ""id"": ""alien_m"", ""species"": 1, ""gender"": 0 } ],
                ""names"": [ { ""species"": 0, ""gender"": 1, ""names"": [""Ann"", ""Bea""] }, { ""species"": 1, ""gender"": 0, ""names"": [""Zork""] } ]
            }");
        }

        /// <summary>
        /// One floor: levels 1-3 make 10, 20, 30 credits per 60, 100, 120 s trip; ships 0 and 1 unlock at
        /// level 1; flying in and out takes 4 s.
        /// </summary>
        private static TowerBalancing makeTower()
        {
            FloorBalancing floor = ScriptableObject.CreateInstance<FloorBalancing>();
            // The level list is a private field named "balancing", reached by reflection and
            // filled in place.
            FloorBalancingEntryList levels = (FloorBalancingEntryList)GetField(floor, "balancing");
            double[] times = { 60, 100, 120 };
            for (int i = 0; i < 3; i++)
            {
                FloorBalancingEntry entry = new FloorBalancingEntry();
                // This builds levels 1 to 3 with income 10, 20 and 30 and trip times 60, 100 and
                // 120. The theory's level 2 case depends on the 20 and 100 here.
                entry.Set(0, 10 * (i + 1), times[i], 2);
                levels.Add(entry);
            }
            floor.AddShipUnlock(1, 0);
            floor.AddShipUnlock(1, 0);

            // The fly-in and fly-out clips last 1.5 s and 2.5 s, giving the 4 s minimum duration
            // that the theory expects.
            FlyingShipUI ship = new GameObject("ship").AddComponent<FlyingShipUI>();
            SetField(ship, "FlyInAnim", makeClip(1.5f));
            SetField(ship, "FlyOutAnim", makeClip(2.5f));
            ShipConfig shipConfig = ScriptableObject.CreateInstance<ShipConfig>();
            SetField(shipConfig, "ship", ship);
            // The chain from tower to floor to ship config to ship UI to clips is wired through
            // private fields by name.
            SetField(floor, "ship", shipConfig);

            TowerBalancing tower = ScriptableObject.CreateInstance<TowerBalancing>();
            SetField(tower, "id", TowerId);
            ((FloorList)GetField(tower, "floors")).Add(floor);
            return tower;
        }

        /// <summary>
        /// This writes the private m_Length field by name, so the clip reports the given length.
        /// </summary>
        private static AnimationClip makeClip(float _length)
        {
            AnimationClip clip = new AnimationClip();
            SetField(clip, "m_Length", _length);
            return clip;
        }

    }
}
