// The game as a player starts it: the example's scenes and the data of Resources on the engine
// loop, with the server stand-in, the player tapping the real buttons.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using aldetor.brabemex;
using aldetor.example;
using aldetor.game;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.ui;
using aldetor.util;
using stubs.server;
using UnityEngine;
using Xunit;

namespace aldetor.tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts and disposes its own
    /// GameServer.
    /// </summary>
    public abstract class PlayTest : GameTest
    {
        protected readonly GameServer Server;

        protected PlayTest()
        {
            // The server listens at the URL, auth and game database from the game's own config, so
            // the game's requests reach it; its users file lies under DataPath.
            BrabeMexConfig config = Resources.Load<BrabeMexConfig>("BrabeMexconfig");
            Server = new GameServer(config.BaseURL, config.Auth, config.GameDB, Path.Combine(DataPath, "server", "users.json"));
            Server.Start();
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }

        /// <summary>
        /// Starts the game as the phone does and waits for the first screen.
        /// </summary>
        protected static void Boot()
        {
            // The loop and singletons are reset first, so nothing from an earlier boot in the same
            // test remains before the scenes start.
            EngineLoop.Reset();
            ResetSingletons();
            Scenes.Start();
            // One second of engine time lets the first screen appear.
            EngineLoop.Run(1f);
        }

        protected static void Tap(string _id)
        {
            // On failure the message carries the printed screen, showing which ids were there.
            Assert.True(Phone.Tap(_id), _id + " is not on the screen:\n" + Phone.Describe());
            // Half a second lets the tap's screens and transactions settle before the next step.
            EngineLoop.Run(0.5f);
        }

        protected static string TopScreen
        {
            // Null when the menu has no current screen; otherwise it takes the IScreen child at
            // ScreenCount - 1 as the top screen, for example index 1 when two screens are open.
            get { return ScreenController.MenuInstance.GetCurrentScreenId() == null ? null : ScreenController.MenuInstance.GetComponentsInChildren<IScreen>()[ScreenController.MenuInstance.ScreenCount - 1].name; }
        }

        /// <summary>
        /// A new game: consent given, the tower open, the first ship bought in the floor screen.
        /// </summary>
        protected static void StartWithShip()
        {
            Boot();
            Tap("AcceptButton");
            // The tower context exists only once the new game has started after consent.
            Assert.True(EngineLoop.RunUntil(() => TowerContext.Instance != null, 5f));
            // Opens floor 1's ship 0, buys ship 0 in that screen, confirms, and closes it again.
            Tap("ship_1_0");
            Tap("buy_0");
            Tap("OkButton");
            Tap("CloseButton");
        }

        /// <summary>
        /// Leaves the app as Android does and starts it again over the same data folder.
        /// </summary>
        protected static void Restart()
        {
            // Pausing first has the game record its leaving, as a real suspend does, before the
            // boot reads the same data.
            EngineLoop.SetPaused(true);
            Boot();
            Assert.True(EngineLoop.RunUntil(() => TowerContext.Instance != null, 5f));
        }

        protected static TowersTower Tower
        {
            get { return TransactionDBManager.Instance.Towers.GetTower("Tower_01"); }
        }

        /// <summary>
        /// What the stand-ins print while the action runs.
        /// </summary>
        protected static string Printed(System.Action _action)
        {
            TextWriter stdout = System.Console.Out;
            StringWriter text = new StringWriter();
            // Console output is redirected for the action and restored in finally, so output after
            // a failing action is not lost.
            System.Console.SetOut(text);
            try
            {
                _action();
            }
            finally
            {
                System.Console.SetOut(stdout);
            }
            return text.ToString();
        }
    }

    public class StartTests : PlayTest
    {
        [Fact]
        public void FirstStartAsksForConsentUntilGivenThenStartsANewGameAndRegisters()
        {
            Boot();
            Assert.StartsWith("DSGVOScreen", TopScreen);
            Tap("DeclineButton");
            Assert.StartsWith("DSGVODeclinedScreen", TopScreen);
            Tap("BackButton");
            Assert.StartsWith("DSGVOScreen", TopScreen);
            // Declining and going back record no transaction.
            Assert.Equal(0UL, TransactionDBManager.Instance.LatestLiveTransaction);

            Tap("AcceptButton");
            Assert.True(EngineLoop.RunUntil(() => TowerContext.Instance != null && TransactionDBManager.Instance.User.HasCredentials, 5f));
            TransactionDBManager db = TransactionDBManager.Instance;
            // The new game is placed in one of these four A/B groups.
            Assert.Contains(db.Statistics.meta.ABGroup, new[] { "gameplay_v02_ref", "gameplay_v02_no_banner", "gameplay_v02_info_ui", "gameplay_v02_tutorial" });
            TowersTowerFloor floor = db.Towers.GetTower("Tower_01").GetFloor(1);
            Assert.True(floor.IsClaimed && floor.Level == 1);
            Assert.True(EngineLoop.RunUntil(() => BrabeMexUserService.Instance.HasSessionId, 5f));
            string screen = Phone.Describe();
            Assert.Contains("(ship_1_0)", screen);
            Assert.Contains("(upgrade_1)", screen);
            // The printed screen shows button ids in parentheses next to their texts.
            Assert.Contains("Claim for 50", screen);

            // the advertising id is kept; a second ask while a request is under way waits for its answer
            AdvertiserIdHelper ids = AdvertiserIdHelper.Instance;
            Assert.Equal(ids.AdvertiserId, db.Statistics.meta.IDFA);
            int answered = 0;
            // Two asks while the first request runs: neither is answered at once, and both are
            // answered in the next frame.
            ids.RetrieveId(() => answered++);
            ids.RetrieveId(() => answered++);
            Assert.Equal(0, answered);
            EngineLoop.Frame();
            Assert.Equal(2, answered);
        }

        [Fact]
        public void ABoughtShipFliesOutAndBackAndBringsCredits()
        {
            StartWithShip();
            // Buying the first ship costs nothing, so the credits are still 0.
            Assert.Equal(0, CurrencyManager.Instance.Credits);

            Tap("ship_1_0");
            EngineLoop.Run(6f);

            Assert.Equal(5, CurrencyManager.Instance.Credits);
            Assert.Contains("Credits 5", Phone.Describe());
        }

        [Fact]
        public void TheTransactionsReachTheServerAndAreAcknowledged()
        {
            StartWithShip();
            Tap("menu");
            // Opening the menu starts a sync; the wait ends when the server has acknowledged the
            // latest transaction.
            Assert.True(EngineLoop.RunUntil(() => TransactionDBManager.Instance.LatestAckTransaction == TransactionDBManager.Instance.LatestLiveTransaction, 20f));

            TransactionDBManager db = TransactionDBManager.Instance;
            // Transaction ids count up from 1, so the latest live id equals the number of
            // transactions the server holds.
            Assert.Equal((int)db.LatestLiveTransaction, Server.GetTransactions(db.User.UserID).Count);
            Assert.Equal(db.LatestLiveTransaction, Server.GetLatestTransaction(db.User.UserID));
            Assert.Contains("(Not synced: 0)", Phone.Describe());

            // the answer to a batch was lost: the next batch starts at a stale id, is refused, and
            // goes again from the id that the server gives anew (the open menu syncs at once)
            SetField(BrabeMexGameDBService.Instance, "lastServerTransactionId", db.LatestLiveTransaction - 1);
            // A new transaction gives the next batch something to send.
            Apply(new SessionStartTransaction(System.DateTime.UtcNow));
            Assert.True(EngineLoop.RunUntil(() => db.LatestAckTransaction == db.LatestLiveTransaction, 30f));
            Assert.Equal(db.LatestLiveTransaction, Server.GetLatestTransaction(db.User.UserID));
        }

        [Fact]
        public void AnAnswerWhoseDateCannotBeReadStillReachesItsCaller()
        {
            // Port 0 lets the system pick a free loopback port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task answer = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    // Reads the request once and ignores it; only the reply matters.
                    stream.Read(new byte[4096], 0, 4096);
                    // The Date header cannot be parsed as a date, while status and body are valid.
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: someday\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            string received = null;
            BrabeMexService.Instance.SetURL("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            // The callback receives the status code and the body text.
            BrabeMexService.Instance.QueueRequest("game", null, (_code, _text) => received = _code + " " + _text);

            Assert.True(EngineLoop.RunUntil(() => received != null, 5f));
            Assert.Equal("200 ok", received);
            // Waits until the reply thread has written and closed before stopping the listener.
            answer.Wait();
            listener.Stop();
        }

        [Fact]
        public void ASecondStartSkipsConsentLogsInAndShowsTheSameTower()
        {
            StartWithShip();
            Tap("ship_1_0");
            EngineLoop.Run(6f);
            string user = TransactionDBManager.Instance.User.UserID;
            // The pause records the state that the second boot reads.
            EngineLoop.SetPaused(true);

            // No consent tap this time: the tower opens straight away.
            Boot();
            Assert.True(EngineLoop.RunUntil(() => TowerContext.Instance != null, 5f));
            Assert.True(EngineLoop.RunUntil(() => BrabeMexUserService.Instance.HasSessionId, 5f));
            Assert.Equal(user, TransactionDBManager.Instance.User.UserID);
            // The 5 credits earned before the pause are still there.
            Assert.Equal(5, CurrencyManager.Instance.Credits);
            Assert.True(TransactionDBManager.Instance.Towers.GetTower("Tower_01").GetFloor(1).HasBoughtShip(0));
            Assert.Contains("Credits 5", Phone.Describe());
        }
    }
}
