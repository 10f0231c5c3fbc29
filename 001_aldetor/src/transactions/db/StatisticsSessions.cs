/*
 * Tracks the session count, the start of the current session as Unix seconds and the total play
 * time in seconds, all in int fields. Properties convert the stored numbers to DateTime and
 * TimeSpan when read. The version-1 blob holds count, session start and play time in that order.
 */
using aldetor.transactions;
using aldetor.util;

using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class StatisticsSessions
  {
    [UnityEngine.SerializeField]
    private int count = 0;
    public int Count { get { return count; } }
    public void IncCount()
    {
      count++;
    }

    [UnityEngine.SerializeField]
    private int sessionStart = 0;
    public DateTime SessionStart { get { return TimeUtil.FromUnixtime(sessionStart); } }
    public void SetSessionStart(DateTime _time) { sessionStart = _time.ToUnixtime(); }

    [UnityEngine.SerializeField]
    private int playTime = 0;
    public TimeSpan PlayTime { get { return TimeSpan.FromSeconds(playTime); } }
    /// <summary>
    /// The running total is kept as whole seconds, so adding 3600 twice reads back through PlayTime
    /// as two hours.
    /// </summary>
    public void AddPlayTime(int _seconds)
    {
      playTime += _seconds;
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------

    public void Serialize(aldetor.util.DataStream _stream)
    {
      _stream.Write(1);
      _stream.Write(count);
      _stream.Write(sessionStart);
      _stream.Write(playTime);
    }
    /// <summary>
    /// An unknown version is logged and leaves all three values unchanged.
    /// </summary>
    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();

      if (ver == 1)
      {
        count = _stream.ReadInt();
        sessionStart = _stream.ReadInt();
        playTime = _stream.ReadInt();
      }
      else
      {
        log.Err("Unknown data blob version: " + ver);
      }
    }

    public void Draw()
    {
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(StatisticsSessions), false);
  }
}
