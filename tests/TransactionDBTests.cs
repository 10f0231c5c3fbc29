// The save state through the real TransactionDBManager: apply, restart, recovery from the backup
// file, the acknowledged DB or the log, and the tower rules (boosts, crew, suspend state).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using aldetor.crewmember;
using aldetor.transactions;
using aldetor.transactions.db;
using Xunit;

namespace aldetor.tests
{
    /// <summary>
    /// Every test shares the manager singletons through GameTest, and each later StartGame() call
    /// stands for a restart. The first call in a test gets an empty save, and a later call gets the
    /// state written to the files under DataPath.
    /// </summary>
    public class TransactionDBTests : GameTest
    {
        private const string Tower = "Tower_01";
        /// <summary>
        /// A fixed UTC instant keeps costs, leave times and boost windows exactly comparable across
        /// restarts and JSON round trips.
        /// </summary>
        private static readonly DateTime Now = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The save files live under DataPath: livea.db/liveb.db for the live DB,
        /// acknowledgeda.db/acknowledgedb.db for the acknowledged DB, and transactions.dat for the
        /// log.
        /// </summary>
        private string file(string _name) => Path.Combine(DataPath, _name);

        /// <summary>
        /// Flattens the checked state into one pipe-joined string, so a whole save compares in a
        /// single assertion. The order is: latest live transaction, credits, floor 1 claimed, floor
        /// 1 level, floor 1 ships 0 and 1 bought, floor 2 claimed, floor 2 level, floor 2 research
        /// level, session count, play time in seconds, and AB group.
        /// </summary>
        private static string describe(TransactionDBManager _db)
        {
            TowersTower tower = _db.Towers.GetTower(Tower);
            TowersTowerFloor f1 = tower.GetFloor(1), f2 = tower.GetFloor(2);
            return string.Join("|", _db.LatestLiveTransaction, _db.Inventory.currencies.Credits, f1.IsClaimed, f1.Level,
                f1.HasBoughtShip(0), f1.HasBoughtShip(1), f2.IsClaimed, f2.Level, f2.ResearchLevel,
                _db.Statistics.sessions.Count, _db.Statistics.sessions.PlayTime.TotalSeconds, _db.Statistics.meta.ABGroup);
        }

        /// <summary>
        /// Expected after playShortGame. There are seven live transactions: init plus six. Credits
        /// are 45, taken from the session end. Floor 1 is at level 2 with ship 0 bought, floor 2 is
        /// claimed at level 1 with research 10, and there is one 30-second session.
        /// </summary>
        private const string PlayedState = "7|45|True|2|True|False|True|1|10|1|30|gameplay_v02_ref";

        // a fresh DB takes a short game: init, upgrade, buy ship, research + claim floor 2, a session
        private static void playShortGame()
        {
            // A save with no files starts at version 0, with nothing applied.
            TransactionDBManager db = StartGame();
            Assert.Equal(0UL, db.LatestLiveTransaction);
            var init = new InitGameTransaction();
            init.SetABGroup("gameplay_v02_ref");
            Apply(init);
            // Init alone moves the version to 1 and leaves floor 1 already claimed at level 1.
            Assert.Equal("1|0|True|1|False|False|False|0|0|0|0|gameplay_v02_ref", describe(db));

            var upgrade = new UpgradeFloorTransaction(Tower, 1, 2);
            // The middle argument is the credit balance after the step, not a cost to subtract.
            // The balances are 90 after the upgrade, still 90 after the free ship, and 40 after
            // research (90 - 50). The truncated-log test reads that 40 back.
            upgrade.SetCost(10, 90, Now);
            var buy = new BuyShipTransaction(Tower, 1, 0);
            buy.SetCost(0, 90, Now);
            var research = new ResearchFloorTransaction(Tower, 2, 10);
            research.SetCost(50, 40, Now);
            Apply(upgrade, buy, research, new ClaimFloorTransaction(Tower, 2), new SessionStartTransaction(Now),
                new SessionEndTransaction(Now.AddSeconds(30), TimeSpan.FromSeconds(30), 45));
            // Credentials go into the DB files rather than the log, so a save rebuilt from the log
            // alone loses them (see the recovery theory).
            db.StoreUserCredentials("user-1", "secret");
            Assert.Equal(PlayedState, describe(db));
        }

