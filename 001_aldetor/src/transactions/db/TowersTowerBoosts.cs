/*
 * Keeps a tower's timed boosts, with at most one entry per TowerBoostType, because AddBoost
 * removes any entry of that type first. Each entry stores its start as Unix seconds and its
 * duration in seconds, and StartTime and EndTime are derived from these. Extend and Reduce change
 * only these two numbers. Serialization writes version 1 and a count, and each entry then writes
 * its own version 1 and fields.
 */
using aldetor.util;
using aldetor.transactions;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerBoosts
  {
    public enum TowerBoostType
    {
      DoubleIncome,
    }

    [System.Serializable]
    public class TowerBoostEntry
    {
      [UnityEngine.SerializeField]
      private TowerBoostType type;
      public TowerBoostType Type { get { return type; } }

      [UnityEngine.SerializeField]
      private int startTime = 0;
      public DateTime StartTime { get { return TimeUtil.FromUnixtime(startTime); } }

      [UnityEngine.SerializeField]
      private int duration = 0;
      /// <summary>
      /// The end is start plus duration. For example, a start of 1000 and a duration of 3600 give
      /// 4600.
      /// </summary>
      public DateTime EndTime { get { return TimeUtil.FromUnixtime(startTime + duration); } }

      public TowerBoostEntry() { }
      public TowerBoostEntry(TowerBoostType _type, DateTime _start, TimeSpan _duration)
      {
        type = _type;
        startTime = _start.ToUnixtime();
        // The cast drops fractional seconds, so 90.7 seconds is stored as 90.
        duration = (int)_duration.TotalSeconds;
      }

      /// <summary>
      /// Only the end is checked, so an entry whose start lies in the future still counts as
      /// active.
      /// </summary>
      public bool IsActive(DateTime _now) { return _now < EndTime; }

      /// <summary>
      /// Lengthens from the end. For example, a duration of 3600 extended by 1800 moves the end
      /// 1800 seconds later.
      /// </summary>
      public void Extend(TimeSpan _duration) { duration += (int)_duration.TotalSeconds; }

      // the end stays; the start moves on by the time already counted off
      public void Reduce(TimeSpan _duration)
      {
        // For example, a start of 1000 with a duration of 3600, reduced by 600, becomes a start of
        // 1600 with a duration of 3000, and the end stays at 4600.
        int seconds = (int)_duration.TotalSeconds;
        startTime += seconds;
        duration -= seconds;
      }

      public void Serialize(aldetor.util.DataStream _stream)
      {
        _stream.Write(1);
        _stream.Write((int)type);
        _stream.Write(startTime);
        _stream.Write(duration);
      }

      public void Deserialize(aldetor.util.DataStream _stream)
      {
        int ver = _stream.ReadInt();
        if (ver == 1)
        {
          type = (TowerBoostType)_stream.ReadInt();
          startTime = _stream.ReadInt();
          duration = _stream.ReadInt();
        }
        else
          log.Err("Unknown data blob version: " + ver);
      }
    }

    [UnityEngine.SerializeField]
    private List<TowerBoostEntry> boosts = new List<TowerBoostEntry>();

    /// <summary>
    /// Returns the first entry of that type, or null.
    /// </summary>
    public TowerBoostEntry GetBoost(TowerBoostType _type)
    {
      for (int i = 0; i < boosts.Count; ++i)
      {
        if (boosts[i].Type == _type)
          return boosts[i];
      }
      return null;
    }

    public void AddBoost(TowerBoostType _type, DateTime _start, TimeSpan _duration)
    {
      // Adding a type that already exists replaces it with a fresh start and duration; the old
      // time is not added on.
      RemoveBoost(_type);
      boosts.Add(new TowerBoostEntry(_type, _start, _duration));
    }

    public void RemoveBoost(TowerBoostType _type)
    {
      // Does nothing when no entry of that type exists.
      TowerBoostEntry entry = GetBoost(_type);
      if (entry != null)
        boosts.Remove(entry);
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      _stream.Write(boosts.Count);
      for (int i = 0; i < boosts.Count; ++i)
        boosts[i].Serialize(_stream);
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        int count = _stream.ReadInt();
        // The list is cleared before reading, so entries are not appended twice. With an unknown
        // version the list stays as it was.
        boosts.Clear();
        for (int i = 0; i < count; ++i)
        {
          TowerBoostEntry entry = new TowerBoostEntry();
          entry.Deserialize(_stream);
          boosts.Add(entry);
        }
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTowerBoosts), false);
  }
}
