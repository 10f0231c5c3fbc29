/*
 * Saved state of one tower floor: its level, research level, claimed flag, the indices of bought
 * ships, and crew assignments keyed by ship and slot. The crew slots are a private list searched
 * linearly. AssignCrewMember fills or overwrites a slot, ResignCrewMember removes one, and the
 * getters collect ids for one ship or for the whole floor. Serialization writes version 1, the
 * scalar fields, the bought ships, then each slot as ship, slot and id.
 */
using aldetor.util;
using aldetor.transactions;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerFloor
  {
    /// <summary>
    /// One assignment of a crew member to a slot on a ship. AssignCrewMember keeps at most one
    /// entry per ship and slot pair.
    /// </summary>
    [System.Serializable]
    private class CrewSlot
    {
      public int ship;
      public int slot;
      public string crewMemberId;
    }

    [UnityEngine.SerializeField]
    private int floorId = 0;
    public int FloorId { get { return floorId; } }

    [UnityEngine.SerializeField]
    private int level = 0;
    public int Level { get { return level; } }
    public void SetLevel(int _level) { level = _level; }

    [UnityEngine.SerializeField]
    private int researchLevel = 0;
    public int ResearchLevel { get { return researchLevel; } }
    public void SetResearchLevel(int _level) { researchLevel = _level; }

    [UnityEngine.SerializeField]
    private bool claimed = false;
    public bool IsClaimed { get { return claimed; } }
    /// <summary>
    /// The flag can only be set here, never cleared.
    /// </summary>
    public void SetClaimed() { claimed = true; }

    [UnityEngine.SerializeField]
    private List<int> boughtShips = new List<int>();
    public bool HasBoughtShip(int _shipIdx) { return boughtShips.Contains(_shipIdx); }
    public void MarkShipBought(int _shipIdx)
    {
      if (!boughtShips.Contains(_shipIdx))
        boughtShips.Add(_shipIdx);
    }

    [UnityEngine.SerializeField]
    private List<CrewSlot> crewSlots = new List<CrewSlot>();

    public TowersTowerFloor() { }
    public TowersTowerFloor(int _floorId) { floorId = _floorId; }

    private CrewSlot findCrewSlot(int _shipIdx, int _slot)
    {
      for (int i = 0; i < crewSlots.Count; ++i)
      {
        // An entry matches only when both the ship and the slot are equal.
        if (crewSlots[i].ship == _shipIdx && crewSlots[i].slot == _slot)
          return crewSlots[i];
      }
      return null;
    }

    public void AssignCrewMember(int _shipIdx, int _slot, string _crewMemberId)
    {
      CrewSlot entry = findCrewSlot(_shipIdx, _slot);
      // An empty slot gets a new entry; a filled slot just has its crew member id overwritten.
      if (entry == null)
      {
        entry = new CrewSlot();
        entry.ship = _shipIdx;
        entry.slot = _slot;
        crewSlots.Add(entry);
      }
      entry.crewMemberId = _crewMemberId;
    }

    public void ResignCrewMember(int _shipIdx, int _slot)
    {
      CrewSlot entry = findCrewSlot(_shipIdx, _slot);
      // Removing an empty slot does nothing.
      if (entry != null)
        crewSlots.Remove(entry);
    }

    public string GetAssignedCrewMember(int _shipIdx, int _slot)
    {
      CrewSlot entry = findCrewSlot(_shipIdx, _slot);
      // Returns null for an empty slot.
      return entry != null ? entry.crewMemberId : null;
    }

    public bool HasAssignedCrewMember(int _shipIdx)
    {
      // True when the ship has at least one filled slot.
      return GetAssignedCrewMembers(_shipIdx).Count > 0;
    }

    public List<string> GetAssignedCrewMembers()
    {
      // Builds a new list on each call, holding ids from every ship in the order the slots were
      // added.
      List<string> ids = new List<string>();
      for (int i = 0; i < crewSlots.Count; ++i)
        ids.Add(crewSlots[i].crewMemberId);
      return ids;
    }

    public List<string> GetAssignedCrewMembers(int _shipIdx)
    {
      // A ship with no assignments gives an empty list, which CrewMemberBoostHelper sums to 0.
      List<string> ids = new List<string>();
      for (int i = 0; i < crewSlots.Count; ++i)
      {
        if (crewSlots[i].ship == _shipIdx)
          ids.Add(crewSlots[i].crewMemberId);
      }
      return ids;
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      _stream.Write(floorId);
      _stream.Write(level);
      _stream.Write(researchLevel);
      _stream.Write(claimed);

      _stream.Write(boughtShips.Count);
      for (int i = 0; i < boughtShips.Count; ++i)
        _stream.Write(boughtShips[i]);

      _stream.Write(crewSlots.Count);
      for (int i = 0; i < crewSlots.Count; ++i)
      {
        _stream.Write(crewSlots[i].ship);
        _stream.Write(crewSlots[i].slot);
        _stream.Write(crewSlots[i].crewMemberId);
      }
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        floorId = _stream.ReadInt();
        level = _stream.ReadInt();
        researchLevel = _stream.ReadInt();
        claimed = _stream.ReadBool();

        int count = _stream.ReadInt();
        // Both lists are cleared before reading, so reading twice does not append. With an unknown
        // version the floor keeps its current state.
        boughtShips.Clear();
        for (int i = 0; i < count; ++i)
          boughtShips.Add(_stream.ReadInt());

        count = _stream.ReadInt();
        crewSlots.Clear();
        for (int i = 0; i < count; ++i)
        {
          CrewSlot entry = new CrewSlot();
          entry.ship = _stream.ReadInt();
          entry.slot = _stream.ReadInt();
          entry.crewMemberId = _stream.ReadString();
          crewSlots.Add(entry);
        }
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTowerFloor), false);
  }
}
