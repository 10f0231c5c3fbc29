/*
 * Snapshot of one floor kept while its tower is left: the floor id and an array of float progress
 * values. It serializes as version 1, then the floor id, the array length and each value.
 */
using aldetor.util;
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class TowersTowerFloorSuspendState
  {
    [UnityEngine.SerializeField]
    private int floorId = 0;
    public int FloorId { get { return floorId; } }

    [UnityEngine.SerializeField]
    private float[] progress = new float[0];
    /// <summary>
    /// Returns the stored array itself, so changes made by the caller change this state.
    /// SetProgress also keeps the passed array rather than copying it.
    /// </summary>
    public float[] GetProgress() { return progress; }
    public void SetProgress(float[] _progress) { progress = _progress; }

    public TowersTowerFloorSuspendState() { }
    public TowersTowerFloorSuspendState(int _floorId) { floorId = _floorId; }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(aldetor.util.DataStream _stream)
    {
      // blob version
      _stream.Write(1);

      _stream.Write(floorId);
      _stream.Write(progress.Length);
      for (int i = 0; i < progress.Length; ++i)
        _stream.Write(progress[i]);
    }

    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        floorId = _stream.ReadInt();
        int count = _stream.ReadInt();
        // A new array sized by the stored count replaces the old one, so its length always matches
        // what was saved.
        progress = new float[count];
        for (int i = 0; i < count; ++i)
          progress[i] = _stream.ReadFloat();
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(TowersTowerFloorSuspendState), false);
  }
}
