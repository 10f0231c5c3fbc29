// The framework's transaction log: entries written and read back, damage found and repaired, the
// backup file, and the registry that turns transactions into bytes.
using System.Collections.Generic;
using System.IO;
using aldetor.transactions;
using aldetor.util;
using Xunit;

namespace aldetor.tests
{
    /// <summary>
    /// Runs the log and the registry on a test-only note transaction, so no game rules take part.
    /// </summary>
    public class TransactionLogTests : GameTest
    {
        private enum NoteTypes
        {
            Note = 1
        }

        // a small transaction: its text is merged into the previous note when it starts with '+'
        private class NoteTransaction : TransactionV1
        {
            public string Text;

            public NoteTransaction()
            {
            }

            public NoteTransaction(ulong _db, string _text)
            {
                SetDBVersion(_db);
                Text = _text;
            }

            public override int DBIncrement { get { return 1; } }
            public override string ToJson() { return Text; }
            public override void fromJson(string _json) { Text = _json; }
            /// <summary>
            /// Casts without checking, so it holds only for notes. For example, "b" followed by
            /// "+c" merges into one "b+c".
            /// </summary>
            public override bool CanBeMerged(TransactionV1 _other) { return ((NoteTransaction)_other).Text.StartsWith("+"); }
            public override void Merge(TransactionV1 _other) { Text += ((NoteTransaction)_other).Text; }
            /// <summary>
            /// Always accepted and applies nothing, since only storage and reading are under test
            /// here.
            /// </summary>
            public override bool CheckPreConditions(TransactionDBBase _db) { return true; }
            public override void Apply(TransactionDBBase _db, bool _reapply) { }

            public override void Serialize(DataStream _stream)
            {
                // The base fields go first and Text last, and Deserialize must read them back in
                // that same order.
                base.Serialize(_stream);
                _stream.Write(Text);
            }

            public override void Deserialize(DataStream _stream)
            {
                base.Deserialize(_stream);
                Text = _stream.ReadString();
            }
        }

        /// <summary>
        /// Never registered, so the registry has no code to write it under.
        /// </summary>
        private class UnregisteredTransaction : NoteTransaction
        {
        }

        /// <summary>
        /// Each test starts with a registry that holds only the note type, under code 1, in place
        /// of the game's transactions.
        /// </summary>
        public TransactionLogTests()
        {
            TransactionV1Registry registry = new TransactionV1Registry();
            registry.RegisterTransaction(NoteTypes.Note, typeof(NoteTransaction));
            TransactionV1Manager.Instance.SetTransactionRegistry(registry);
        }

        private static TransactionManager Log { get { return TransactionManager.Instance; } }

        /// <summary>
        /// Writes straight to any file with versions 0, 1, 2 and so on, skipping the manager. It
        /// builds both log and backup contents.
        /// </summary>
        private static void write(string _file, params string[] _notes)
        {
            TransactionWriter writer = new TransactionWriter(_file);
            for (int i = 0; i < _notes.Length; ++i)
            {
                writer.WriteTransaction(new NoteTransaction((ulong)i, _notes[i]));
            }
            writer.Close();
        }

        /// <summary>
        /// Reads a file with the verifier and renders each valid entry as "version:text". HasError
        /// tells whether anything after them was rejected.
        /// </summary>
        private static string read(string _file, out bool _hasError)
        {
            TransactionVerifier verifier = new TransactionVerifier(_file);
            RunToEnd(verifier.ReadAllCo());
            _hasError = verifier.HasError;
            List<string> notes = new List<string>();
            foreach (TransactionV1 transaction in verifier.ValidatedTransactions)
            {
                notes.Add(transaction.DBVersion + ":" + ((NoteTransaction)transaction).Text);
            }
            return string.Join(" ", notes);
        }

        [Fact]
        public void StoredTransactionsAreReadBackInOrderFromAVersionOnAndMerged()
        {
            string[] notes = { "a", "b", "+c", "d" };
            for (int i = 0; i < notes.Length; ++i)
            {
                Assert.True(Log.StoreTransaction(new NoteTransaction((ulong)i, notes[i])));
            }

            List<TransactionV1> fromOne = Log.GetTransactions(1, 20);

            // Reading from version 1 merges "+c" into "b", keeping b's version 1, and leaves d at
            // version 3.
            Assert.Equal(new[] { "b+c", "d" }, fromOne.ConvertAll(t => ((NoteTransaction)t).Text));
            Assert.Equal(new ulong[] { 1, 3 }, fromOne.ConvertAll(t => t.DBVersion));
            // The limit of 1 gives only the entry at version 1.
            Assert.Equal(new ulong[] { 1 }, Log.GetTransactions(1, 1).ConvertAll(t => t.DBVersion));
            // The file itself keeps all four separate entries, so merging happens only when
            // reading.
            Assert.Equal("0:a 1:b 2:+c 3:d", read(Log.GetFileName(), out bool hasError));
            Assert.False(hasError);
        }

