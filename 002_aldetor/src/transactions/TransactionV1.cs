/*
 * Defines the abstract version-1 transaction and the JSON shapes used to export it. A transaction
 * carries a DB version, a creation timestamp, the game version and a build hash. Serialize and
 * Deserialize move those fields through a DataStream in one fixed order, while the IP and server
 * time stay in memory only. jsonlong stores a 64-bit value as two 32-bit int fields plus a
 * signedness flag, and TransactionV1Json packs the base fields together with a numeric command
 * code.
 */
using System;
using aldetor.firebuild;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{

[System.Serializable]
public class jsonlong
{
	public int h = 0;
	public int l = 0;
	public int u = 0;

	public static jsonlong From(ulong _val)
	{
		// Example: 0x0000000100000002 gives h = 1 and l = 2, and u = 1 marks the value as
		// unsigned.
		return new jsonlong() {
			h = (int) ((_val >> 32) & 0xffffffff),
			l = (int) ((_val >>  0) & 0xffffffff),
			u = 1
		};
	}

	public static jsonlong From(long _val)
	{
		return new jsonlong() {
			h = (int) ((_val >> 32) & 0xffffffff),
			l = (int) ((_val >>  0) & 0xffffffff),
			u = 0
		};
	}
	
	public bool Unsigned
	{
		get { return u == 1; }
	}

	public long LongValue
	{
		get {
			long ret = 0;
			// The 0xffffffff masks undo sign extension. l = -1 casts to long -1, and masking
			// leaves 0x00000000ffffffff, so it fills only the low half.
			ret |= ((long) h & 0xffffffff) << 32;
			ret |= ((long) l & 0xffffffff);
			return ret;
		}
	}
	
	public ulong ULongValue
	{
		get {
			ulong ret = 0;
			ret |= (((ulong) h & 0xffffffff) << 32);
			ret |= (((ulong) l & 0xffffffff));
			return ret;
		}
	}
};


[System.Serializable]
public class TransactionV1Json
{
	public int cmd;
	public jsonlong db;
	public jsonlong ts;
	public string gv;
	public string gh;

	public TransactionV1Json(TransactionV1 _transaction)
	{
		cmd = TransactionV1Manager.Instance.GetTypeOfTransaction(_transaction);
		this.db = jsonlong.From(_transaction.DBVersion);
		ts = jsonlong.From(_transaction.Timestamp);
		gv = _transaction.GameVersion;
		gh = _transaction.GameHash;
	}
}

[System.Serializable]
public class jsonIntInt
{
	public int k;
	public int v;

	public jsonIntInt(int _k, int _v)
	{
		k = _k;
		v = _v;
	}
};

[System.Serializable]
public class jsonIntString
{
	public int k;
	public string v;

	public jsonIntString(int _k, string _v)
	{
		k = _k;
		v = _v;
	}
};

[System.Serializable]
public class jsonStringString
{
	public string k;
	public string v;

	public jsonStringString(string _k, string _v)
	{
		k = _k;
		v = _v;
	}
};

[System.Serializable]
public class jsonStringInt
{
	public string k;
	public int v;

	public jsonStringInt(string _k, int _v)
	{
		k = _k;
		v = _v;
	}
};

[System.Serializable]
public class jsonIntDouble
{
	public int k;
	public double v;

	public jsonIntDouble(int _k, double _v)
	{
		k = _k;
		v = _v;
	}
};
	
public abstract class TransactionV1
{
    // Runtime Only
	private string ip;
    private DateTime serverTime;
    
    // Serialized
    private string gameVersion;
    private string gameHash;
    private ulong dbVersion;
    private long timestamp;

    /// <summary>
    /// Amount this transaction advances the DB version; the verifier expects the next record's
    /// DBVersion to equal this one's plus DBIncrement.
    /// </summary>
    public abstract int DBIncrement
    {
        get;
    }
    
    public abstract string ToJson();
    public abstract void fromJson(string _json);
    
	public abstract bool CanBeMerged(TransactionV1 _other);
	public abstract void Merge(TransactionV1 _other);
	
    public abstract bool CheckPreConditions(TransactionDBBase _db);
    public abstract void Apply(TransactionDBBase _db, bool _reapply);
    

    protected TransactionV1()
    {
        gameVersion = Application.version;
        gameHash = ClientBuildConfigManager.Instance.BuildHash;
        // Timestamp holds UTC ticks taken at construction; Deserialize and fromJson overwrite it
        // with the stored value.
        timestamp = DateTime.UtcNow.Ticks;
    }
    
    public string IP
    {
        get { return ip; }
    }

    public void SetIP(string _ip)
    {
        ip = _ip;
    }
    
    public DateTime ServerTime
    {
        get { return serverTime; }
    }

    public void SetServerTime(DateTime _time)
    {
        serverTime = _time;
    }
    
    public string GameVersion
    {
        get { return gameVersion; }
    }
    
    public string GameHash
    {
        get { return gameHash; }
    }

    public ulong DBVersion
    {
        get { return dbVersion; }
    }
    
    public long Timestamp
    {
        get { return timestamp; }
    }
    
    public void SetDBVersion(ulong _dbVersion)
    {
        dbVersion = _dbVersion;
    }

    /// <summary>
    /// Field order here must match Deserialize exactly. Overrides that add fields keep the stream
    /// readable only if both sides write and read them in the same position.
    /// </summary>
    public virtual void Serialize(DataStream _stream)
    {
        _stream.Write(dbVersion);
        _stream.Write(timestamp);
        _stream.Write(gameVersion);
        _stream.Write(gameHash);
    }

    
    public virtual void Deserialize(DataStream _stream)
    {
        dbVersion = _stream.ReadULong();
        timestamp = _stream.ReadLong();
        gameVersion = _stream.ReadString();
        gameHash = _stream.ReadString();
    }

    public virtual void Draw()
    {
        
    }

	/// <summary>
	/// Restores only the shared base fields from the parsed JSON and leaves ip and serverTime
	/// untouched.
	/// </summary>
	protected void fromJson(TransactionV1Json _json)
	{
        dbVersion = _json.db.ULongValue;
        timestamp = _json.ts.LongValue;
        gameVersion = _json.gv;
        gameHash = _json.gh;
	}
}

}
