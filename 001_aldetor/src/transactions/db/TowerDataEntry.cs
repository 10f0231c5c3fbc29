/*
 * Records per-floor levels and unlock-upgrade counts for one tower, with one-based floor numbers
 * stored at list index floor - 1. Setters grow the lists with zeros so any positive floor can be
 * written, and getters return 0 for floors outside the lists. The blob holds the tower id followed
 * by both lists, each as a count and then its values. lastSuspendTs backs LastSuspend but is not
 * written to the binary blob.
 */
using aldetor.util;
using aldetor.transactions;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowerDataEntry
  {
    [UnityEngine.SerializeField]
    private string towerId;
    public string TowerId { get { return towerId; } }

    public List<int> levels = new List<int>();
    public List<int> unlockUpgrades = new List<int>();

    [UnityEngine.SerializeField]
    private int lastSuspendTs = 0;

    // accessors
    public DateTime LastSuspend { get { return TimeUtil.FromUnixtime(lastSuspendTs); } }

    // ctor
    public TowerDataEntry() { }
    public TowerDataEntry(string _id) { towerId = _id; }

    /// <summary>
    /// Scans from the end and returns the highest floor with a level above zero. For example,
    /// levels [3, 0, 2, 0] give 3, and an empty or all-zero list gives 0.
    /// </summary>
    public int GetFloorCount()
    {
      for (int i = levels.Count - 1; i >= 0; --i)
      {
        if (levels[i] > 0)
        {
          return (i + 1);
        }
      }

      return 0;
    }

    /// <summary>
    /// Floor 3 on an empty list pads it to [0, 0, level]. Floor 0 or below changes nothing, because
    /// idx is negative, the padding loop never runs and the guarded write is skipped.
    /// </summary>
    public void SetLevel(int _floor, int _level)
    {
      int idx = _floor - 1;

      while (levels.Count <= idx)
      {
        levels.Add(0);
      }

      if (idx >= 0)
      {
        levels[idx] = _level;
      }
    }
    public int GetLevel(int _floor)
    {
      int idx = _floor - 1;

      if (idx >= 0 && idx < levels.Count)
      {
        return levels[idx];
      }

      return 0;
    }

    public int GetUnlockUpgradeCount(int _floor)
    {
      int idx = _floor - 1;

      if (idx >= 0 && idx < unlockUpgrades.Count)
      {
        return unlockUpgrades[idx];
      }

      return 0;
    }
    /// <summary>
    /// Uses the same padding rule as SetLevel; here _level is the stored upgrade count.
    /// </summary>
    public void SetUnlockUpgradeCount(int _floor, int _level)
    {
      int idx = _floor - 1;

      while (unlockUpgrades.Count <= idx)
      {
        unlockUpgrades.Add(0);
      }

      if (idx >= 0)
      {
        unlockUpgrades[idx] = _level;
      }
    }


    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(DataStream _stream)
    {
      // 2 : added array with unlocked upgrades
      _stream.Write(2);

      _stream.Write(towerId);
      _stream.Write(levels.Count);

      for (int i = 0; i < levels.Count; ++i)
      {
        _stream.Write(levels[i]);
      }

      _stream.Write(unlockUpgrades.Count);

      for (int i = 0; i < unlockUpgrades.Count; ++i)
      {
        _stream.Write(unlockUpgrades[i]);
      }
    }
    public void Deserialize(DataStream _stream)
    {
      int ver = _stream.ReadInt();

      // A version 1 blob has no upgrade array, so unlockUpgrades keeps its current contents.
      if (ver == 1)
      {
        towerId = _stream.ReadString();

        int count = _stream.ReadInt();
        // The list is cleared before reading so loaded values replace existing ones instead of
        // being appended.
        levels.Clear();

        for (int i = 0; i < count; ++i)
        {
          levels.Add(_stream.ReadInt());
        }
      }
      else if (ver == 2)
      {
        towerId = _stream.ReadString();

        int count = _stream.ReadInt();
        levels.Clear();

        for (int i = 0; i < count; ++i)
        {
          levels.Add(_stream.ReadInt());
        }

        count = _stream.ReadInt();
        unlockUpgrades.Clear();

        for (int i = 0; i < count; ++i)
        {
          unlockUpgrades.Add(_stream.ReadInt());
        }
      }
      else
      {
        log.Err("Unknown data blob version: " + ver);
      }
    }

    public void Draw()
    {
    }


    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowerDataEntry), false);
  }
}
