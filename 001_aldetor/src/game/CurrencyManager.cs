/*
 * Holds one shared credit balance, loaded from the database's currency record by SyncWithDB and
 * then changed by AddCredits and ReduceCredits, each of which raises CreditsChanged after updating
 * the value.
 */
using System;
using aldetor.transactions.db;

namespace aldetor.game
{
    /// <summary>
    /// The game CurrencyManager keeps track on the credit balance after each transaction.
    /// </summary>
    public class CurrencyManager
    {
        private static CurrencyManager instance;
        private double credits;

        public CurrencyManager() { }

        public static CurrencyManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new CurrencyManager();

                return instance;
            }
        }

        public void SyncWithDB(InventoryCurrencies _currencies)
        {
            // Overwrites the balance without raising CreditsChanged, so listeners learn of the
            // synced value only at the next add or reduce.
            credits = _currencies.Credits;
        }

        public double Credits => credits;
        public event Action CreditsChanged;

        private void notifyCreditsChanged()
        {
            if (CreditsChanged != null)
                CreditsChanged();
        }

        public void AddCredits(double _amount)
        {
            credits += _amount;
            notifyCreditsChanged();
        }

        public void ReduceCredits(double _amount)
        {
            // The result is not checked against zero: reducing 5 by 10 leaves -5.
            credits -= _amount;
            notifyCreditsChanged();
        }
    }
}
