/*
 * Stands in for the AppsFlyer attribution SDK: the static calls the game makes at start and when
 * a rewarded ad was watched. No network: each call prints one line to standard output. The
 * AppsFlyer id is made once per data folder and kept in the file appsflyer_id.txt under
 * Application.persistentDataPath, so a later start over the same folder gets the same id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class AppsFlyer
{
    private const string IdFileName = "appsflyer_id.txt";

    private AppsFlyer()
    {
    }

    public static void setAppsFlyerKey(string key)
    {
        print("setAppsFlyerKey(" + key + ")");
    }

    public static void setAppID(string appleAppId)
    {
        print("setAppID(" + appleAppId + ")");
    }

    public static void init(string devKey)
    {
        print("init(" + devKey + ")");
    }

    public static string getAppsFlyerId()
    {
        string _id = loadOrMakeId();
        print("getAppsFlyerId() = " + _id);
        return _id;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        StringBuilder _values = new StringBuilder("{");
        if (eventValues != null)
        {
            bool _first = true;
            foreach (KeyValuePair<string, string> _entry in eventValues)
            {
                if (!_first)
                {
                    _values.Append(", ");
                }
                _first = false;
                _values.Append(_entry.Key).Append('=').Append(_entry.Value);
            }
        }
        _values.Append('}');
        print("trackRichEvent(" + eventName + ", " + _values + ")");
    }

    /// <summary>
    /// Reads the id kept in the data folder, or makes one (the form of the SDK's ids: the
    /// milliseconds since 1970, a dash and a random number) and keeps it there.
    /// </summary>
    private static string loadOrMakeId()
    {
        string _folder = Application.persistentDataPath;
        string _path = Path.Combine(_folder, IdFileName);
        if (File.Exists(_path))
        {
            string _kept = File.ReadAllText(_path).Trim();
            if (_kept.Length > 0)
            {
                return _kept;
            }
        }

        long _millis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        int _random = new System.Random().Next(1000000, 10000000);
        string _id = _millis + "-" + _random;
        Directory.CreateDirectory(_folder);
        File.WriteAllText(_path, _id);
        return _id;
    }

    private static void print(string _call)
    {
        Console.WriteLine("AppsFlyer." + _call);
    }
}
