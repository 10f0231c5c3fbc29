/*
 * Groups meta, session and ad statistics into one versioned blob made of each part's own blob, in
 * a fixed order. Deserialize picks how many parts to read from the blob version. A version 1 or 2
 * blob leaves the later parts at their current values, and an unknown version reads nothing
 * further and is logged.
 */
using aldetor.util;
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class Statistics
  {
    [UnityEngine.SerializeField]
    protected jsonlong v = new jsonlong();
    public ulong DBVersion { get { return v.ULongValue; } }

    [UnityEngine.SerializeField]
    public StatisticsMeta meta = new StatisticsMeta();
    [UnityEngine.SerializeField]
    public StatisticsSessions sessions = new StatisticsSessions();
    [UnityEngine.SerializeField]
    public StatisticsAds ads = new StatisticsAds();

    // ------------------------------------
    // binary serialization
    // ------------------------------------

    // blob versions
    // 1 : meta only
    // 2 : added sessioncount, playtime and sessionstart
    // 3 : added ads

    public void Serialize(DataStream _stream)
    {
      // This number must match the highest version Deserialize handles, and the part order here
      // must match its read order.
      _stream.Write(3);

      meta.Serialize(_stream);
      sessions.Serialize(_stream);
      ads.Serialize(_stream);
    }
    public void Deserialize(DataStream _stream)
    {
      int ver = _stream.ReadInt();

      if (ver == 1)
      {
        meta.Deserialize(_stream);
      }
      else if (ver == 2)
      {
        meta.Deserialize(_stream);
        sessions.Deserialize(_stream);
      }
      else if (ver == 3)
      {
        meta.Deserialize(_stream);
        sessions.Deserialize(_stream);
        ads.Deserialize(_stream);
      }
      else
      {
        log.Err("Unknown data blob version: " + ver);
      }

    }

    public void Draw()
    {
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(Statistics), false);
  }
}
