/*
 * Stores the credit balance together with the Unix time of its last change. Both are written as a
 * version-1 blob of version, credits and timestamp.
 */
using aldetor.util;
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class InventoryCurrencies
  {
    [UnityEngine.SerializeField]
    private double creditsValue = 0;
    [UnityEngine.SerializeField]
    private int creditsTimestamp = 0;

    public double Credits { get { return creditsValue; } }
    /// <summary>
    /// Value and timestamp are set together, so the timestamp matches the balance it was stored
    /// with.
    /// </summary>
    public void SetCredits(double _credits, DateTime _timestamp) { creditsValue = _credits; creditsTimestamp = _timestamp.ToUnixtime(); }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      _stream.Write(1);
      _stream.Write(creditsValue);
      _stream.Write(creditsTimestamp);
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      // Fields are read in the order Serialize writes them; an unknown version leaves both
      // unchanged.
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        creditsValue = _stream.ReadDouble();
        creditsTimestamp = _stream.ReadInt();
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(InventoryCurrencies), false);
  }
}
