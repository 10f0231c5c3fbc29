/*
 * Appends transaction records to a file in the framing the reader expects, one flushed record per
 * call.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace aldetor.transactions
{
    public class TransactionWriter
    {
        private FileStream transactionFile;

        public TransactionWriter(string _file)
        {
            transactionFile = File.Open(_file, FileMode.Append);
        }
        
        public bool WriteTransaction(TransactionV1 _transaction)
        {
            MemoryStream stream = new MemoryStream();
            // If serialization fails, nothing reaches the file.
            if (!TransactionV1Manager.Instance.Serialize(stream, _transaction))
            {
                return false;
            }
            
            byte[] data = stream.ToArray();
            byte[] digest;
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                digest = md5.ComputeHash(data);
            }

            // Record layout: version byte 1, the payload length as 4 bytes in BitConverter's
            // machine byte order, the payload, then its 16-byte MD5 digest.
            transactionFile.WriteByte(1);
            transactionFile.Write(BitConverter.GetBytes(data.Length), 0, 4);
            transactionFile.Write(data, 0, data.Length);
            transactionFile.Write(digest, 0, digest.Length);
            // Each record is flushed out of the stream's buffer before the method returns.
            transactionFile.Flush();
            
            return true;
        }
        
        public void Close()
        {
            if (transactionFile != null)
            {
                transactionFile.Flush();
                transactionFile.Close();
                transactionFile = null;
            }
        }

    }
}
