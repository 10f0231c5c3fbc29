/*
 * Builds the table that pairs each TransactionTypes value with the class used for it, and installs
 * that table in the TransactionV1Manager singleton. One static call, Setup, does both.
 */
using aldetor.transactions.db;

namespace aldetor.transactions
{
    public class TransactionDBSetup
    {
        /// <summary>
        /// Creates a fresh registry on each call, registers 23 type/class pairs, and only then
        /// hands the finished registry to TransactionV1Manager.Instance.SetTransactionRegistry. A
        /// transaction class is tied to its TransactionTypes key only through a RegisterTransaction
        /// line here.
        /// </summary>
        public static void Setup()
        {
            TransactionV1Registry registry = new TransactionV1Registry();
            registry.RegisterTransaction(TransactionTypes.InitGame, typeof(InitGameTransaction));
            registry.RegisterTransaction(TransactionTypes.UpgradeFloor, typeof(UpgradeFloorTransaction));
            registry.RegisterTransaction(TransactionTypes.ResearchFloor, typeof(ResearchFloorTransaction));
            registry.RegisterTransaction(TransactionTypes.Suspend, typeof(SuspendTransaction));
            registry.RegisterTransaction(TransactionTypes.EnterTower, typeof(EnterTowerTransaction));
            registry.RegisterTransaction(TransactionTypes.ClaimFloor, typeof(ClaimFloorTransaction));
            registry.RegisterTransaction(TransactionTypes.LeaveTower, typeof(LeaveTowerTransaction));
            registry.RegisterTransaction(TransactionTypes.SessionStart, typeof(SessionStartTransaction));
            registry.RegisterTransaction(TransactionTypes.SessionEnd, typeof(SessionEndTransaction));
            // Each class is registered under its own key, so AddCrewMember and AddCrewMember_v2
            // map to separate classes, and EnterTower and EnterTower_v2 do the same.
            registry.RegisterTransaction(TransactionTypes.EnterTower_v2, typeof(EnterTowerTransaction_v2));
            registry.RegisterTransaction(TransactionTypes.AddTowerBoost, typeof(AddTowerBoostTransaction));
            registry.RegisterTransaction(TransactionTypes.RemoveTowerBoost, typeof(RemoveTowerBoostTransaction));
            registry.RegisterTransaction(TransactionTypes.ExtendTowerBoost, typeof(ExtendTowerBoostTransaction));
            registry.RegisterTransaction(TransactionTypes.ReduceTowerBoost, typeof(ReduceTowerBoostTransaction));
            registry.RegisterTransaction(TransactionTypes.AddCrewMember, typeof(AddCrewMemberTransaction));
            registry.RegisterTransaction(TransactionTypes.AssignCrewMember, typeof(AssignCrewMemberTransaction));
            registry.RegisterTransaction(TransactionTypes.ResignCrewMember, typeof(ResignCrewMemberTransaction));
            registry.RegisterTransaction(TransactionTypes.BuyShip, typeof(BuyShipTransaction));
            registry.RegisterTransaction(TransactionTypes.AddCrewMember_v2, typeof(AddCrewMemberTransaction_v2));
            registry.RegisterTransaction(TransactionTypes.LeaveTower_v2, typeof(LeaveTowerTransaction_v2));
            registry.RegisterTransaction(TransactionTypes.AppsFlyerId, typeof(AppsFlyerIdTransaction));
            registry.RegisterTransaction(TransactionTypes.IDFA, typeof(IDFATransaction));
            registry.RegisterTransaction(TransactionTypes.Tracking, typeof(TrackingTransaction));
            // Called after every RegisterTransaction line, so the manager receives the registry
            // with all pairs already added.
            TransactionV1Manager.Instance.SetTransactionRegistry(registry);
        }
    }
}
