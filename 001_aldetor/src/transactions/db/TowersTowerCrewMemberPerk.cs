/*
 * Pair of a perk type and its value. Both are set only by the constructor and read through
 * properties. TowersTowerCrewMember writes and reads these two fields itself when saving.
 */
using aldetor.crewmember;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerCrewMemberPerk
  {
    [UnityEngine.SerializeField]
    private CrewMemberPerkTypes type;
    public CrewMemberPerkTypes Type { get { return type; } }

    // a fraction for the percentage perks, levels for BonusLevel
    [UnityEngine.SerializeField]
    private float value;
    public float Value { get { return value; } }

    public TowersTowerCrewMemberPerk(CrewMemberPerkTypes _type, float _value)
    {
      type = _type;
      value = _value;
    }
  }
}
