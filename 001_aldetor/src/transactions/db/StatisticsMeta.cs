/*
 * Keeps five install-time strings with getters and setters: install version, AB group, platform,
 * AppsFlyer id and IDFA. They are stored as a versioned binary blob. All start as null until set
 * or loaded.
 */
using aldetor.transactions;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class StatisticsMeta
  {
    [UnityEngine.SerializeField]
    private string installVersion = null;
    public string InstallVersion { get { return installVersion; } }
    public void SetInstallVersion(string _version) { installVersion = _version; }

    [UnityEngine.SerializeField]
    private string abGroup = null;
    public string ABGroup { get { return abGroup; } }
    public void SetABGroup(string _group) { abGroup = _group; }

    [UnityEngine.SerializeField]
    private string platform = null;
    public string Platform { get { return platform; } }
    public void SetPlatform(string _platform) { platform = _platform; }

    [UnityEngine.SerializeField]
    private string appsFlyerId = null;
    public string AppsFlyerId { get { return appsFlyerId; } }
    public void SetAppsFlyerId(string _id) { appsFlyerId = _id; }

    [UnityEngine.SerializeField]
    private string idfa = null;
    public string IDFA { get { return idfa; } }
    public void SetIDFA(string _id) { idfa = _id; }

    // ------------------------------------
    // binary serialization
    // ------------------------------------

    // blob versions
    // 1 vorher
    // 2 nachher mit idfa + appsflyerid

    public void Serialize(aldetor.util.DataStream _stream)
    {
      // Only version 2 is written, with all five strings in this order. Adding a field needs a new
      // version number and a matching branch in Deserialize.
      _stream.Write(2);
      _stream.Write(installVersion);
      _stream.Write(abGroup);
      _stream.Write(platform);
      _stream.Write(appsFlyerId);
      _stream.Write(idfa);
    }
    /// <summary>
    /// Reads follow the exact order Serialize writes. A version 1 blob carries only the first three
    /// strings and leaves appsFlyerId and idfa at their current values. An unknown version is
    /// logged and leaves every field unchanged.
    /// </summary>
    public void Deserialize(aldetor.util.DataStream _stream)
    {
      int ver = _stream.ReadInt();

      if (ver == 1)
      {
        installVersion = _stream.ReadString();
        abGroup = _stream.ReadString();
        platform = _stream.ReadString();
      }
      else if (ver == 2)
      {
        installVersion = _stream.ReadString();
        abGroup = _stream.ReadString();
        platform = _stream.ReadString();
        appsFlyerId = _stream.ReadString();
        idfa = _stream.ReadString();
      }
      else
      {
        log.Err("Unknown data blob version: " + ver);
      }
    }

    public void Draw()
    {
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(StatisticsMeta), false);
  }
}
