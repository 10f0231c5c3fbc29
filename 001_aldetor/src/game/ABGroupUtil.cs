/*
 * Gives read-only access to the A/B group stored in the transaction database's statistics
 * metadata.
 */
using aldetor.transactions.db;

namespace aldetor.game
{
    public class ABGroupUtil
    {
        public static string ABGroup { get { return TransactionDBManager.Instance.Statistics.meta.ABGroup; } }
    }
}
