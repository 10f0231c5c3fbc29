/*
 * Turns transactions into bytes and back, using a registry that maps each transaction type to a
 * numeric code, and checks framed file entries before decoding them. A registry must be set with
 * SetTransactionRegistry before any other call; until then each method logs an error and returns
 * 0, null or false. Serialize writes the code as four bytes followed by the transaction's own
 * fields through DataStream, and Deserialize reads that same layout back, so both sides depend on
 * the same registry.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;
using aldetor.logging;
using aldetor.util;

namespace aldetor.transactions
{
/** Manages the transaction registry */
public class TransactionV1Manager
{
    static TransactionV1Manager instance;
    public static TransactionV1Manager Instance  {
        get {
            if (instance == null) {
                instance = new TransactionV1Manager();
            }
            return instance;
        }
    }

    TransactionV1Registry transactionRegistry;
    
    static readonly aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(TransactionV1Manager), false);

    public void SetTransactionRegistry(TransactionV1Registry _registry) {
        transactionRegistry = _registry;
    }

    public int GetTypeOfTransaction(TransactionV1 _transaction)
    {
        if (transactionRegistry == null) {
            log.Err("Called GetTypeOfTransaction() before seting TransactionRegistry!");
            return 0;
        }
        return transactionRegistry.GetTypeOfTransaction(_transaction);
    }

    public Type GetType(int _transactionCode)
    {
        if (transactionRegistry == null) {
            log.Err("Called GetType() before seting TransactionRegistry!");
            return null;
        }
        return transactionRegistry.GetType(_transactionCode);
    }

    public bool Serialize(MemoryStream _stream, TransactionV1 _transaction)
    {
        if (transactionRegistry == null) {
            log.Err("Called Serialize() before seting TransactionRegistry!");
            return false;
        }
        Type type = _transaction.GetType();
        int transactionCode = transactionRegistry.GetTypeOfTransaction(type);
        // A code of 0 is treated as unregistered, and the method returns before writing anything,
        // so the stream is left as it was.
        if (transactionCode == 0) {
            log.Err("Cannot serialize unknown transaction of type: " + _transaction.GetType());
            return false;
        }
        
		// BitConverter stores the int code as four bytes in the platform's byte order, which
		// Deserialize reads back with ToInt32.
		byte[] _transactionCode =  BitConverter.GetBytes(transactionCode);
		_stream.Write(_transactionCode, 0, _transactionCode.Length);
		
        DataStream _data = new DataStream(_stream);
        _transaction.Serialize(_data);
        return true;
    }

    public TransactionV1 Deserialize(MemoryStream _stream)
    {
        if (transactionRegistry == null) {
            log.Err("Called Deserialize() before seting TransactionRegistry!");
            return null;
        }

        byte[] _transactionCodeBytes = new byte[4];
        _stream.Read(_transactionCodeBytes, 0, 4);
        int _transactionCode = BitConverter.ToInt32(_transactionCodeBytes, 0);
        
        Type transType = transactionRegistry.GetType(_transactionCode);
        
        if(transType != null) {
	        // Activator.CreateInstance needs the registered type to have a public parameterless
	        // constructor; the instance's own Deserialize then fills its fields.
	        TransactionV1 transaction = (TransactionV1)Activator.CreateInstance(transType);
	        DataStream _data = new DataStream(_stream);
	        transaction.Deserialize(_data);
	        return transaction;
        } else {
	        log.Err("Unknown transaction type code: " + _transactionCode);
	        return null;
        }

    }

    /// <summary>
    /// Reads one entry laid out as a 4-byte length, that many data bytes and a 16-byte MD5 of the
    /// data. A short read at any step, a length beyond the file's end or a hash mismatch returns
    /// null, and the data is decoded only after the hash matches.
    /// </summary>
    public TransactionV1 VerifyTransactionV1Entry(FileStream _file)
    {
        byte[] _byteSize = new byte[4];
        if (_file.Read(_byteSize, 0, 4) != 4) {
            return null;
        }
        int size = BitConverter.ToInt32(_byteSize, 0);
        if (size < 0 || size > _file.Length - _file.Position) {
            return null;
        }

        byte[] _data = new byte[size];
        if (_file.Read(_data, 0, size) != size) {
            return null;
        }

        byte[] _hash = new byte[16];
        if (_file.Read(_hash, 0, 16) != 16) {
            return null;
        }

        byte[] _testHash;
        using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider()) {
            _testHash = md5.ComputeHash(_data);
        }
        if (!DataUtil.CompareByteArray(_hash, _testHash)) {
            return null;
        }
        
        return Deserialize(new MemoryStream(_data));
    }
}
}