        [Fact]
        public void NewGame_IsKeptOverARestart()
        {
            // playShortGame leaves its DB on disk; the StartGame below reads it back in place of
            // the in-memory state.
            playShortGame();
            TransactionDBManager again = StartGame();
            Assert.Equal(PlayedState, describe(again));
            Assert.Equal("user-1", again.User.UserID);
            Assert.Equal("secret", again.User.Password);

            // the next transaction continues the version sequence of the log
            Apply(new SessionStartTransaction(Now.AddHours(1)));
            // The log held versions 0 to 6. The new session start is stored as version 7 and
            // raises the live count to 8, with no gap or repeat.
            Assert.Equal(8UL, again.LatestLiveTransaction);
            Assert.Equal(Enumerable.Range(0, 8).Select(i => (ulong)i), TransactionManager.Instance.GetTransactions(0, 100).Select(t => t.DBVersion));
        }

        [Theory]
        [InlineData(true, true, "livea.db")]                                       // damaged: the b file
        [InlineData(false, true, "livea.db", "liveb.db")]                          // gone: the acknowledged DB + log
        [InlineData(false, false, "livea.db", "liveb.db", "acknowledgeda.db", "acknowledgedb.db")] // the log only
        public void LostLiveDB_ComesBackFromTheOtherFileOrTheLog(bool _damage, bool _keepsCredentials, params string[] _files)
        {
            // Each case first writes a full save, then damages or removes only the files listed
            // for that case.
            playShortGame();
            foreach (string name in _files)
            {
                if (_damage)
                {
                    byte[] bytes = File.ReadAllBytes(file(name));
                    // XOR with 0xff inverts all eight bits, so the middle byte differs from its
                    // old value whatever it was.
                    bytes[bytes.Length / 2] ^= 0xff;
                    File.WriteAllBytes(file(name), bytes);
                }
                else
                    File.Delete(file(name));
            }

            // All three cases must end in exactly the same state: from liveb.db when livea.db is
            // damaged, from the acknowledged DB plus log when both live files are gone, and from
            // the log alone when every DB file is gone.
            Assert.Equal(PlayedState, describe(StartGame()));
            // Only the last case, with no DB file left, loses the stored user ID and password.
            Assert.Equal(_keepsCredentials, TransactionDBManager.Instance.User.HasCredentials);

            // a replayed DB was saved: it no longer needs the log
            File.Delete(file("transactions.dat"));
            Assert.Equal(PlayedState, describe(StartGame()));
        }

        [Fact]
        public void DamagedLastLogEntry_IsDroppedAndTheRestReplayed()
        {
            playShortGame();
            // With every DB file gone, the log is the only source of state.
            foreach (string name in new[] { "livea.db", "liveb.db", "acknowledgeda.db", "acknowledgedb.db" })
                File.Delete(file(name));
            using (FileStream log = File.Open(file("transactions.dat"), FileMode.Open))
                log.SetLength(log.Length - 5);

            TransactionDBManager db = StartGame();
            // Six entries survive (versions 0 to 5), so the live count is 6, and credits are the
            // research balance of 40.
            Assert.Equal(6UL, db.LatestLiveTransaction);
            Assert.Equal(40.0, db.Inventory.currencies.Credits);      // the session end (balance 45) is lost
            // The log is repaired to its six valid entries, so a new transaction lands right after
            // them as the seventh.
            Assert.Equal(6, TransactionManager.Instance.GetTransactions(0, 100).Count);
            Apply(new SessionStartTransaction(Now));
            Assert.Equal(7, TransactionManager.Instance.GetTransactions(0, 100).Count);
        }

