/*
 * Lazily creates one shared manager over the base class's two databases, forwards profile,
 * statistics, tower and inventory reads to liveDB, and writes login credentials to acknowledgedDB,
 * then liveDB.
 */
using aldetor.transactions;

namespace aldetor.transactions.db
{
    public class TransactionDBManager : TransactionDBManagerBase<TransactionDB>
    {
        #region Singleton
        private static TransactionDBManager instance = null;
        public TransactionDBManager()
        {
        }

        public static TransactionDBManager Instance
        {
            get
            {
                // The instance is built on the first read of Instance and reused afterwards,
                // though the public constructor still lets callers make separate managers.
                if (instance == null)
                {
                    instance = new TransactionDBManager();
                }
                return instance;
            }
        }
        #endregion

        #region Helper Methods
        public UserData User
        {
            get
            {
                return liveDB.User;
            }
        }

        public Statistics Statistics
        {
            get
            {
                return liveDB.Statistics;
            }
        }

        public Towers Towers
        {
            get
            {
                return liveDB.Towers;
            }
        }

        public Inventory Inventory
        {
            get
            {
                return liveDB.Inventory;
            }
        }

        public void StoreUserCredentials(string _userId, string _password)
        {
            // Each database is saved straight after its own credentials are set, so acknowledgedDB
            // is written to storage before liveDB changes.
            acknowledgedDB.User.SetCredentials(_userId, _password);
            acknowledgedDB.Save();
            liveDB.User.SetCredentials(_userId, _password);
            liveDB.Save();
        }
        #endregion
    }
}
