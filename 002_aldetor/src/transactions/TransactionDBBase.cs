/*
 * Keeps a database state versioned by a transaction counter: a transaction applies only when its
 * DBVersion equals the counter, and applying it advances the counter by its DBIncrement. Save
 * writes the same snapshot to two files, each made of a length prefix, the payload and an MD5 hash
 * of the payload. TryLoad validates both files and restores the one with the higher counter.
 * Subclasses supply the payload through serialize_internal and deserialize_internal and their
 * reset through reset_internal. SetName must come before Save, ResetDB or a TryLoad without a
 * name, since these build file paths from the name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using aldetor.logging;
using aldetor.util;

namespace aldetor.transactions
{
    /// <summary>
    /// Log all Changes to the DB
    /// Keep current DB + Backup DB
    /// Keep most recent changes in memory
    /// Periodically Save DB
    /// </summary>
    public abstract class TransactionDBBase
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(TransactionDBBase), false);

        /// <summary>
        /// This is also the version a transaction must carry to be applied; it starts at 0 and is
        /// restored from the file on load.
        /// </summary>
        private ulong latestTransaction;                // the most recent transaction to be applied
        /// <summary>
        /// Equal to latestTransaction right after a load or a Save; the two differ once
        /// transactions are applied without saving.
        /// </summary>
        private ulong lastSavedTransaction;             // the most recent transaction that was saved

        private string name;                            // DB name
        private bool inTransaction;                     // to prevent recursive transaction application
        private bool isWritable;                        // if writing is enabled


        #region abstract

        /// <summary>
        /// deserialize_internal must read exactly what serialize_internal writes, in the same
        /// order, because both follow the header in one stream.
        /// </summary>
        protected abstract void serialize_internal(DataStream _stream);
        protected abstract void deserialize_internal(DataStream _stream);

        /// <summary>
        /// This resets the DB, needed when the DB cannot be loaded from file, or was deleted.
        /// Transactions cannot be applied in an empty DB, and will be ignored.
        /// You should generally call the _internal() to reset the non-generic stuff.
        /// </summary>
        public abstract void reset_internal();

        #endregion abstract
        #region accessors

        public ulong LatestTransaction { get { return latestTransaction; } }
        public ulong LastSavedTransaction { get { return lastSavedTransaction; } }

        /// <summary>
        /// Overwrites the counter without any checks, and transactions stamped with the old value
        /// are ignored afterwards.
        /// </summary>
        public void SetLatestTransaction(ulong _id)
        {
            latestTransaction = _id;
        }

        public string Name
        {
            get
            {
                if (name == null)
                {
                    // Still returns null; the file-path helpers then concatenate it as an empty
                    // string, which gives files named a.db and b.db.
                    log.Err("Accessing Name before setting it!");
                }
                return name;
            }
        }

        public void SetName(string _name)
        {
            name = _name;
        }

        #endregion accessors
        #region serialization

        /// <summary>
        /// Creates the full Dataset for saving, must NOT be used for writing transactions.
        /// </summary>
        private void serialize(DataStream _stream)
        {
            // Format marker; readDBVersion and deserialize recognise only 1.
            _stream.Write(1);
            _stream.Write(latestTransaction);
            serialize_internal(_stream);
        }

        /// <summary>
        /// Reads the Dataversion from a state save in bytes.
        /// </summary>
        private ulong readDBVersion(byte[] _bytes)
        {
            DataStream stream = new DataStream(new MemoryStream(_bytes));
            var version = stream.ReadInt();

            if (version == 1)
            {
                return stream.ReadULong();
            }
            else
            {
                // A payload in any other format ranks as counter 0 when TryLoad compares the
                // files.
                return 0;
            }
        }

        private void deserialize(DataStream _stream)
        {
            int version = _stream.ReadInt();

            // Only format 1 carries the counter; for any other value both counters keep their
            // current values and the subclass still reads the rest of the stream.
            if (version == 1)
            {
                latestTransaction = _stream.ReadULong();
                lastSavedTransaction = latestTransaction;
            }

            deserialize_internal(_stream);
        }

        private void saveDB(string _fileName)
        {
            MemoryStream stream = new MemoryStream();
            DataStream data = new DataStream(stream);
            serialize(data);

            // write hash
            byte[] mem = stream.ToArray();
            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] hash = provider.ComputeHash(mem);

            // File.OpenWrite does not truncate an existing file. Bytes left over past the new hash
            // are never read, because loadDB reads only the prefixed length plus 16 hash bytes.
            FileStream fileStream = File.OpenWrite(_fileName);
            // Layout: a 4-byte length in BitConverter's byte order, then the payload, then the
            // 16-byte hash, so a 100-byte payload makes a 120-byte file.
            var bytesLen = BitConverter.GetBytes(mem.Length);
            fileStream.Write(bytesLen, 0, bytesLen.Length);
            fileStream.Write(mem, 0, mem.Length);
            fileStream.Write(hash, 0, hash.Length);
            fileStream.Close();
        }

        private byte[] loadDB(string _fileName)
        {
            // Every failure here, from a missing file to a short read or a wrong hash, returns
            // null so that TryLoad can fall back to the other copy.
            if (!File.Exists(_fileName))
            {
                return null;
            }

            FileStream fileStream = File.OpenRead(_fileName);

            byte[] lenBytes = new byte[sizeof(int)];
            if (fileStream.Read(lenBytes, 0, sizeof(int)) != sizeof(int))
            {
                fileStream.Close();
                return null;
            }
            int len = System.BitConverter.ToInt32(lenBytes, 0);
            // Rejects a negative length or one larger than the bytes left; for example, a 50-byte
            // file allows a length of at most 46.
            if (len < 0 || len > fileStream.Length - fileStream.Position)
            {
                fileStream.Close();
                return null;
            }

            byte[] result = new byte[len];
            if (fileStream.Read(result, 0, len) != len)
            {
                fileStream.Close();
                return null;
            }

            // 16 bytes is the size of an MD5 hash.
            byte[] storedHash = new byte[16];
            int read = fileStream.Read(storedHash, 0, 16);
            if (read != 16)
            {
                fileStream.Close();
                return null;
            }
            fileStream.Close();

            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] computedHash = provider.ComputeHash(result);

            if (!DataUtil.CompareByteArray(computedHash, storedHash))
            {
                return null;
            }
            return result;
        }

        public void ResetDB()
        {
            log.Info("Reseting Database.");
            // Both copies are removed, so a later TryLoad finds nothing and returns false.
            if (File.Exists(GetDBFilePath(name, 0)))
            {
                File.Delete(GetDBFilePath(name, 0));
            }
            if (File.Exists(GetDBFilePath(name, 1)))
            {
                File.Delete(GetDBFilePath(name, 1));
            }
            reset_internal();
            latestTransaction = 0;
        }

        public static bool ExistsDBFiles(string _name)
        {
            return File.Exists(GetDBFilePath(_name, 0)) || File.Exists(GetDBFilePath(_name, 1));
        }

        public static string GetDBFilePath(string _name, int _backupIdx)
        {
            // Index 0 selects the A file and any other value the B file; the name "save" gives
            // "savea.db" and "saveb.db" in persistentDataPath.
            if (_backupIdx == 0)
            {
                return Application.persistentDataPath + "/" + _name + "a.db";
            }
            else
            {
                return Application.persistentDataPath + "/" + _name + "b.db";
            }
        }

        public bool TryLoad(string _name = null)
        {
            if (_name == null)
            {
                _name = Name;
            }

            byte[] fileA = loadDB(GetDBFilePath(_name, 0));
            byte[] fileB = loadDB(GetDBFilePath(_name, 1));

            if (fileA != null && fileB != null)
            {
                // Equal counters choose B: A at 7 and B at 7 loads B, while A at 8 and B at 7
                // loads A.
                if (readDBVersion(fileA) > readDBVersion(fileB))
                {
                    deserialize(new DataStream(new MemoryStream(fileA)));
                }
                else
                {
                    deserialize(new DataStream(new MemoryStream(fileB)));
                }
                return true;
            }
            else if (fileA != null)
            {
                deserialize(new DataStream(new MemoryStream(fileA)));
                return true;
            }
            else if (fileB != null)
            {
                deserialize(new DataStream(new MemoryStream(fileB)));
                return true;
            }
            // Neither file exists or passes its checks, and the in-memory state is left untouched.
            return false;
        }

        public void Save()
        {
            // The copies are written one after the other, so if a write is interrupted the other
            // copy can still pass loadDB's checks.
            saveDB(GetDBFilePath(Name, 0));
            saveDB(GetDBFilePath(Name, 1));
            lastSavedTransaction = LatestTransaction;
        }

        #endregion serialization
        #region modifications

        #region writable

        public bool IsWritable { get { return isWritable; } }

        public void MarkWritable()
        {
            isWritable = true;
        }

        #endregion writable

        #region transaction

        /// <summary>
        /// Tries to applies a Transactions to the DB, only works if both (DB and Transaction) have same Version.
        /// </summary>
        public bool ApplyTransaction(TransactionV1 _transaction)
        {
            return applyTransaction(_transaction);
        }

        /// <summary>
        /// Reapplies some Transaction for restoring a old DB.
        /// </summary>
        public bool ReapplyTransaction(TransactionV1 _transaction)
        {
            return applyTransaction(_transaction, true);
        }

        /// <summary>
        /// Can be used to security check before aktually applying a Transaction.
        /// </summary>
        public bool CanApply(TransactionV1 _transaction)
        {
            // Checks only the transaction's own preconditions; the version match happens in
            // applyTransaction.
            return _transaction.CheckPreConditions(this);
        }

        private bool applyTransaction(TransactionV1 _transaction, bool isReapply = false)
        {
            // A transaction that applies another from inside its Apply is refused with an error
            // and returns false instead of nesting.
            if (!inTransaction)
            {
                inTransaction = true;
                // For example, with the counter at 5, a transaction stamped 5 with increment 1
                // applies and moves the counter to 6; another transaction stamped 5 is then
                // ignored.
                if (latestTransaction != _transaction.DBVersion)
                {
                    log.Debug("Ignoring Transaction " + _transaction.GetType() + " " + _transaction.DBVersion);
                    inTransaction = false;
                    return false;
                }

                _transaction.Apply(this, isReapply);
                latestTransaction = latestTransaction + (ulong)_transaction.DBIncrement;
                inTransaction = false;
                return true;
            }
            else
            {
                log.Err("Cannot interrupt current Transaction!");
                return false;
            }
        }

        /// <summary>
        /// For restoring a old DB.
        /// </summary>
        public void ReapplyTransactions(IList<TransactionV1> _transactions)
        {
            for (int i = 0; i < _transactions.Count; i++)
            {
                // Transactions are taken in list order and skipped unless they match the current
                // counter, so the list must be sorted. With the counter at 3 and increments of 1,
                // versions 3, 4, 5 reach 6, but the order 4, 3 applies only 3 and stops at 4.
                if (_transactions[i].DBVersion == latestTransaction)
                {
                    applyTransaction(_transactions[i], true);
                }
            }
        }

        /// <summary>
        /// Dito, context switched coroutine, can be stopped without risk of data corruption.
        /// </summary>
        public System.Collections.IEnumerator ReapplyTransactionsCo(IList<TransactionV1> _transactions)
        {
            // Yields only between transactions, so stopping the coroutine never leaves a
            // transaction half applied.
            DateTime switchTimestamp = DateTime.UtcNow;
            for (int i = 0; i < _transactions.Count; i++)
            {
                if (_transactions[i].DBVersion == latestTransaction)
                {
                    applyTransaction(_transactions[i], true);
                }

                DateTime now = DateTime.UtcNow;
                // Time is measured after each transaction. Once more than 10 ms have passed, the
                // loop waits for the end of the frame and restarts the clock, so one slow
                // transaction can still exceed the budget.
                if (now.Subtract(switchTimestamp).TotalMilliseconds > 10)
                {       // each frame should take 10 millis, after is idle until end of frame
                    yield return new WaitForEndOfFrame();
                    switchTimestamp = DateTime.UtcNow;
                }
            }
        }

        #endregion transaction 
        #endregion modifications
    }
}
