/*
 * Reads transaction records one at a time from a file. It reads a leading version byte, then hands
 * the stream to the version-1 handler for the rest of the record. Once the end is hit or a record
 * fails, the reader latches that state, and every later ReadNext returns null.
 */
using System.IO;

namespace aldetor.transactions
{
    public class TransactionReader
    {
        private FileStream transactionFile;
        private bool hasError = false;
        private bool endReached = false;
        
        private byte[] versionDataBuffer = new byte[1];
        
        public TransactionReader(string _file)
        {
            // OpenOrCreate turns a missing file into a new empty one, so the first read simply
            // reports the end.
            transactionFile = File.Open(_file, FileMode.OpenOrCreate);
        }
        
        public bool HasError { get { return hasError; } }
        public bool EndReached { get { return endReached; } }
        
        public TransactionV1 ReadNext()
        {
            if (transactionFile == null || hasError || endReached)
            {
                return null;
            }
            
            int readBytes = transactionFile.Read(versionDataBuffer, 0, 1);
            if (readBytes == 0)
            {
                endReached = true;
                return null;
            }

            byte version = versionDataBuffer[0];
            if (version == 1)
            {
                TransactionV1 ret = TransactionV1Manager.Instance.VerifyTransactionV1Entry(transactionFile);
                if (ret != null)
                {
                    return ret;
                }
            }

            hasError = true;
            return null;
        }

        public void Close()
        {
            if (transactionFile != null)
            {
                transactionFile.Close();
                transactionFile = null;
            }
        }
    }
}
