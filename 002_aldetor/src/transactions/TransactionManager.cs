/*
 * Keeps the save-state transaction log in a main file under the persistent data path, and uses a
 * second file both as a recovery source and as scratch space. Single entries are written through
 * TransactionWriter and read through TransactionReader. The EnsureValidTransactionFile coroutine
 * checks both files with TransactionVerifier and rebuilds the main file from the valid entries it
 * found. Every rewrite fills the backup path first, then copies it over the main file and deletes
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using aldetor.logging;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{

/** Handling of the transaction file.
 * Transactions are written to and read from the transaction file, which is verified and,
 * if needed, repaired from a backup file.
 */
public class TransactionManager
{
    /// <summary>
    /// Created lazily on first access to Instance; it holds no other state, so every call derives
    /// the file paths again and opens its own reader or writer.
    /// </summary>
    static TransactionManager instance;
    public static TransactionManager Instance  {
        get {
            if (instance == null) {
                instance = new TransactionManager();
            }
            return instance;
        }
    }

    public string GetFileName() => Application.persistentDataPath + "/transactions.dat";
    public string GetBackupFileName() => Application.persistentDataPath + "/transactions.bak";

    bool HasTransactionBackup() => File.Exists(GetBackupFileName());

    /// <summary>
    /// Opens a writer on the main file, writes the one entry, closes the writer and returns its
    /// success flag.
    /// </summary>
    public bool StoreTransaction(TransactionV1 _transaction)
    {
        TransactionWriter writer = new TransactionWriter(GetFileName());
        bool result = writer.WriteTransaction(_transaction);
        writer.Close();
        return result;
    }

    public IEnumerator EnsureValidTransactionFile()
    {
        // read ane verify the file, read to abuse his ability to find the highest transaction
        TransactionVerifier verifier = new TransactionVerifier(GetFileName());
        yield return verifier.ReadAllCo();
        bool hasErrors = verifier.HasError;

        // if error try backup file, if existing and more tranactions, replace file
        if (HasTransactionBackup()) {
            TransactionVerifier backupVerifier = new TransactionVerifier(GetBackupFileName());
            yield return backupVerifier.ReadAllCo();
            // The backup is used only if it reaches a strictly higher transaction. For example,
            // main highest 40 and backup highest 42 copies the backup over the main file and takes
            // its error state; at 40 against 40 the main file's result stands.
            if (backupVerifier.HighestTransaction > verifier.HighestTransaction) {
                File.Copy(GetBackupFileName(), GetFileName(), true);
                File.Delete(GetBackupFileName());
                hasErrors = backupVerifier.HasError;
                verifier = backupVerifier; // use this one
            }
        }

        // a invalid file should be rewritten by the valid transactions found in verify
        if (hasErrors) {
            // Entries the chosen verifier accepted are written into the backup path as scratch,
            // and that file then replaces the main one.
            ReadOnlyCollection<TransactionV1> validTransactions = verifier.ValidatedTransactions;
            TransactionWriter writer = new TransactionWriter(GetBackupFileName());
			DateTime start = DateTime.UtcNow;

			for (int i = 0; i < validTransactions.Count; ++i) {
                writer.WriteTransaction(validTransactions[i]);
                
                // Yields until the end of the frame whenever more than 10 ms of writing has
                // passed, so a long log is repaired across several frames.
                if (DateTime.UtcNow.Subtract(start).TotalMilliseconds > 10) {
					yield return new WaitForEndOfFrame();
					start = DateTime.UtcNow;
				}
            }
            writer.Close();

            // finally replace the file
            File.Copy(GetBackupFileName(), GetFileName(), true);
            File.Delete(GetBackupFileName());
        }
    }

    public TransactionReader GetTransactionReader()
    {
        return new TransactionReader(GetFileName());
    }


    /// <summary>
    /// Collects entries at or above _minTransaction and folds each one into the previously kept
    /// entry when CanBeMerged allows, so the count check applies to kept entries rather than to
    /// entries read. For example, A, B, C with B mergeable into A gives [A with B merged in, C].
    /// </summary>
    public List<TransactionV1> GetTransactions(ulong _minTransaction, int _count)
    {
        // read all transactions from given version, absolutely straight forward
        List<TransactionV1> transactions = new List<TransactionV1>();
        TransactionReader reader = new TransactionReader(GetFileName());
        TransactionV1 previous = null;
        // Reading stops at the first read error, so entries after it are not returned.
        while (!reader.EndReached && !reader.HasError && transactions.Count < _count) {
            TransactionV1 transaction = reader.ReadNext();
            if (transaction != null && _minTransaction <= transaction.DBVersion) {
                if (previous == null) {
                    previous = transaction;
                    transactions.Add(transaction);
                } else if (previous.CanBeMerged(transaction)) {
                    previous.Merge(transaction);
                } else {
                    previous = transaction;
                    transactions.Add(transaction);
                }
            }
        }
        reader.Close();
        return transactions;
    }

    public void DeleteTransactions()
    {
        // throw away all transactions we know
        File.Delete(GetBackupFileName());
        File.Delete(GetFileName());
    }

    /// <summary>
    /// Keeps only entries whose DBVersion is at least _dbVersion and rewrites them through the
    /// backup path. For example, 10 with stored 8, 9, 10, 11 keeps 10 and 11.
    /// </summary>
    public void DeleteTransaction(ulong _dbVersion)
    {
        // throw away all transactions we know lower than given version
        List<TransactionV1> transactions = new List<TransactionV1>();
        TransactionReader reader = new TransactionReader(GetFileName());
        while (!reader.EndReached && !reader.HasError) {
            TransactionV1 transaction = reader.ReadNext();
            if (transaction != null && transaction.DBVersion >= _dbVersion) {
                transactions.Add(transaction);
            }
        }
        reader.Close();

        if (transactions.Count > 0) {
            TransactionWriter writer = new TransactionWriter(GetBackupFileName());
            for (int i = 0; i < transactions.Count; ++i) {
                writer.WriteTransaction(transactions[i]);
            }
            writer.Close();
            // finally replace the file
            File.Copy(GetBackupFileName(), GetFileName(), true);
            File.Delete(GetBackupFileName());
        } else {
            // there is nothing else then, so delete the file
            // like in Delete transactions
            File.Delete(GetFileName());
        }
    }
}
}
