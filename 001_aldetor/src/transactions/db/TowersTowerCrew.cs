/*
 * Stores a tower's hired crew members and finds them by id with a linear search. SetCrewMember
 * builds a member from the given perk pairs. It replaces an existing member with that id in the
 * same list position, or appends one otherwise. Members added through it therefore keep unique
 * ids. Serialization writes version 1 and a count, then each member.
 */
using aldetor.util;
using aldetor.transactions;
using aldetor.crewmember;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerCrew
  {
    [UnityEngine.SerializeField]
    private List<TowersTowerCrewMember> crewMembers = new List<TowersTowerCrewMember>();

    public int Count { get { return crewMembers.Count; } }

    /// <summary>
    /// Returns the live list, not a copy, so changes to it change the crew directly.
    /// </summary>
    public List<TowersTowerCrewMember> GetAllCrewMembers() { return crewMembers; }

    public TowersTowerCrewMember GetById(string _id)
    {
      for (int i = 0; i < crewMembers.Count; ++i)
      {
        if (crewMembers[i].Id == _id)
          return crewMembers[i];
      }
      // Returns null when no member has that id.
      return null;
    }

    /// <summary>
    /// Adds the crew member, or replaces the one with the same id.
    /// </summary>
    public void SetCrewMember(string _id, string _name, string _characterId, int _tier, double _purchaseCost, List<KeyValuePair<CrewMemberPerkTypes, float>> _perks)
    {
      var perks = new List<TowersTowerCrewMemberPerk>();
      // Converts each key/value pair into a perk object, keeping the order of the pairs.
      for (int i = 0; i < _perks.Count; ++i)
        perks.Add(new TowersTowerCrewMemberPerk(_perks[i].Key, _perks[i].Value));

      var member = new TowersTowerCrewMember(_id, _name, _characterId, _tier, _purchaseCost, perks);
      var existing = GetById(_id);
      if (existing != null)
        crewMembers[crewMembers.IndexOf(existing)] = member;
      else
        crewMembers.Add(member);
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      _stream.Write(crewMembers.Count);
      for (int i = 0; i < crewMembers.Count; ++i)
        crewMembers[i].Serialize(_stream);
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        int count = _stream.ReadInt();
        // The list is cleared before reading. With an unknown version only an error is logged, and
        // the current crew is kept.
        crewMembers.Clear();
        for (int i = 0; i < count; ++i)
        {
          var member = new TowersTowerCrewMember();
          member.Deserialize(_stream);
          crewMembers.Add(member);
        }
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTowerCrew), false);
  }
}
