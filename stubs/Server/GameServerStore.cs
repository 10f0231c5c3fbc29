/*
 * Part of the stand-in for the game's own server (see GameServer): the users it has registered
 * and the transactions each one has sent, kept in one JSON file. The file is read when the store
 * is made (and made, with its folder, when it is missing) and written again after each change,
 * so that a new server process over the same file still knows its users. Not thread-safe by
 * itself: GameServer holds a lock around every use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace stubs.server
{
    internal class GameServerStore
    {
        /// <summary>
        /// One registered user. The transactions are the JSON texts as the client sent them, in
        /// db order; LatestTransaction is the db version the next one must carry.
        /// </summary>
        internal class User
        {
            [JsonProperty("userId")]
            public string UserId;

            [JsonProperty("password")]
            public string Password;

            [JsonProperty("latestTransaction")]
            public ulong LatestTransaction;

            [JsonProperty("transactions")]
            public List<string> Transactions = new List<string>();
        }

        private class StoreFile
        {
            [JsonProperty("users")]
            public List<User> Users = new List<User>();
        }

        private readonly string path;
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly List<User> order = new List<User>();

        public GameServerStore(string _path)
        {
            path = Path.GetFullPath(_path);
            load();
        }

        public User Find(string _userId)
        {
            User _user;
            if (_userId != null && users.TryGetValue(_userId, out _user))
            {
                return _user;
            }
            return null;
        }

        public void Add(User _user)
        {
            users.Add(_user.UserId, _user);
            order.Add(_user);
        }

        /// <summary>
        /// Writes the whole store to a file beside the real one and then moves it over, so that a
        /// crash in the middle leaves the old file whole.
        /// </summary>
        public void Save()
        {
            StoreFile _file = new StoreFile();
            _file.Users.AddRange(order);
            string _text = JsonConvert.SerializeObject(_file, Formatting.Indented);

            string _folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(_folder))
            {
                Directory.CreateDirectory(_folder);
            }
            string _temp = path + ".tmp";
            File.WriteAllText(_temp, _text);
            File.Move(_temp, path, true);
        }

        private void load()
        {
            if (!File.Exists(path))
            {
                Save();
                return;
            }

            string _text = File.ReadAllText(path);
            if (_text.Trim().Length == 0)
            {
                Save();
                return;
            }

            StoreFile _file;
            try
            {
                _file = JsonConvert.DeserializeObject<StoreFile>(_text);
            }
            catch (JsonException _e)
            {
                throw new InvalidDataException("The game server's store file " + path + " is not readable: " + _e.Message, _e);
            }
            if (_file == null || _file.Users == null)
            {
                throw new InvalidDataException("The game server's store file " + path + " holds no user list.");
            }

            foreach (User _user in _file.Users)
            {
                if (_user == null || string.IsNullOrEmpty(_user.UserId) || users.ContainsKey(_user.UserId))
                {
                    throw new InvalidDataException("The game server's store file " + path + " holds a user without a unique id.");
                }
                if (_user.Transactions == null)
                {
                    _user.Transactions = new List<string>();
                }
                Add(_user);
            }
        }
    }
}
