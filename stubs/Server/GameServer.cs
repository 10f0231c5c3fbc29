/*
 * Stands in for the game's own server (the "brabemex" backend): a small HTTP server on the local
 * machine that speaks the protocol the client's BrabeMexService, BrabeMexUserService and
 * BrabeMexGameDBService expect. Requests are form POSTs (application/x-www-form-urlencoded) to
 * baseUrl + "/live" + authPath (register, login_password) and baseUrl + "/live" + gameDbPath
 * (getLastTransactionId, applyTransactions); replies are JSON, with 64-bit values written as
 * {"h":..,"l":..,"u":1} objects, and every reply carries a "STATUS: HTTP/1.1 <code> <reason>"
 * header and a Date header. It answers only from what it was sent: users and their transactions
 * are kept in a JSON store file (see GameServerStore), sessions only in memory. Nothing is printed
 * on success; every error reply and failure is written as one line to standard error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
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

        /// <summary>
        /// One element of an applyTransactions batch: its db version and its text as received.
        /// </summary>
        private struct BatchEntry
        {
            public ulong Db;
            public string Json;
        }

        private readonly string prefix;
        private readonly string authUrlPath;
        private readonly string gameDbUrlPath;

        /// <summary>
        /// Guards the store and the sessions; every request holds it while it reads or changes
        /// them.
        /// </summary>
        private readonly object sync = new object();
        private readonly GameServerStore store;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        /// <summary>
        /// Guards starting and stopping, apart from sync so that a stop does not wait for requests.
        /// </summary>
        private readonly object runSync = new object();
        private HttpListener listener;
        private Thread acceptThread;

        public GameServer(string baseUrl, string authPath, string gameDbPath, string storeFile)
        {
            if (baseUrl == null || authPath == null || gameDbPath == null || storeFile == null)
            {
                throw new ArgumentNullException(baseUrl == null ? "baseUrl" : authPath == null ? "authPath" : gameDbPath == null ? "gameDbPath" : "storeFile");
            }

            string _base = baseUrl.TrimEnd('/');
            Uri _baseUri = new Uri(_base + "/");
            string _basePath = _baseUri.AbsolutePath.TrimEnd('/');

            prefix = _base + "/";
            authUrlPath = trimPath(_basePath + "/live" + authPath);
            gameDbUrlPath = trimPath(_basePath + "/live" + gameDbPath);
            store = new GameServerStore(storeFile);
        }

        /// <summary>
        /// Begins listening and returns at once; requests are taken on a background thread and
        /// each is answered on the thread pool. A second call while running does nothing.
        /// </summary>
        public void Start()
        {
            lock (runSync)
            {
                if (listener != null)
                {
                    return;
                }

                HttpListener _listener = new HttpListener();
                _listener.Prefixes.Add(prefix);
                _listener.Start();

                listener = _listener;
                acceptThread = new Thread(() => acceptLoop(_listener));
                acceptThread.IsBackground = true;
                acceptThread.Name = "GameServer";
                acceptThread.Start();
            }
        }

        public void Stop()
        {
            HttpListener _listener;
            Thread _thread;
            lock (runSync)
            {
                _listener = listener;
                _thread = acceptThread;
                listener = null;
                acceptThread = null;
            }

            if (_listener == null)
            {
                return;
            }

            _listener.Close();
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join(TimeSpan.FromSeconds(5));
            }
        }

        public void Dispose()
        {
            Stop();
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

        private void acceptLoop(HttpListener _listener)
        {
            while (_listener.IsListening)
            {
                HttpListenerContext _context;
                try
                {
                    _context = _listener.GetContext();
                }
                catch (Exception _e)
                {
                    // Closing the listener ends GetContext with an exception; anything else is
                    // reported and the loop goes on while the listener still listens.
                    if (_listener.IsListening)
                    {
                        Console.Error.WriteLine("GameServer: accepting a request failed: " + _e.Message);
                        continue;
                    }
                    break;
                }

                ThreadPool.QueueUserWorkItem(_ => handle(_context));
            }
        }

        private void handle(HttpListenerContext _context)
        {
            string _action = "";
            Reply _reply;
            try
            {
                _reply = answer(_context.Request, out _action);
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

            try
            {
                send(_context.Response, _reply);
            }
            catch (Exception _e)
            {
                Console.Error.WriteLine("GameServer: sending a reply failed: " + _e.Message);
                try
                {
                    _context.Response.Abort();
                }
                catch (Exception)
                {
                    // the connection is gone already
                }
            }
        }

        private static void send(HttpListenerResponse _response, Reply _reply)
        {
            string _reason = reasonPhrase(_reply.Code);
            byte[] _body = Encoding.UTF8.GetBytes(_reply.Body);

            _response.StatusCode = _reply.Code;
            _response.StatusDescription = _reason;
            _response.ContentType = "application/json; charset=utf-8";
            _response.Headers["STATUS"] = "HTTP/1.1 " + _reply.Code.ToString(CultureInfo.InvariantCulture) + " " + _reason;
            _response.Headers["Date"] = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
            _response.ContentLength64 = _body.Length;
            _response.OutputStream.Write(_body, 0, _body.Length);
            _response.OutputStream.Close();
            _response.Close();
        }

        private static string reasonPhrase(int _code)
        {
            switch (_code)
            {
                case 200:
                    return "OK";
                case 400:
                    return "Bad Request";
                case 401:
                    return "Unauthorized";
                case 404:
                    return "Not Found";
                case 405:
                    return "Method Not Allowed";
                default:
                    return "Internal Server Error";
            }
        }

        private static string trimPath(string _path)
        {
            string _trimmed = _path.TrimEnd('/');
            return _trimmed.Length == 0 ? "/" : _trimmed;
        }

        /// <summary>
        /// Reads a form body: name=value pairs joined by '&', each part URL-encoded (a '+' is a
        /// space). A name given twice keeps its last value.
        /// </summary>
        private static Dictionary<string, string> readForm(HttpListenerRequest _request)
        {
            Dictionary<string, string> _fields = new Dictionary<string, string>();
            if (!_request.HasEntityBody)
            {
                return _fields;
            }

            string _text;
            using (StreamReader _reader = new StreamReader(_request.InputStream, Encoding.UTF8))
            {
                _text = _reader.ReadToEnd();
            }

            foreach (string _pair in _text.Split('&'))
            {
                if (_pair.Length == 0)
                {
                    continue;
                }
                int _equals = _pair.IndexOf('=');
                string _name = _equals < 0 ? _pair : _pair.Substring(0, _equals);
                string _value = _equals < 0 ? "" : _pair.Substring(_equals + 1);
                _fields[WebUtility.UrlDecode(_name)] = WebUtility.UrlDecode(_value);
            }
            return _fields;
        }

        private static string field(Dictionary<string, string> _form, string _name)
        {
            string _value;
            return _form.TryGetValue(_name, out _value) ? _value : null;
        }

        #endregion

        #region Protocol

        private Reply answer(HttpListenerRequest _request, out string _action)
        {
            _action = "";
            string _path = trimPath(_request.Url.AbsolutePath);
            bool _isAuth = string.Equals(_path, authUrlPath, StringComparison.Ordinal);
            bool _isGameDb = string.Equals(_path, gameDbUrlPath, StringComparison.Ordinal);
            if (!_isAuth && !_isGameDb)
            {
                return Reply.Error(404, "ERR_NOT_FOUND", "no endpoint here");
            }
            if (!string.Equals(_request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
            {
                return Reply.Error(405, "ERR_METHOD_NOT_ALLOWED", _request.HttpMethod + " instead of POST");
            }

            Dictionary<string, string> _form = readForm(_request);
            _action = field(_form, "action") ?? "";

            if (_isAuth && _action == "register")
            {
                return register();
            }
            if (_isAuth && _action == "login_password")
            {
                return login(field(_form, "userId"), field(_form, "password"));
            }
            if (_isGameDb && _action == "getLastTransactionId")
            {
                return getLastTransactionId(field(_form, "sessionId"));
            }
            if (_isGameDb && _action == "applyTransactions")
            {
                return applyTransactions(field(_form, "sessionId"), field(_form, "transactions"));
            }
            return Reply.Error(400, ErrUnknownAction, "unknown action on this endpoint");
        }

        private Reply register()
        {
            lock (sync)
            {
                GameServerStore.User _user = new GameServerStore.User();
                do
                {
                    _user.UserId = Guid.NewGuid().ToString("N");
                }
                while (store.Find(_user.UserId) != null);
                _user.Password = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
                _user.LatestTransaction = 0;

                store.Add(_user);
                store.Save();

                JObject _body = new JObject();
                _body["userId"] = _user.UserId;
                _body["password"] = _user.Password;
                return Reply.Ok(_body);
            }
        }

        private Reply login(string _userId, string _password)
        {
            lock (sync)
            {
                GameServerStore.User _user = store.Find(_userId);
                if (_user == null || _password == null || !string.Equals(_user.Password, _password, StringComparison.Ordinal))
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
        }

        /// <summary>
        /// The user of a session, or null for a missing or unknown one. Call inside the lock.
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
            lock (sync)
            {
                GameServerStore.User _user = sessionUser(_sessionId);
                if (_user == null)
                {
                    return Reply.Error(401, ErrUnauthorized, "unknown session");
                }
                return latestReply(_user);
            }
        }

        /// <summary>
        /// Keeps the entries whose db equals the user's next expected version, one after another,
        /// and skips those below it (sent again after a lost reply). An entry above it is a gap:
        /// what came before it stays kept, nothing after it is, and the reply is
        /// ERR_UNEXPECTED_TRANSACTION_ID. A batch that is not a JSON array of objects, each with a
        /// db object, is refused whole with ERR_VALIDATION.
        /// </summary>
        private Reply applyTransactions(string _sessionId, string _transactions)
        {
            lock (sync)
            {
                GameServerStore.User _user = sessionUser(_sessionId);
                if (_user == null)
                {
                    return Reply.Error(401, ErrUnauthorized, "unknown session");
                }

                List<BatchEntry> _batch;
                string _problem;
                if (!parseBatch(_transactions, out _batch, out _problem))
                {
                    return Reply.Error(400, ErrValidation, _problem);
                }

                bool _changed = false;
                Reply _gap = null;
                for (int i = 0; i < _batch.Count; i++)
                {
                    BatchEntry _entry = _batch[i];
                    if (_entry.Db < _user.LatestTransaction)
                    {
                        continue;
                    }
                    if (_entry.Db > _user.LatestTransaction)
                    {
                        _gap = Reply.Error(400, ErrUnexpectedTransactionId, "transaction " + i.ToString(CultureInfo.InvariantCulture)
                            + " has db " + _entry.Db.ToString(CultureInfo.InvariantCulture) + ", expected "
                            + _user.LatestTransaction.ToString(CultureInfo.InvariantCulture));
                        break;
                    }
                    _user.Transactions.Add(_entry.Json);
                    _user.LatestTransaction = _entry.Db + 1;
                    _changed = true;
                }

                if (_changed)
                {
                    store.Save();
                }
                return _gap ?? latestReply(_user);
            }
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

        /// <summary>
        /// Splits the batch into its elements, each with its db version and its exact text.
        /// System.Text.Json is used here because it hands back each element's text as it was
        /// received.
        /// </summary>
        private static bool parseBatch(string _transactions, out List<BatchEntry> _batch, out string _problem)
        {
            _batch = new List<BatchEntry>();
            _problem = null;
            if (_transactions == null)
            {
                _problem = "no transactions field";
                return false;
            }

            JsonDocumentOptions _options = new JsonDocumentOptions();
            _options.AllowTrailingCommas = true;
            _options.CommentHandling = JsonCommentHandling.Skip;

            try
            {
                using (JsonDocument _document = JsonDocument.Parse(_transactions, _options))
                {
                    if (_document.RootElement.ValueKind != JsonValueKind.Array)
                    {
                        _problem = "transactions is not a JSON array";
                        return false;
                    }

                    int _index = 0;
                    foreach (JsonElement _element in _document.RootElement.EnumerateArray())
                    {
                        ulong _db;
                        if (_element.ValueKind != JsonValueKind.Object || !readDb(_element, out _db))
                        {
                            _problem = "transaction " + _index.ToString(CultureInfo.InvariantCulture) + " has no db {h,l} object";
                            return false;
                        }
                        _batch.Add(new BatchEntry { Db = _db, Json = _element.GetRawText() });
                        _index++;
                    }
                }
            }
            catch (System.Text.Json.JsonException _e)
            {
                _problem = "transactions is not JSON: " + _e.Message;
                return false;
            }
            return true;
        }

        private static bool readDb(JsonElement _transaction, out ulong _db)
        {
            _db = 0;
            JsonElement _value;
            if (!_transaction.TryGetProperty("db", out _value) || _value.ValueKind != JsonValueKind.Object)
            {
                return false;
            }

            uint _high;
            uint _low;
            if (!readHalf(_value, "h", out _high) || !readHalf(_value, "l", out _low))
            {
                return false;
            }
            _db = ((ulong)_high << 32) | _low;
            return true;
        }

        /// <summary>
        /// One 32-bit half of a jsonlong. The client writes it as a signed int; an unsigned one is
        /// read the same way.
        /// </summary>
        private static bool readHalf(JsonElement _long, string _name, out uint _half)
        {
            _half = 0;
            JsonElement _value;
            long _number;
            if (!_long.TryGetProperty(_name, out _value) || _value.ValueKind != JsonValueKind.Number
                || !_value.TryGetInt64(out _number) || _number < int.MinValue || _number > uint.MaxValue)
            {
                return false;
            }
            _half = unchecked((uint)_number);
            return true;
        }

        #endregion
    }
}
