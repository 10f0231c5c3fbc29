/*
 * Stands in for the Facebook SDK for Unity (namespace Facebook.Unity): FB.Init, app activation,
 * app events and graph calls, with the delegates and result interfaces they use. No network:
 * each call prints one line to standard output, Init calls back at once, and a graph call
 * answers success through its callback at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.Unity
{
    /// <summary>
    /// Formats each FB call and its arguments into one console line prefixed "FB."; describe
    /// renders a dictionary as {key=value, ...} with invariant-culture numbers, and Init sets
    /// IsInitialized before its callback runs.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        POST
    }

    /// <summary>
    /// The SDK's IResult also carries Error, Cancelled and ResultDictionary; this stub gives only
    /// RawResult.
    /// </summary>
    public interface IResult
    {
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public sealed class FB
    {
        private static bool isInitialized;

        private FB()
        {
        }

        public static bool IsInitialized
        {
            get { return isInitialized; }
        }

        /// <summary>
        /// There is no app here; "0" is a plain id that keeps graph paths such as
        /// "0/user_properties" well formed.
        /// </summary>
        public static string AppId
        {
            get { return "0"; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            print("Init()");
            isInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            print("ActivateApp()");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string _value = valueToSum.HasValue ? valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "null";
            print("LogAppEvent(" + logEvent + ", " + _value + ", " + describe(parameters) + ")");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            print("API(" + query + ", " + method + ", " + describe(formData) + ")");
            if (callback != null)
            {
                callback(new GraphResult("{\"success\":true}"));
            }
        }

        private static string describe(IEnumerable _entries)
        {
            if (_entries == null)
            {
                return "null";
            }

            StringBuilder _text = new StringBuilder("{");
            bool _first = true;
            foreach (object _entry in _entries)
            {
                if (!_first)
                {
                    _text.Append(", ");
                }
                _first = false;
                _text.Append(describeEntry(_entry));
            }
            _text.Append('}');
            return _text.ToString();
        }

        private static string describeEntry(object _entry)
        {
            if (_entry is KeyValuePair<string, object>)
            {
                KeyValuePair<string, object> _pair = (KeyValuePair<string, object>)_entry;
                return _pair.Key + "=" + Convert.ToString(_pair.Value, CultureInfo.InvariantCulture);
            }
            if (_entry is KeyValuePair<string, string>)
            {
                KeyValuePair<string, string> _pair = (KeyValuePair<string, string>)_entry;
                return _pair.Key + "=" + _pair.Value;
            }
            return Convert.ToString(_entry, CultureInfo.InvariantCulture);
        }

        private static void print(string _call)
        {
            Console.WriteLine("FB." + _call);
        }

        private class GraphResult : IGraphResult
        {
            private readonly string rawResult;

            public GraphResult(string _rawResult)
            {
                rawResult = _rawResult;
            }

            public string RawResult
            {
                get { return rawResult; }
            }
        }
    }
}
