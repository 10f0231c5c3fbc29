/*
 * Holds the player's currencies as a versioned binary blob: version 1 followed by the currencies'
 * own blob. An unknown version is logged and leaves the currencies unchanged. The field v backs
 * DBVersion but is not written to the binary blob.
 */
using aldetor.util;
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class Inventory
  {
    [UnityEngine.SerializeField]
    protected jsonlong v = new jsonlong();
    public ulong DBVersion { get { return v.ULongValue; } }

    [UnityEngine.SerializeField]
    public InventoryCurrencies currencies = new InventoryCurrencies();

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(DataStream _stream)
    {
      _stream.Write(1);
      currencies.Serialize(_stream);
    }

    public void Deserialize(DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
        currencies.Deserialize(_stream);
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(Inventory), false);
  }
}
