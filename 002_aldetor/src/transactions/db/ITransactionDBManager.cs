/*
 * Exposes the newest acknowledged transaction id, checks whether a database id's acknowledged
 * transactions may be reapplied, and applies acknowledged transactions by id.
 */
namespace aldetor.transactions.db
{
    public interface ITransactionDBManager 
    {
        /// <summary>
        /// Get latest acknowledged transaction id. Used on restart to not re-apply already applied db transactions.
        /// </summary>
        ulong LatestAckTransaction { get; }

        /// <summary>
        /// Determines if the acknowledged DB transactions can be reapplied
        /// </summary>
        bool CanReapplyAcknowledgedDB(ulong _dbId);

        void ApplyAckTransactions(ulong _transactionId);
    }
}
