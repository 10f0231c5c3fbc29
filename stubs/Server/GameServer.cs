/*
 * Stands in for the game's own server (the "brabemex" backend): a small HTTP server on the local
 * machine that answers the four actions the client's BrabeMexUserService and
 * BrabeMexGameDBService send as form POSTs: register and login_password to baseUrl + "/live" +
 * authPath, getLastTransactionId and applyTransactions to baseUrl + "/live" + gameDbPath. Replies
 * are JSON, with 64-bit values written as {"h":..,"l":..,"u":1} objects; any other request is
 * refused with 400. The client has one request in flight at a time, so requests are answered one
 * after another on one thread. It answers only from what it was sent: users and their
 * transactions are kept in a JSON store file (see GameServerStore), sessions only in memory.
 * Nothing is printed on success; every error reply and failure is written as one line to standard
 * error.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace stubs.server
{
    public class GameServer : IDisposable
    {
        private const string ErrValidation = "ERR_VALIDATION";
        private const string ErrUnexpectedTransactionId = "ERR_UNEXPECTED_TRANSACTION_ID";
        private const string ErrUnauthorized = "ERR_UNAUTHORIZED";
        private const string ErrUnknownAction = "ERR_UNKNOWN_ACTION";

        /// <summary>
        /// What one request is answered with. Note says why, for the line on standard error that
        /// every reply other than 200 gets.
        /// </summary>
        private class Reply
        {
            public int Code;
            public string Body;
            public string Note;

            public static Reply Ok(JObject _body)
            {
                return new Reply { Code = 200, Body = _body.ToString(Formatting.None) };
            }

            public static Reply Error(int _code, string _error, string _note)
            {
                JObject _body = new JObject();
                _body["error"] = _error;
                return new Reply { Code = _code, Body = _body.ToString(Formatting.None), Note = _note };
            }
        }

        private readonly string authUrlPath;
        private readonly string gameDbUrlPath;

        /// <summary>
        /// Guards the store and the sessions between the request thread and the readers below.
        /// </summary>
        private readonly object sync = new object();
        private readonly GameServerStore store;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        private readonly HttpListener listener = new HttpListener();
        private Thread requestThread;
        private volatile bool stopping;

        public GameServer(string baseUrl, string authPath, string gameDbPath, string storeFile)
        {
            // The request paths as the client builds its URLs: base, "/live", endpoint.
            Uri _authUrl = new Uri(baseUrl + "/live" + authPath);
            authUrlPath = _authUrl.AbsolutePath;
            gameDbUrlPath = new Uri(baseUrl + "/live" + gameDbPath).AbsolutePath;
            listener.Prefixes.Add(_authUrl.GetLeftPart(UriPartial.Authority) + "/");
            store = new GameServerStore(storeFile);
        }

        /// <summary>
        /// Begins listening and returns at once; requests are answered on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            requestThread = new Thread(requestLoop);
            requestThread.IsBackground = true;
            requestThread.Name = "GameServer";
            requestThread.Start();
        }

        public void Dispose()
        {
            stopping = true;
            listener.Close();
            if (requestThread != null)
            {
                requestThread.Join();
            }
        }

        /// <summary>
        /// The accepted transaction JSON texts of a user, in db order; empty for an unknown user.
        /// </summary>
        public IReadOnlyList<string> GetTransactions(string userId)
        {
            lock (sync)
            {
                GameServerStore.User _user = store.Find(userId);
                if (_user == null)
                {
                    return new List<string>().AsReadOnly();
                }
                return new List<string>(_user.Transactions).AsReadOnly();
            }
        }

        /// <summary>
        /// The db version the user's next transaction must carry; 0 for a new or unknown user.
        /// </summary>
        public ulong GetLatestTransaction(string userId)
        {
            lock (sync)
            {
                GameServerStore.User _user = store.Find(userId);
                return _user == null ? 0 : _user.LatestTransaction;
            }
        }

        #region Transport

        private void requestLoop()
        {
            while (!stopping)
            {
                HttpListenerContext _context;
                try
                {
                    _context = listener.GetContext();
                }
                catch (Exception _e)
                {
                    // Dispose closes the listener, which ends GetContext with an exception.
                    if (!stopping)
                    {
                        Console.Error.WriteLine("GameServer: accepting a request failed: " + _e.Message);
                    }
                    return;
                }

                handle(_context);
            }
        }

        private void handle(HttpListenerContext _context)
        {
            string _action = "";
            Reply _reply;
            try
            {
                lock (sync)
                {
                    _reply = answer(_context.Request, out _action);
                }
            }
            catch (Exception _e)
            {
                _reply = Reply.Error(500, "ERR_INTERNAL", _e.GetType().Name + ": " + _e.Message);
            }

            if (_reply.Code != 200)
            {
                Console.Error.WriteLine("GameServer: " + _reply.Code.ToString(CultureInfo.InvariantCulture) + " "
                    + _context.Request.Url.AbsolutePath + (_action.Length > 0 ? " action=" + _action : "") + ": " + _reply.Note);
            }

            // The status line and the Date header, which the client reads, come from HttpListener.
            try
            {
                _context.Response.StatusCode = _reply.Code;
                _context.Response.Close(Encoding.UTF8.GetBytes(_reply.Body), false);
            }
            catch (Exception _e)
            {
                Console.Error.WriteLine("GameServer: sending a reply failed: " + _e.Message);
            }
        }

        #endregion

        #region Protocol

        private Reply answer(HttpListenerRequest _request, out string _action)
        {
            NameValueCollection _form;
            using (StreamReader _reader = new StreamReader(_request.InputStream, Encoding.UTF8))
            {
                _form = HttpUtility.ParseQueryString(_reader.ReadToEnd());
            }
            _action = _form["action"] ?? "";

            string _path = _request.Url.AbsolutePath;
            bool _isAuth = _path == authUrlPath && _request.HttpMethod == "POST";
            bool _isGameDb = _path == gameDbUrlPath && _request.HttpMethod == "POST";

            if (_isAuth && _action == "register")
            {
                return register();
            }
            if (_isAuth && _action == "login_password")
            {
                return login(_form["userId"], _form["password"]);
            }
            if (_isGameDb && _action == "getLastTransactionId")
            {
                return getLastTransactionId(_form["sessionId"]);
            }
            if (_isGameDb && _action == "applyTransactions")
            {
                return applyTransactions(_form["sessionId"], _form["transactions"]);
            }
            return Reply.Error(400, ErrUnknownAction, "not one of the client's actions");
        }

        private Reply register()
        {
            GameServerStore.User _user = new GameServerStore.User();
            _user.UserId = Guid.NewGuid().ToString("N");
            _user.Password = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));

            store.Add(_user);
            store.Save();

            JObject _body = new JObject();
            _body["userId"] = _user.UserId;
            _body["password"] = _user.Password;
            return Reply.Ok(_body);
        }

        private Reply login(string _userId, string _password)
        {
            GameServerStore.User _user = store.Find(_userId);
            if (_user == null || _user.Password != _password)
            {
                return Reply.Error(401, ErrUnauthorized, "unknown user or wrong password");
            }

            string _sessionId = Guid.NewGuid().ToString("N");
            sessions[_sessionId] = _user.UserId;

            JObject _body = new JObject();
            _body["userId"] = _user.UserId;
            _body["sessionId"] = _sessionId;
            return Reply.Ok(_body);
        }

        /// <summary>
        /// The user of a session, or null for a missing or unknown one.
        /// </summary>
        private GameServerStore.User sessionUser(string _sessionId)
        {
            string _userId;
            if (_sessionId == null || !sessions.TryGetValue(_sessionId, out _userId))
            {
                return null;
            }
            return store.Find(_userId);
        }

        private Reply getLastTransactionId(string _sessionId)
        {
            GameServerStore.User _user = sessionUser(_sessionId);
            if (_user == null)
            {
                return Reply.Error(401, ErrUnauthorized, "unknown session");
            }
            return latestReply(_user);
        }

        /// <summary>
        /// Keeps a batch as the client sends it: a JSON array of transaction objects whose db
        /// versions run on one by one from the user's next expected version. A batch that starts
        /// elsewhere or skips a version is refused whole with ERR_UNEXPECTED_TRANSACTION_ID, one
        /// that is not such an array with ERR_VALIDATION. System.Text.Json is used here because it
        /// hands back each element's text as it was received.
        /// </summary>
        private Reply applyTransactions(string _sessionId, string _transactions)
        {
            GameServerStore.User _user = sessionUser(_sessionId);
            if (_user == null)
            {
                return Reply.Error(401, ErrUnauthorized, "unknown session");
            }

            List<string> _batch = new List<string>();
            try
            {
                using (JsonDocument _document = JsonDocument.Parse(_transactions ?? ""))
                {
                    foreach (JsonElement _element in _document.RootElement.EnumerateArray())
                    {
                        JsonElement _db = _element.GetProperty("db");
                        ulong _version = ((ulong)(uint)_db.GetProperty("h").GetInt32() << 32) | (uint)_db.GetProperty("l").GetInt32();
                        ulong _expected = _user.LatestTransaction + (ulong)_batch.Count;
                        if (_version != _expected)
                        {
                            return Reply.Error(400, ErrUnexpectedTransactionId, "transaction " + _batch.Count.ToString(CultureInfo.InvariantCulture)
                                + " has db " + _version.ToString(CultureInfo.InvariantCulture) + ", expected "
                                + _expected.ToString(CultureInfo.InvariantCulture));
                        }
                        _batch.Add(_element.GetRawText());
                    }
                }
            }
            catch (Exception _e)
            {
                // Reading the batch throws only when it is not JSON, not an array, or an element
                // has no db object with int halves h and l.
                return Reply.Error(400, ErrValidation, "transactions is not a batch: " + _e.Message);
            }

            _user.Transactions.AddRange(_batch);
            _user.LatestTransaction += (ulong)_batch.Count;
            store.Save();
            return latestReply(_user);
        }

        private static Reply latestReply(GameServerStore.User _user)
        {
            JObject _body = new JObject();
            _body["latestTransaction"] = jsonLong(_user.LatestTransaction);
            return Reply.Ok(_body);
        }

        /// <summary>
        /// A 64-bit value as the client's jsonlong reads it: the high and the low 32 bits, each as
        /// a signed int, and u=1 for unsigned. Example: 5 gives {"h":0,"l":5,"u":1}.
        /// </summary>
        private static JObject jsonLong(ulong _value)
        {
            JObject _long = new JObject();
            _long["h"] = unchecked((int)(_value >> 32));
            _long["l"] = unchecked((int)(_value & 0xffffffffUL));
            _long["u"] = 1;
            return _long;
        }

        #endregion
    }
}
