/*
 * Keeps the two save-state databases: the live DB that every transaction changes at once, and the
 * acknowledged DB that follows only the transactions the server has acknowledged. Each applied
 * transaction is stamped with the live DB version, appended to the transaction log and saved; on
 * start the live DB is loaded and brought up to date by replaying the log.
 */
using System.Collections;
using System.Collections.Generic;
using aldetor.logging;

namespace aldetor.transactions.db
{
    public class TransactionDBManagerBase<T> : ITransactionDBManager where T : TransactionDBBase, new()
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(TransactionDBManagerBase<T>), false);

        protected T liveDB;
        protected T acknowledgedDB;

        private bool isReady;

        public bool IsReady { get { return isReady; } }

        public ulong LatestLiveTransaction { get { return liveDB.LatestTransaction; } }

        public ulong LatestAckTransaction { get { return acknowledgedDB.LatestTransaction; } }

        /// <summary>
        /// Loads both DBs (the transaction registry must be set before), repairs the transaction
        /// log and replays onto the live DB the logged transactions it has not seen yet. A live DB
        /// that cannot be loaded starts from the acknowledged DB's files, else from empty.
        /// </summary>
        public IEnumerator Initialize()
        {
            liveDB = new T();
            liveDB.SetName("live");
            acknowledgedDB = new T();
            acknowledgedDB.SetName("acknowledged");

            yield return TransactionManager.Instance.EnsureValidTransactionFile();

            if (!acknowledgedDB.TryLoad())
            {
                acknowledgedDB.ResetDB();
            }
            if (!liveDB.TryLoad() && !liveDB.TryLoad(acknowledgedDB.Name))
            {
                liveDB.ResetDB();
            }

            ulong loadedVersion = liveDB.LatestTransaction;
            yield return liveDB.ReapplyTransactionsCo(readTransactions(loadedVersion, ulong.MaxValue));
            if (liveDB.LatestTransaction != loadedVersion)
            {
                log.Info("Replayed transactions " + loadedVersion + " to " + liveDB.LatestTransaction + " from the log.");
                liveDB.Save();
            }

            liveDB.MarkWritable();
            acknowledgedDB.MarkWritable();
            isReady = true;
        }

        /// <summary>
        /// Stamps the transaction with the live DB version and applies it; an applied transaction
        /// is appended to the log and the live DB is saved.
        /// </summary>
        public bool ApplyTransaction(TransactionV1 _transaction)
        {
            _transaction.SetDBVersion(LatestLiveTransaction);
            if (!liveDB.ApplyTransaction(_transaction))
            {
                return false;
            }
            TransactionManager.Instance.StoreTransaction(_transaction);
            liveDB.Save();
            return true;
        }

        /// <summary>
        /// Brings the acknowledged DB up to (not including) the given transaction id from the log.
        /// </summary>
        public void ApplyAckTransactions(ulong _transactionId)
        {
            ulong before = acknowledgedDB.LatestTransaction;
            acknowledgedDB.ReapplyTransactions(readTransactions(before, _transactionId));
            if (acknowledgedDB.LatestTransaction != before)
            {
                acknowledgedDB.Save();
            }
        }

        /// <summary>
        /// True when the log holds, in sequence, every transaction that brings the acknowledged DB
        /// to the given id.
        /// </summary>
        public bool CanReapplyAcknowledgedDB(ulong _dbId)
        {
            ulong expected = acknowledgedDB.LatestTransaction;
            List<TransactionV1> transactions = readTransactions(expected, _dbId);
            for (int i = 0; i < transactions.Count; ++i)
            {
                if (transactions[i].DBVersion == expected)
                {
                    expected += (ulong)transactions[i].DBIncrement;
                }
            }
            return expected >= _dbId;
        }

        /// <summary>
        /// The logged transactions with _from <= DBVersion < _to, in log order, up to the first
        /// unreadable entry.
        /// </summary>
        private List<TransactionV1> readTransactions(ulong _from, ulong _to)
        {
            List<TransactionV1> transactions = new List<TransactionV1>();
            TransactionReader reader = TransactionManager.Instance.GetTransactionReader();
            while (!reader.EndReached && !reader.HasError)
            {
                TransactionV1 transaction = reader.ReadNext();
                if (transaction != null && transaction.DBVersion >= _from && transaction.DBVersion < _to)
                {
                    transactions.Add(transaction);
                }
            }
            reader.Close();
            return transactions;
        }
    }
}
