/*
 * Saved record of one hired crew member: id, name, character id, tier, purchase cost and a list of
 * perks. Perk queries search the list for the first perk of a type, and a missing perk counts as
 * 0. GetPerkSortValue turns perks where lower is better so that higher totals rank first.
 * Serialize writes the perks inline as a type number and a float, and Deserialize reads them back
 * in the same order.
 */
using aldetor.util;
using aldetor.transactions;
using aldetor.crewmember;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerCrewMember
  {
    [UnityEngine.SerializeField]
    private string id = null;
    public string Id { get { return id; } }

    [UnityEngine.SerializeField]
    private string name = null;
    public string Name { get { return name; } }

    [UnityEngine.SerializeField]
    private string characterId = null;
    public string CharacterId { get { return characterId; } }

    [UnityEngine.SerializeField]
    private int tier = 0;
    public int Tier { get { return tier; } }

    [UnityEngine.SerializeField]
    private double purchaseCost = 0;
    public double PurchaseCost { get { return purchaseCost; } }

    [UnityEngine.SerializeField]
    private List<TowersTowerCrewMemberPerk> perks = new List<TowersTowerCrewMemberPerk>();
    public List<TowersTowerCrewMemberPerk> Perks { get { return perks; } }

    /// <summary>
    /// Left empty for Deserialize, which fills in every field.
    /// </summary>
    internal TowersTowerCrewMember() { }

    // a new id, for the hire screen; the save state keeps the id the hire transaction carries
    public TowersTowerCrewMember(string _name, string _characterId, int _tier, double _purchaseCost, List<TowersTowerCrewMemberPerk> _perks)
      : this(Guid.NewGuid().ToString(), _name, _characterId, _tier, _purchaseCost, _perks)
    {
    }

    /// <summary>
    /// The perk list passed in is stored as it is, not copied, so the caller and this member share
    /// the same list.
    /// </summary>
    internal TowersTowerCrewMember(string _id, string _name, string _characterId, int _tier, double _purchaseCost, List<TowersTowerCrewMemberPerk> _perks)
    {
      id = _id;
      name = _name;
      characterId = _characterId;
      tier = _tier;
      purchaseCost = _purchaseCost;
      perks = _perks;
    }

    /// <summary>
    /// If a type appears more than once, only its first perk is found.
    /// </summary>
    private TowersTowerCrewMemberPerk getPerk(CrewMemberPerkTypes _type)
    {
      for (int i = 0; i < perks.Count; ++i)
      {
        if (perks[i].Type == _type)
          return perks[i];
      }
      return null;
    }

    public bool HasPerk(CrewMemberPerkTypes _type) { return getPerk(_type) != null; }

    public float GetPerkValue(CrewMemberPerkTypes _type)
    {
      var perk = getPerk(_type);
      // Returns 0 when the member lacks the perk, which lets sums over crew members skip the
      // check.
      return perk != null ? perk.Value : 0f;
    }

    /// <summary>
    /// Ranks members by their perks: the sum of the perk values, a negative perk (lower is
    /// better, e.g. Duration) counted with its sign turned.
    /// </summary>
    public float GetPerkSortValue()
    {
      float sum = 0f;
      for (int i = 0; i < perks.Count; ++i)
        sum += perks[i].Type.isNegative() ? -perks[i].Value : perks[i].Value;
      return sum;
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      // This write order must match the read order in Deserialize exactly.
      _stream.Write(id);
      _stream.Write(name);
      _stream.Write(characterId);
      _stream.Write(tier);
      _stream.Write(purchaseCost);

      _stream.Write(perks.Count);
      for (int i = 0; i < perks.Count; ++i)
      {
        _stream.Write((int)perks[i].Type);
        _stream.Write(perks[i].Value);
      }
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        id = _stream.ReadString();
        name = _stream.ReadString();
        characterId = _stream.ReadString();
        tier = _stream.ReadInt();
        purchaseCost = _stream.ReadDouble();

        int count = _stream.ReadInt();
        // The perks are cleared first, so reading again replaces them instead of appending.
        perks.Clear();
        for (int i = 0; i < count; ++i)
        {
          // The type must be read before the value, matching the order in which Serialize writes
          // each pair.
          var type = (CrewMemberPerkTypes)_stream.ReadInt();
          perks.Add(new TowersTowerCrewMemberPerk(type, _stream.ReadFloat()));
        }
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTowerCrewMember), false);
  }
}
