/*
 * Saved state of a tower while the player is away: the leave time as Unix seconds, a pending idle
 * reward flag, and per-floor suspend states. GetFloor returns the state for a floor and creates
 * and stores an empty one on the first request. ClearFloors drops all of them. Serialization
 * writes version 1, the leave time, the flag, a count, then each floor.
 */
using aldetor.util;
using aldetor.transactions;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerSuspendState
  {
    [UnityEngine.SerializeField]
    private int leaveTime = 0;
    /// <summary>
    /// The time is held as whole Unix seconds in an int, and this converts it back to a DateTime.
    /// </summary>
    public DateTime LeaveTime { get { return TimeUtil.FromUnixtime(leaveTime); } }
    public void SetLeaveTime(DateTime _time) { leaveTime = _time.ToUnixtime(); }
    // the old LeaveTowerTransaction (v1) sets the same leave time
    public void SetLeaveTime_deprectaed(DateTime _time) { SetLeaveTime(_time); }

    [UnityEngine.SerializeField]
    private bool pendingIdleReward = false;
    public bool PendingIdleReward { get { return pendingIdleReward; } }
    /// <summary>
    /// The flag stays set until ClearPendingIdleReward is called.
    /// </summary>
    public void SetPendingIdleReward() { pendingIdleReward = true; }
    public void ClearPendingIdleReward() { pendingIdleReward = false; }

    [UnityEngine.SerializeField]
    private List<TowersTowerFloorSuspendState> floors = new List<TowersTowerFloorSuspendState>();

    public void ClearFloors() { floors.Clear(); }

    /// <summary>
    /// Never returns null. Asking for an unknown floor adds an empty entry, so even lookups grow
    /// the list that gets saved.
    /// </summary>
    public TowersTowerFloorSuspendState GetFloor(int _floorId)
    {
      for (int i = 0; i < floors.Count; ++i)
      {
        if (floors[i].FloorId == _floorId)
          return floors[i];
      }

      var floor = new TowersTowerFloorSuspendState(_floorId);
      floors.Add(floor);
      return floor;
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      _stream.Write(leaveTime);
      _stream.Write(pendingIdleReward);

      _stream.Write(floors.Count);
      for (int i = 0; i < floors.Count; ++i)
        floors[i].Serialize(_stream);
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        leaveTime = _stream.ReadInt();
        pendingIdleReward = _stream.ReadBool();

        int count = _stream.ReadInt();
        // The floors are cleared before reading. With an unknown version only an error is logged,
        // and the leave time, flag and floors are kept.
        floors.Clear();
        for (int i = 0; i < count; ++i)
        {
          var floor = new TowersTowerFloorSuspendState();
          floor.Deserialize(_stream);
          floors.Add(floor);
        }
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTowerSuspendState), false);
  }
}
