/*
 * Displays either the player's credit total or the current idle income of the active tower in one
 * label, chosen by the serialized type. For credits it subscribes to the currency manager's change
 * event and animates the label toward each new total. For idle income it recomputes the rate every
 * frame from floor balancing and crew assignments.
 */
using UnityEngine;
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.game;
using aldetor.util;
using aldetor.transactions.db;



namespace aldetor.ui {
    public class CreditsUI : MonoBehaviour, ISanityCheck {
        public enum Type {Credits,IdleCredits}

        [SerializeField] private Type type;
        [SerializeField] [NotNull] private LocalizableText Label;

        private double currentAmount;
        private DoubleEasing amountEasing;
        private aldetor.balancing.TowerBalancing balancing;

        private void ensureBalancing() {
            // The tower is fetched lazily because the tower context may not exist yet when the
            // component starts; once found it is kept.
            if (this.balancing == null && TowerContext.Instance != null) {
                this.balancing = TowerContext.Instance.CurrentTower;
            }
        }

        private void Start() {
            if (type == Type.Credits) {
                Label.SetText(NumberFormatUtil.DoubleToFormatedString(CurrencyManager.Instance.Credits));
                CurrencyManager.Instance.CreditsChanged += onCreditsChanged;
            } 
            if (type == Type.IdleCredits) {
                updateIncome();
            }
        }

        private void OnDestroy() {
            if (type == Type.Credits) {
                CurrencyManager.Instance.CreditsChanged -= onCreditsChanged;
            }
        }

        private void onCreditsChanged() {
            // The new animation starts from the value the running easing currently shows, or from
            // the last target when no easing runs, so a change in the middle of an animation
            // continues instead of jumping.
            double @from = currentAmount;
            if (amountEasing!=null) {
                @from = amountEasing.Current;
            }
            double to = CurrencyManager.Instance.Credits;
            amountEasing = new DoubleEasing(from, to, 0.5, SplineEasing.QuadInOut);
            currentAmount = to;
        }

        private void Update() {
            if (amountEasing != null) {
                amountEasing.Increase(Time.deltaTime);
                Label.SetText(NumberFormatUtil.DoubleToFormatedString(amountEasing.Current));

                // Dropping the finished easing stops label updates until the next credits change.
                if (amountEasing.EndReached) {
                    amountEasing = null;
                }
            }
            if (type == Type.IdleCredits) {
                updateIncome();
            }
        }


        private void updateIncome() {
            ensureBalancing();
            if (this.balancing != null) {
                double value = 0;

                int floors = this.balancing.FloorCount;
                TowersTower towerInfo = TransactionDBManager.Instance.Towers.GetTower(this.balancing.Id);
                // Floors are numbered from 1 to FloorCount inclusive. Each ship slot with an
                // assigned crew member adds ProductionRate divided by ProductionTime; for example
                // a rate of 10 over a time of 2 gives 5, and three crewed slots give 15.
                for (int i = 1; i <= floors; ++i) {
                    aldetor.balancing.FloorBalancing floorBalancing = this.balancing.GetFloor(i);
                    TowersTowerFloor floorInfo = towerInfo.GetFloor(i);
                    aldetor.balancing.FloorBalancingEntry entry = floorBalancing.GetBalancing(floorInfo.Level);
                    if (entry != null) {
                        for (int shipIdx = 0; shipIdx < entry.ShipCount; ++shipIdx) {
                            if (floorInfo.HasAssignedCrewMember(shipIdx)) {
                                value += entry.ProductionRate/entry.ProductionTime;
                            }
                        }
                    }
                }
                double modifiedValue = value;
                if (TowerContext.Instance != null) {
                    modifiedValue = TowerContext.Instance.GetBoostedTowerCredits(value);
                }

                Label.SetText(NumberFormatUtil.DoubleToFormatedStringWithPrecision(modifiedValue,1));
            } else {
                // Without a tower the label still shows zero rather than leaving earlier text.
                Label.SetText(NumberFormatUtil.DoubleToFormatedStringWithPrecision(0,1));
            }
        }

        #region sanity check

        public bool DoSanityCheck(ISanityCheckLogger _log) {
            return SanityCheckUtil.checkAttributes(this, _log);
        }

        #endregion
    }
}
