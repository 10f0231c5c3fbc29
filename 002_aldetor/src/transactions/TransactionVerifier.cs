/*
 * Replays a transaction file through a TransactionReader and accepts records only while their DB
 * versions form an unbroken chain. Next reads one record and checks it against the last accepted
 * one. The first failure, gap or end of file closes the reader and stops the run. ReadAllCo drives
 * Next as a Unity coroutine, while the properties expose the accepted list, the last DB version
 * and a combined error flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using aldetor.logging;
using UnityEngine;

namespace aldetor.transactions
{
    public class TransactionVerifier
    {
        private TransactionReader reader;
        private List<TransactionV1> validatedTransactions = new List<TransactionV1>();
        private ReadOnlyCollection<TransactionV1> cachedValidatedTransactions;
        private bool hasSequenceError = false;
        private ulong highestTransaction = 0;

        public TransactionVerifier(string _file)
        {
            reader = new TransactionReader(_file);
        }

        public ReadOnlyCollection<TransactionV1> ValidatedTransactions
        {
            get
            {
                if (cachedValidatedTransactions == null)
                {
                    // AsReadOnly wraps the live list, so the cached view also shows records added
                    // later.
                    cachedValidatedTransactions = validatedTransactions.AsReadOnly();
                }
                return cachedValidatedTransactions;
            }
        }
        
        public int TransactionCount
        {
            get { return validatedTransactions.Count; }
        }

        public TransactionV1 LastTransaction
        {
            get
            {
                if (validatedTransactions.Count > 0)
                {
                    return validatedTransactions[validatedTransactions.Count - 1];
                }
                return null;
            }
        }
        
        public bool HasError { get { return reader.HasError || hasSequenceError; } }

        public ulong HighestTransaction { get { return highestTransaction; } }

        public IEnumerator ReadAllCo()
        {
            System.DateTime start = System.DateTime.UtcNow;
            while (Next())
            {
                System.DateTime now = System.DateTime.UtcNow;
                // Yields once more than 10 ms of reading has passed, which spreads a long file
                // over several frames.
                if (now.Subtract(start).TotalMilliseconds > 10)
                {
                    yield return new WaitForEndOfFrame();
                    start = System.DateTime.UtcNow;
                }
            }
        }
        
        public bool Next()
        {
            TransactionV1 ret = reader.ReadNext();
            
                // Chain check: a last DBVersion of 10 with DBIncrement 1 expects 11, and anything
                // else rejects the record. The first record has nothing to compare with and is
                // accepted as is.
                if (ret != null && validatedTransactions.Count > 0)
                {
                    TransactionV1 last = validatedTransactions[validatedTransactions.Count - 1];
                    ulong expected = last.DBVersion + (ulong)last.DBIncrement;
                    if (ret.DBVersion != expected)
                    {
                        ret = null;
                        hasSequenceError = true;
                    }
                }
            
            if (ret != null)
            {
                validatedTransactions.Add(ret);
                highestTransaction = ret.DBVersion;
                return true;
            }
            
            // Any null ends the run, and closing the reader makes later ReadNext calls return null
            // as well.
            reader.Close();
            return false;
        }
    }
}