        [Fact]
        public void StaleTransaction_IsIgnored_AndAcknowledgedDBFollowsOnlyAcks()
        {
            // A bare TransactionDB at version 0 accepts only the transaction whose version matches
            // its own. ApplyTransaction returns false for version 3 and leaves floor 1 at level 0.
            var plain = new TransactionDB();
            var stale = new UpgradeFloorTransaction(Tower, 1, 5);
            stale.SetDBVersion(3);
            Assert.False(plain.ApplyTransaction(stale));
            Assert.Equal(0, plain.Towers.GetTower(Tower).GetFloor(1).Level);

            playShortGame();
            TransactionDBManager db = TransactionDBManager.Instance;
            // The short game acknowledges nothing: only the live DB moves.
            Assert.Equal(0UL, db.LatestAckTransaction);
            // With seven transactions in the log, the acknowledged DB can be brought up to 7 but
            // not to 8.
            Assert.True(db.CanReapplyAcknowledgedDB(7));
            Assert.False(db.CanReapplyAcknowledgedDB(8));

            // Acknowledging up to 3 moves only the acknowledged DB. The live count stays 7, and
            // the new ack count survives a restart.
            db.ApplyAckTransactions(3);
            Assert.Equal(3UL, db.LatestAckTransaction);
            Assert.Equal(7UL, db.LatestLiveTransaction);
            Assert.Equal(3UL, StartGame().LatestAckTransaction);

            // the log lost the transaction 3 that the acknowledged DB needs next
            TransactionManager.Instance.DeleteTransaction(4);
            // With an entry missing, neither the check nor the apply will skip over the gap, so
            // the ack count stays at 3.
            Assert.False(TransactionDBManager.Instance.CanReapplyAcknowledgedDB(5));
            TransactionDBManager.Instance.ApplyAckTransactions(5);
            Assert.Equal(3UL, TransactionDBManager.Instance.LatestAckTransaction);
        }

        [Fact]
        public void Boost_ExtendsAndReducesWithoutCountingTwice_AndExpires()
        {
            StartGame();
            var type = TowersTowerBoosts.TowerBoostType.DoubleIncome;
            // One hour from Now plus a 30-minute extension puts the end at Now + 90 minutes.
            Apply(new AddTowerBoostTransaction(Tower, type, Now, TimeSpan.FromHours(1)),
                new ExtendTowerBoostTransaction(Tower, type, TimeSpan.FromMinutes(30)));
            TowersTowerBoosts.TowerBoostEntry boost = TransactionDBManager.Instance.Towers.GetTower(Tower).Boosts.GetBoost(type);
            Assert.Equal(Now.AddMinutes(90), boost.EndTime);

            // entering the tower twice takes off only the time since the last entry
            foreach (DateTime enter in new[] { Now.AddMinutes(10), Now.AddMinutes(25) })
            {
                // The reduction is the time since the boost's current StartTime, and it moves
                // StartTime forward while EndTime stays. At Now + 10 it takes off 10 minutes. At
                // Now + 25 it takes off only 15 more, because StartTime is already Now + 10.
                Apply(new ReduceTowerBoostTransaction(Tower, type, enter.Subtract(boost.StartTime)));
                Assert.Equal(enter, boost.StartTime);
                Assert.Equal(Now.AddMinutes(90), boost.EndTime);
            }
            Assert.True(boost.IsActive(Now.AddMinutes(89)));
            // EndTime is exclusive: the boost is active at minute 89 but not at minute 90.
            Assert.False(boost.IsActive(Now.AddMinutes(90)));

            // The moved StartTime and the unchanged EndTime are both kept over a restart.
            boost = StartGame().Towers.GetTower(Tower).Boosts.GetBoost(type);
            Assert.Equal(Now.AddMinutes(25), boost.StartTime);
            Assert.Equal(Now.AddMinutes(90), boost.EndTime);
            Apply(new RemoveTowerBoostTransaction(Tower, type));
            // After removal, GetBoost returns null rather than an expired entry.
            Assert.Null(StartGame().Towers.GetTower(Tower).Boosts.GetBoost(type));
        }

