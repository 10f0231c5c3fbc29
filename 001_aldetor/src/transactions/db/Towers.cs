/*
 * Holds the player's towers and finds them by id through a dictionary built lazily from the
 * serialized list. GetTower creates a tower for an unknown id, so it never returns null. The new
 * tower goes only into the dictionary, and Serialize writes the dictionary, not the list. The blob
 * is version 1, a count, then each tower's own blob.
 */
using aldetor.util;
using aldetor.transactions;
using System.Collections.Generic;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class Towers
  {

    [UnityEngine.SerializeField]
    protected jsonlong v = new jsonlong();
    public ulong DBVersion { get { return v.ULongValue; } }

    [UnityEngine.SerializeField]
    private List<TowersTower> towers = new List<TowersTower>();

    private Dictionary<string, TowersTower> towerLookup = null;
    /// <summary>
    /// Builds the dictionary only once. If the list holds two towers with the same id, only the
    /// first is kept.
    /// </summary>
    private void ensureLookup()
    {
      if (towerLookup == null)
      {
        towerLookup = new Dictionary<string, TowersTower>();
        for (int i = 0; i < towers.Count; ++i)
        {
          TowersTower entry = towers[i];
          if (!towerLookup.ContainsKey(entry.TowerId))
          {
            towerLookup.Add(entry.TowerId, entry);
          }
        }
      }
    }



    public List<string> GetTowerIds()
    {
      ensureLookup();

      List<string> ids = new List<string>();
      // Ids come out in dictionary enumeration order.
      foreach (var item in towerLookup)
      {
        ids.Add(item.Key);
      }

      return ids;
    }



    public TowersTower GetTower(string _id)
    {
      ensureLookup();

      if (!towerLookup.ContainsKey(_id))
      {
        var tower = new TowersTower(_id);
        towerLookup.Add(tower.TowerId, tower);
      }

      return towerLookup[_id];
    }







    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      ensureLookup();

      // blob version 
      _stream.Write(1);

      _stream.Write(towerLookup.Count);
      foreach (var tower in towerLookup)
      {
        tower.Value.Serialize(_stream);
      }
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      // This call must come before Clear because the dictionary starts as null. A blob with a
      // repeated tower id makes Add throw.
      ensureLookup();

      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        int count = _stream.ReadInt();
        towerLookup.Clear();
        for (int i = 0; i < count; ++i)
        {
          TowersTower tower = new TowersTower();
          tower.Deserialize(_stream);

          towerLookup.Add(tower.TowerId, tower);
        }
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    public void Draw()
    {

    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(Towers), false);
  }
}
