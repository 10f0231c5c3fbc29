/*
 * Stores one tower's floors, boosts, suspend state and crew. Floors are reached through a
 * dictionary keyed by floor id and built lazily from the serialized list. Floors created by
 * GetFloor join that dictionary, which is what Serialize writes. The version-3 blob holds the id,
 * suspend state, floor count and floors, boosts and crew in that order. Older versions stop
 * earlier and leave boosts or crew as they were.
 */
using aldetor.util;
using aldetor.transactions;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTower
  {
    [UnityEngine.SerializeField]
    private string towerId;
    public string TowerId { get { return towerId; } }

    [UnityEngine.SerializeField]
    private List<TowersTowerFloor> floors = new List<TowersTowerFloor>();

    private Dictionary<int, TowersTowerFloor> floorLookup = null;
    /// <summary>
    /// Builds the dictionary only once. Duplicate floor ids in the list keep only the first entry.
    /// </summary>
    private void ensureFloorLookup()
    {
      if (floorLookup == null)
      {
        floorLookup = new Dictionary<int, TowersTowerFloor>();
        for (int i = 0; i < floors.Count; ++i)
        {
          TowersTowerFloor entry = floors[i];
          if (!floorLookup.ContainsKey(entry.FloorId))
          {
            floorLookup.Add(entry.FloorId, entry);
          }
        }
      }
    }

    [UnityEngine.SerializeField]
    private TowersTowerBoosts boosts = new TowersTowerBoosts();
    public TowersTowerBoosts Boosts { get { return boosts; } }

    [UnityEngine.SerializeField]
    private TowersTowerSuspendState suspendState = new TowersTowerSuspendState();
    public TowersTowerSuspendState SuspendState { get { return suspendState; } }


    [UnityEngine.SerializeField]
    private TowersTowerCrew crew = new TowersTowerCrew();
    public TowersTowerCrew Crew { get { return crew; } }


    public TowersTower() { }
    public TowersTower(string _towerId) { towerId = _towerId; }

    /// <summary>
    /// Returns the largest floor id in the dictionary whatever its level, including floors GetFloor
    /// has just created; it returns 0 when there are none.
    /// </summary>
    public int GetHighestFloorId()
    {
      ensureFloorLookup();

      int highestId = 0;
      foreach (var item in floorLookup)
      {
        if (item.Key > highestId)
          highestId = item.Key;
      }

      return highestId;
    }




    /// <summary>
    /// Asking for floor 7 on a tower without it adds an empty floor 7. That floor is then counted
    /// by GetHighestFloorId and serialized.
    /// </summary>
    public TowersTowerFloor GetFloor(int _floorId)
    {
      ensureFloorLookup();

      if (!floorLookup.ContainsKey(_floorId))
      {
        var floor = new TowersTowerFloor(_floorId);
        floorLookup.Add(floor.FloorId, floor);
      }

      return floorLookup[_floorId];
    }

    /// <summary>
    /// Unlike GetHighestFloorId, this counts only floors whose Level is above zero. For example,
    /// floors 1 to 4 with floor 4 at level 0 give 3.
    /// </summary>
    public int HighestFloor
    {
      get
      {
        ensureFloorLookup();

        int high = 0;
        foreach (var item in floorLookup)
        {
          if (item.Value.Level > 0 && item.Value.FloorId > high)
          {
            high = item.Value.FloorId;
          }
        }

        return high;
      }
    }

    /// <summary>
    /// Ids assigned on any floor go into one set. Crew members whose id is in the set are left out,
    /// and the result keeps the crew list's order.
    /// </summary>
    public List<TowersTowerCrewMember> GetUnassignedCrewMembers()
    {
      ensureFloorLookup();
      var assignedIds = new HashSet<string>();

      foreach (var item in floorLookup)
      {
        var assigned = item.Value.GetAssignedCrewMembers();
        for (int i = 0; i < assigned.Count; ++i)
        {
          assignedIds.Add(assigned[i]);
        }
      }

      var unassigned = new List<TowersTowerCrewMember>();

      var allcrewmembers = crew.GetAllCrewMembers();
      for (int i = 0; i < allcrewmembers.Count; ++i)
      {
        if (!assignedIds.Contains(allcrewmembers[i].Id))
        {
          unassigned.Add(allcrewmembers[i]);
        }
      }

      return unassigned;
    }




    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      ensureFloorLookup();

      // This number must match the last branch of Deserialize, and the write order below must
      // match its read order.
      _stream.Write(3);

      _stream.Write(towerId);

      suspendState.Serialize(_stream);

      _stream.Write(floorLookup.Count);
      foreach (var floor in floorLookup)
      {
        floor.Value.Serialize(_stream);
      }

      boosts.Serialize(_stream);

      crew.Serialize(_stream);
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      // This call comes first because the dictionary starts as null and is cleared below. A
      // repeated floor id in the blob makes Add throw.
      ensureFloorLookup();

      int ver = _stream.ReadInt();

      if (ver == 1)
      {
        towerId = _stream.ReadString();

        suspendState.Deserialize(_stream);

        int count = _stream.ReadInt();
        floorLookup.Clear();
        for (int i = 0; i < count; ++i)
        {
          TowersTowerFloor floor = new TowersTowerFloor();
          floor.Deserialize(_stream);

          floorLookup.Add(floor.FloorId, floor);
        }
      }
      else if (ver == 2)
      {
        towerId = _stream.ReadString();

        suspendState.Deserialize(_stream);

        int count = _stream.ReadInt();
        floorLookup.Clear();
        for (int i = 0; i < count; ++i)
        {
          TowersTowerFloor floor = new TowersTowerFloor();
          floor.Deserialize(_stream);

          floorLookup.Add(floor.FloorId, floor);
        }

        boosts.Deserialize(_stream);
      }

      else if (ver == 3)
      {
        towerId = _stream.ReadString();

        suspendState.Deserialize(_stream);

        int count = _stream.ReadInt();
        floorLookup.Clear();
        for (int i = 0; i < count; ++i)
        {
          TowersTowerFloor floor = new TowersTowerFloor();
          floor.Deserialize(_stream);

          floorLookup.Add(floor.FloorId, floor);
        }

        boosts.Deserialize(_stream);
        crew.Deserialize(_stream);
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    public void Draw()
    {

    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTower), false);
  }
}