        [Fact]
        public void Crew_AndSuspendState_FollowTheirTransactions()
        {
            StartGame();
            var ann = new TowersTowerCrewMember("Ann", "char_1", 2, 100, new List<TowersTowerCrewMemberPerk> {
                new TowersTowerCrewMemberPerk(CrewMemberPerkTypes.Income, 0.1f), new TowersTowerCrewMemberPerk(CrewMemberPerkTypes.Duration, -0.2f) });
            var bob = new TowersTowerCrewMember("Bob", "char_2", 2, 200, new List<TowersTowerCrewMemberPerk> {
                new TowersTowerCrewMemberPerk(CrewMemberPerkTypes.Income, 0.25f) });
            Assert.NotEqual(ann.Id, bob.Id);
            Assert.True(ann.GetPerkSortValue() > bob.GetPerkSortValue());   // a shorter duration counts as a gain
            var hireAnn = new AddCrewMemberTransaction_v2(Tower, true, ann);
            // As with the other costs, this sets the resulting balance: 900 after Ann. Bob's step
            // then sets 700, and the restart reads back 700.
            hireAnn.SetCreditsBalance(900, Now);
            var hireBob = new AddCrewMemberTransaction_v2(Tower, false, bob);
            hireBob.SetCreditsBalance(700, Now);
            // The assignment targets floor 1 and the pair (0, 1) that GetAssignedCrewMember reads
            // back below; it is applied after both hires.
            Apply(hireAnn, hireBob, new AssignCrewMemberTransaction(Tower, 1, 0, 1, ann.Id));

            // Only floor 1 gets progress values; floors without an entry have no progress stored.
            var leave = new LeaveTowerTransaction_v2(Tower, Now, new Dictionary<int, float[]> { { 1, new[] { 0.5f, 0.25f } } });
            Apply(leave);

            TransactionDBManager db = StartGame();
            TowersTower tower = db.Towers.GetTower(Tower);
            TowersTowerFloor floor = tower.GetFloor(1);
            Assert.Equal(2, tower.Crew.Count);
            Assert.Equal(700.0, db.Inventory.currencies.Credits);
            TowersTowerCrewMember stored = tower.Crew.GetById(ann.Id);
            // Tier, cost (read as a double) and perks survive the restart. A perk the member never
            // had, BonusLevel here, reads as 0.
            Assert.Equal(new object[] { "Ann", "char_1", 2, 100.0, -0.2f, 0f }, new object[] { stored.Name, stored.CharacterId, stored.Tier,
                stored.PurchaseCost, stored.GetPerkValue(CrewMemberPerkTypes.Duration), stored.GetPerkValue(CrewMemberPerkTypes.BonusLevel) });
            Assert.Equal(ann.Id, floor.GetAssignedCrewMember(0, 1));
            Assert.Null(floor.GetAssignedCrewMember(0, 0));
            Assert.True(floor.HasAssignedCrewMember(0));
            Assert.False(floor.HasAssignedCrewMember(1));
            Assert.Equal(new[] { ann.Id }, floor.GetAssignedCrewMembers(0));
            // Bob was hired but never assigned, so he is the only unassigned member.
            Assert.Equal(new[] { bob.Id }, tower.GetUnassignedCrewMembers().Select(m => m.Id));

            TowersTowerSuspendState suspend = tower.SuspendState;
            Assert.True(suspend.PendingIdleReward);
            Assert.Equal(Now, suspend.LeaveTime);
            Assert.Equal(new[] { 0.5f, 0.25f }, suspend.GetFloor(1).GetProgress());
            // Floor 2 had no entry in the leave's dictionary, so its progress is an empty array
            // rather than null.
            Assert.Empty(suspend.GetFloor(2).GetProgress());

            var enter = new EnterTowerTransaction_v2(Tower, 1234, Now.AddHours(2));
            // As with the costs, the enter transaction's balance, 1234, becomes the credits after
            // it is applied.
            enter.SetOfflineData(534, TimeSpan.FromHours(2), false);
            Apply(enter, new ResignCrewMemberTransaction(Tower, 1, 0, 1),
                new LeaveTowerTransaction(Tower, Now.AddHours(3), new Dictionary<int, float[]>()));
            Assert.Equal(1234.0, db.Inventory.currencies.Credits);
            Assert.Null(floor.GetAssignedCrewMember(0, 1));
            // Resigning Ann frees her place, so both hired members are unassigned again.
            Assert.Equal(2, tower.GetUnassignedCrewMembers().Count);
            Assert.Equal(Now.AddHours(3), suspend.LeaveTime);      // the old v1 leave sets the same time
        }

