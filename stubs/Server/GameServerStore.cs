/*
 * Part of the stand-in for the game's own server (see GameServer): the users it has registered
 * and the transactions each one has sent, kept in one JSON file. The file, when there is one, is
 * read when the store is made, and it is written (with its folder) after each change, so that a
 * new server process over the same file still knows its users. Not thread-safe by itself:
 * GameServer holds a lock around every use.
 */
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
        private readonly StoreFile file;

        public GameServerStore(string _path)
        {
            path = _path;
            file = File.Exists(path) ? JsonConvert.DeserializeObject<StoreFile>(File.ReadAllText(path)) : new StoreFile();
        }

        public User Find(string _userId)
        {
            return file.Users.Find(_user => _user.UserId == _userId);
        }

        public void Add(User _user)
        {
            file.Users.Add(_user);
        }

        /// <summary>
        /// Writes the whole store to a file beside the real one and then moves it over, so that a
        /// crash in the middle leaves the old file whole.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string _temp = path + ".tmp";
            File.WriteAllText(_temp, JsonConvert.SerializeObject(file, Formatting.Indented));
            File.Move(_temp, path, true);
        }
    }
}
