/*
 * Holds the save state as four parts (user, statistics, towers, inventory) and turns it into a
 * versioned binary blob. serialize_internal writes format version 1 and then each part in a fixed
 * order. deserialize_internal reads the version and, only for 1, reads the parts back in that same
 * order. The fields are also marked for Unity serialization.
 */
using aldetor.util;
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TransactionDB : TransactionDBBase
  {
    [UnityEngine.SerializeField]
    private UserData user = new UserData();
    public UserData User { get { return user; } }

    [UnityEngine.SerializeField]
    private Statistics statistics = new Statistics();
    public Statistics Statistics { get { return statistics; } }

    [UnityEngine.SerializeField]
    private Towers towers = new Towers();
    public Towers Towers { get { return towers; } }

    [UnityEngine.SerializeField]
    private Inventory inventory = new Inventory();
    public Inventory Inventory { get { return inventory; } }

    /// <summary>
    /// Each part is replaced by a new empty instance rather than cleared, so a reference taken from
    /// a property getter before the reset still holds the old data.
    /// </summary>
    public override void reset_internal()
    {
      user = new UserData();
      statistics = new Statistics();
      towers = new Towers();
      inventory = new Inventory();
    }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    protected override void serialize_internal(DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      // This order must match deserialize_internal exactly, because the blob has no markers
      // between the parts.
      user.Serialize(_stream);
      statistics.Serialize(_stream);
      towers.Serialize(_stream);
      inventory.Serialize(_stream);
    }

    protected override void deserialize_internal(DataStream _stream)
    {
      // On any version but 1, nothing after the version int is read, the four parts keep their
      // current contents, and only an error is logged.
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        user.Deserialize(_stream);
        statistics.Deserialize(_stream);
        towers.Deserialize(_stream);
        inventory.Deserialize(_stream);
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TransactionDB), false);
  }
}