        [Fact]
        public void EveryTransactionType_SurvivesItsJsonRoundTrip()
        {
            TransactionDBSetup.Setup();
            var crew = new TowersTowerCrewMember("Ann", "char_1", 3, 100, new List<TowersTowerCrewMemberPerk> {
                new TowersTowerCrewMemberPerk(CrewMemberPerkTypes.ExtraLootChance, 0.5f) });
            var progress = new Dictionary<int, float[]> { { 1, new[] { 0.5f } }, { 2, new[] { 0.25f, 1f } } };
            var boost = TowersTowerBoosts.TowerBoostType.DoubleIncome;

            var init = new InitGameTransaction();
            init.SetInstallVersion("1.0");
            init.SetABGroup("gameplay_v02_ref");
            init.SetPlatform("Android");
            var upgrade = new UpgradeFloorTransaction(Tower, 1, 2);
            upgrade.SetCost(10, 90, Now);
            var research = new ResearchFloorTransaction(Tower, 2, 10);
            research.SetCost(50, 40, Now);
            var enter = new EnterTowerTransaction(Tower, 12.5, Now);
            enter.SetOfflineData(2.5, TimeSpan.FromMinutes(5), true);
            var enter2 = new EnterTowerTransaction_v2(Tower, 12.5, Now);
            enter2.SetOfflineData(2.5, TimeSpan.FromMinutes(5), true);
            var hire = new AddCrewMemberTransaction(Tower, crew);
            hire.SetCreditsBalance(5, Now);
            var hire2 = new AddCrewMemberTransaction_v2(Tower, true, crew);
            hire2.SetCreditsBalance(5, Now);
            var buy = new BuyShipTransaction(Tower, 1, 2);
            buy.SetCost(100, 5, Now);

            var samples = new TransactionV1[] {
                init, upgrade, research, new SuspendTransaction(7, Now), enter, new ClaimFloorTransaction(Tower, 2),
                new LeaveTowerTransaction(Tower, Now, progress), new SessionStartTransaction(Now),
                new SessionEndTransaction(Now, TimeSpan.FromSeconds(90), 7), enter2,
                new AddTowerBoostTransaction(Tower, boost, Now, TimeSpan.FromHours(1)), new RemoveTowerBoostTransaction(Tower, boost),
                new ExtendTowerBoostTransaction(Tower, boost, TimeSpan.FromMinutes(30)), new ReduceTowerBoostTransaction(Tower, boost, TimeSpan.FromMinutes(3)),
                hire, new AssignCrewMemberTransaction(Tower, 1, 2, 0, crew.Id), new ResignCrewMemberTransaction(Tower, 1, 2, 0), buy,
                new LeaveTowerTransaction_v2(Tower, Now, progress), hire2, new AppsFlyerIdTransaction("af-1"),
                new IDFATransaction("idfa-1"), new TrackingTransaction("claim_floor", 2.5f),
            };
            // Every type code with a registered class must have an instance among the samples, so
            // a new registered type without a sample fails here. Codes that map to null are
            // skipped.
            foreach (TransactionTypes code in Enum.GetValues(typeof(TransactionTypes)))
            {
                Type registered = TransactionV1Manager.Instance.GetType((int)code);
                Assert.True(registered == null || samples.Any(s => s.GetType() == registered), code.ToString());
            }

            foreach (TransactionV1 sample in samples)
            {
                // A non-zero version checks that the version also survives the round trip.
                sample.SetDBVersion(42);
                string json = sample.ToJson();
                // Activator.CreateInstance needs a public parameterless constructor on every
                // transaction type, and fromJson then fills in all the fields.
                var copy = (TransactionV1)Activator.CreateInstance(sample.GetType());
                copy.fromJson(json);
                Assert.Contains("\"cmd\":" + TransactionV1Manager.Instance.GetTypeOfTransaction(sample), json);
                // Serializing the copy must give the same JSON text, so every field written by
                // ToJson is read back by fromJson.
                Assert.Equal(json, copy.ToJson());
            }
        }
    }
}
