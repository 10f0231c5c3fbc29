/*
 * Counts rewarded ads and stores the count as a version-1 blob of version and count. An unknown
 * version is logged and leaves the count unchanged.
 */
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class StatisticsAds
  {
    [UnityEngine.SerializeField]
    private int rewardedAds = 0;

    public void IncRewardedAds() { rewardedAds++; }

    // ------------------------------------
    // binary serialization
    // ------------------------------------

    public void Serialize(aldetor.util.DataStream _stream)
    {
      _stream.Write(1);
      _stream.Write(rewardedAds);
    }
    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();

      if (ver == 1)
      {
        rewardedAds = _stream.ReadInt();
      }
      else
      {
        log.Err("Unknown data blob version: " + ver);
      }
    }

    public void Draw()
    {
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(StatisticsAds), false);
  }
}
