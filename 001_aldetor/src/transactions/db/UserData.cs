/*
 * Holds the player's user id and password and writes them as one versioned record: format version
 * 1, then the id, then the password. Either string may be null. HasCredentials depends on the id
 * alone, so a set id with a null password still counts.
 */
using aldetor.util;
using System;

namespace aldetor.transactions.db
{
  [System.Serializable]
  public class UserData
  {
    [UnityEngine.SerializeField]
    private string userId = null;
    public string UserID { get { return userId; } }

    [UnityEngine.SerializeField]
    private string password = null;
    public string Password { get { return password; } }

    public bool HasCredentials { get { return !string.IsNullOrEmpty(userId); } }

    // written straight to the DB files (TransactionDBManager.StoreUserCredentials), not by a transaction
    public void SetCredentials(string _userId, string _password) { userId = _userId; password = _password; }

    // ------------------------------------
    // binary serialization
    // ------------------------------------
    public void Serialize(DataStream _stream)
    {
      // Deserialize reads this version first, then the two strings in this same order.
      _stream.Write(1);
      _stream.Write(userId);
      _stream.Write(password);
    }

    public void Deserialize(DataStream _stream)
    {
      // With any version but 1, both fields keep their old values and the two strings are left
      // unread in the stream.
      int ver = _stream.ReadInt();
      if (ver == 1)
      {
        userId = _stream.ReadString();
        password = _stream.ReadString();
      }
      else
        log.Err("Unknown data blob version: " + ver);
    }

    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(UserData), false);
  }
}