        [Fact]
        public void DamagedOrOutOfSequenceEntriesAreFoundAndTheLogIsRebuiltFromTheValidOnes()
        {
            write(Log.GetFileName(), "a", "b", "c");
            using (FileStream file = File.OpenWrite(Log.GetFileName()))
            {
                // Cutting 5 bytes breaks entry c, so the verifier keeps a and b and reports an
                // error.
                file.SetLength(file.Length - 5);
            }
            Assert.Equal("0:a 1:b", read(Log.GetFileName(), out bool hasError));
            Assert.True(hasError);

            // The repair rewrites the log with only the valid entries and leaves no backup file
            // behind.
            RunToEnd(Log.EnsureValidTransactionFile());
            Assert.Equal("0:a 1:b", read(Log.GetFileName(), out hasError));
            Assert.False(hasError);
            Assert.False(File.Exists(Log.GetBackupFileName()));

            // a gap in the versions counts as damage too
            Log.StoreTransaction(new NoteTransaction(3, "d"));
            Assert.Equal("0:a 1:b", read(Log.GetFileName(), out hasError));
            Assert.True(hasError);
            RunToEnd(Log.EnsureValidTransactionFile());
            Assert.Equal("0:a 1:b", read(Log.GetFileName(), out hasError));
            Assert.False(hasError);

            // an entry of an unknown format version, and one whose length runs past the file's end
            byte[] entries = File.ReadAllBytes(Log.GetFileName());
            // The test relies on the midpoint of the two-entry file being the first byte of entry
            // b, its format version. Setting it to 2 leaves only a.
            int entry = entries.Length / 2;
            entries[entry] = 2;
            File.WriteAllBytes(Log.GetFileName(), entries);
            Assert.Equal("0:a", read(Log.GetFileName(), out hasError));
            Assert.True(hasError);
            entries[entry] = 1;
            // Restores the format byte, then raises a byte of b's length so the entry runs past
            // the end of the file.
            entries[entry + 4] = 0xff;
            File.WriteAllBytes(Log.GetFileName(), entries);
            Assert.Equal("0:a", read(Log.GetFileName(), out hasError));
            Assert.True(hasError);
        }

        [Fact]
        public void TheBackupTakesOverOnlyWhenItReachesFurther()
        {
            write(Log.GetFileName(), "a", "b");
            // The backup reaches version 2, one entry further than the main file, so it replaces
            // the main file and is then deleted.
            write(Log.GetBackupFileName(), "a", "b", "c");
            RunToEnd(Log.EnsureValidTransactionFile());
            Assert.Equal("0:a 1:b 2:c", read(Log.GetFileName(), out bool hasError));
            Assert.False(File.Exists(Log.GetBackupFileName()));

            // This backup also ends at version 2, so it is no longer, and the main file keeps a, b
            // and c.
            write(Log.GetBackupFileName(), "x", "y", "z");
            RunToEnd(Log.EnsureValidTransactionFile());
            Assert.Equal("0:a 1:b 2:c", read(Log.GetFileName(), out hasError));
        }

        [Fact]
        public void TheRegistryRoundTripsKnownTransactionsAndRefusesUnknownOnes()
        {
            NoteTransaction note = new NoteTransaction(7, "hello");
            MemoryStream stream = new MemoryStream();
            Assert.True(TransactionV1Manager.Instance.Serialize(stream, note));

            stream.Position = 0;
            NoteTransaction back = Assert.IsType<NoteTransaction>(TransactionV1Manager.Instance.Deserialize(stream));
            // The base fields (version, timestamp, game version and hash) round-trip along with
            // the note's own text.
            Assert.Equal(new object[] { 7UL, note.Timestamp, note.GameVersion, note.GameHash, "hello" },
                new object[] { back.DBVersion, back.Timestamp, back.GameVersion, back.GameHash, back.Text });

            MemoryStream unknown = new MemoryStream();
            // A type without a code is refused and writes no bytes, and a stream that does not
            // hold a registered transaction gives null.
            Assert.False(TransactionV1Manager.Instance.Serialize(unknown, new UnregisteredTransaction()));
            Assert.Equal(0, unknown.Length);
            Assert.Null(TransactionV1Manager.Instance.Deserialize(new MemoryStream(new byte[] { 9, 0, 0, 0 })));
        }
    }
}
