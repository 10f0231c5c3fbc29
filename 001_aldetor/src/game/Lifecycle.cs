/*
 * Drives app startup and app-wide pause and resume through one instance that persists across scene
 * loads. Start is a coroutine that applies local settings and initializes the transaction
 * database. On a first run it waits for consent and writes an initial game transaction with a
 * random A/B group. It then starts the session, backend login or registration, ads, analytics and
 * currency sync, and loads the tower scene. Pausing schedules notifications and ends the session,
 * and resuming restarts it. IsWatchingAd is a five-minute flag that TowerContext reads to tell an
 * ad pause from a real one.
 */
using aldetor.ads;
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.logging;
using aldetor.brabemex;
using aldetor.sanitycheck;
using aldetor.settings;
using aldetor.sound;
using aldetor.tracking;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace aldetor.game
{
    public class Lifecycle : MonoBehaviour, ISanityCheck
    {
        public enum LifecycleState
        {
            Boot,
            Tower
        }

        public AudioMixer Mixer { get { return mixer; } }

        [Header("Balancing")]
        [SerializeField]
        [NotNull]
        private GlobalBalancing globalBalancing = null;

        [Header("Sound")]
        [SerializeField]
        [NotNull]
        private AudioMixer mixer = null;

        /* instance */

        private static Lifecycle instance = null;

        public static Lifecycle Instance { get { return instance; } }

        private void Awake()
        {
            // A later copy, such as one in a reloaded scene, destroys its own GameObject, so only
            // the first Lifecycle stays alive across scenes.
            if((instance != null) && (instance.GetInstanceID() != GetInstanceID()))
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            // The static handle is cleared only when the registered instance is this one, so
            // destroying a rejected duplicate leaves the original registered.
            if((instance != null) && (instance.GetInstanceID() == GetInstanceID()))
            {
                instance = null;
            }
        }

        /* state management */
        private LifecycleState state;

        public LifecycleState State { get { return state; } }

        // Start is called before the first frame update
        private IEnumerator Start()
        {
            // Pending notifications are removed at startup, and HandleSuspend schedules them again
            // on the next pause.
            NotificationUtil.CancelAllNotifications();


            Application.targetFrameRate = 60;

            LocalSettingsManager localSettings = LocalSettingsManager.Instance;

            // With SleepMode on, the OS dims the screen as usual; with it off, the display stays
            // awake.
            if(localSettings.SleepMode)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
            else
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }

            AudioManager.Instance.SetMusic(localSettings.Music);
            AudioManager.Instance.SetSFX(localSettings.SFX);

            // The drag threshold scales with screen density: 460 dpi gives (int)(460 / 11.5) = 40
            // pixels. Unity reports 0 dpi when it cannot tell, which gives a threshold of 0.
            EventSystem.current.pixelDragThreshold = (int)(Screen.dpi / 11.5f);

            TransactionDBSetup.Setup();

            // The database must finish initializing before anything below reads
            // LatestLiveTransaction, User or Inventory.
            yield return TransactionDBManager.Instance.Initialize();

            // Zero live transactions marks a fresh install, so the consent flow and the initial
            // game transaction run only once.
            if(TransactionDBManager.Instance.LatestLiveTransaction == 0)
            {
                // ShowDSGVO calls the callback only on acceptance, so WaitUntil keeps the
                // coroutine suspended through any number of declines.
                bool accepted = false;
                BootContext.Instance.ShowDSGVO(() => {
                    accepted = true;
                });
                yield return new WaitUntil(() => { return accepted; });

                yield return new WaitForSecondsRealtime(0.2f);

                InitGameTransaction transaction = new InitGameTransaction();
                transaction.SetInstallVersion(Application.version);
                // Random.value lies in [0, 1] and each branch covers a quarter. For example, 0.3
                // fails the first test and lands in gameplay_v02_no_banner, while exactly 0.25
                // stays in the first group.
                float rnd = UnityEngine.Random.value;
                string abGroup = "<none>";
                if (rnd <= 0.25f)
                {
                    abGroup = "gameplay_v02_ref";
                }
                else if(rnd <= 0.5f)
                {
                    abGroup = "gameplay_v02_no_banner";
                }
                else if(rnd <= 0.75f)
                {
                    abGroup = "gameplay_v02_info_ui";
                }
                else 
                {
                    abGroup = "gameplay_v02_tutorial";
                }
                // TowerContext.Start compares the stored group against the no-banner string, so
                // the two names must match.
                transaction.SetABGroup(abGroup);
                transaction.SetPlatform(Application.platform.ToString());
                TransactionDBManager.Instance.ApplyTransaction(transaction);
            }
            
            SessionManager.Instance.OnSessionStart();
            string url = BrabeMexUrlHelper.BrabeMexURL;
            BrabeMexService.Instance.SetURL(url);
            // Stored credentials are reused for login. Otherwise registration runs, and
            // onNewCredentials saves the new pair when it arrives.
            if(TransactionDBManager.Instance.User.HasCredentials)
            {
                BrabeMexUserService.Instance.SetCredentials(TransactionDBManager.Instance.User.UserID, TransactionDBManager.Instance.User.Password);
                BrabeMexUserService.Instance.LoginWithCredentials();
            }
            else
            {
                BrabeMexUserService.Instance.NewCredentialsReceived += onNewCredentials;
                BrabeMexUserService.Instance.Register();
            }
            BrabeMexGameDBService.Instance.Initialize(TransactionDBManager.Instance);

            // The advertiser id arrives asynchronously and is written as its own transaction
            // whenever RetrieveId calls back.
            AdvertiserIdHelper.Instance.RetrieveId(() => 
            {
                IDFATransaction transaction = new IDFATransaction(AdvertiserIdHelper.Instance.AdvertiserId);
                TransactionDBManager.Instance.ApplyTransaction(transaction);
            });

            IronSrcManager.Instance.Initialize();
            
            FBManager.Instance.Initialize();
            FBManager.Instance.UpdateUserProperties();
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
            
            string appsFlyerId = AppsFlyer.getAppsFlyerId();
            AppsFlyerIdTransaction appsFlyerTransaction = new AppsFlyerIdTransaction(appsFlyerId);
            TransactionDBManager.Instance.ApplyTransaction(appsFlyerTransaction);
            
            // Currency state is loaded from the database inventory before the tower scene starts
            // using CurrencyManager.
            CurrencyManager.Instance.SyncWithDB(TransactionDBManager.Instance.Inventory.currencies);
            
            yield return switchToTower();
        }

        private void OnApplicationPause(bool _pause)
        {
            // On resume, the session restarts and notifications are cleared. User properties are
            // refreshed only once the database is ready and holds at least one transaction.
            if(!_pause)
            {
                SessionManager.Instance.OnSessionStart();
                NotificationUtil.CancelAllNotifications();
                if(TransactionDBManager.Instance.IsReady && TransactionDBManager.Instance.LatestLiveTransaction > 0)
                {
                    FBManager.Instance.UpdateUserProperties();
                }
            }
            else
            {
                HandleSuspend();
            }
        }

        public void HandleSuspend()
        {
            // Notifications are scheduled only after a first run is recorded and the feature is
            // unlocked in balancing; the session ends either way.
            if(TransactionDBManager.Instance.IsReady && TransactionDBManager.Instance.LatestLiveTransaction > 0 && globalBalancing.Notifications.IsUnlocked)
            {
                List<NotificationEntry> entries = globalBalancing.Notifications.Notificatons;
                for(int i = 0; i < entries.Count; i++)
                {
                    // Entries with zero or negative time are skipped, and the list index serves as
                    // the notification id. Seconds are truncated, so 90.7 s becomes 90.
                    TimeSpan time = entries[i].Time;
                    if(time.TotalSeconds > 0)
                    {
                        NotificationUtil.ScheduleNotification((int)time.TotalSeconds, i, Application.productName, "notification_small", "notification_big", Application.productName, entries[i].Text);
                    }
                }
            }
            SessionManager.Instance.OnSessionEnd();
        }

        /// <summary>
        /// The handler unsubscribes first, so only the first credentials received are stored; the
        /// user id is also passed to the ads manager.
        /// </summary>
        private void onNewCredentials(string _userId, string _password)
        {
            BrabeMexUserService.Instance.NewCredentialsReceived -= onNewCredentials;
            TransactionDBManager.Instance.StoreUserCredentials(_userId, _password);
            IronSrcManager.Instance.SetUserId(_userId);
        }

        private IEnumerator switchToTower()
        {
            // The config is stored before the scene load because TowerContext.Awake in the new
            // scene reads it from ContextConfigStore. State switches to Tower only after loading
            // finishes.
            TowerContext.TowerContextConfig config = new TowerContext.TowerContextConfig();
            config.TowerId = "Tower_01";
            ContextConfigStore.Instance.StoreConfig(config);
            yield return SceneManager.LoadSceneAsync("tower");
            state = LifecycleState.Tower;
        }

        /// <summary>
        /// Marks the start of an ad so that TowerContext can skip the idle reward on the resume the
        /// ad causes.
        /// </summary>
        public void SetWatchingAd()
        {
            isWatchingAd = true;
            watchingAdTime = DateTime.UtcNow;
        }

        private bool isWatchingAd = false;
        /// <summary>
        /// The flag expires when read. After SetWatchingAd at 12:00, a read at 12:06 is past five
        /// minutes, so the flag is cleared and false is returned; a read at 12:04 returns true.
        /// </summary>
        public bool IsWatchingAd { 
            get 
            {
                if(isWatchingAd)
                {
                    TimeSpan span = DateTime.UtcNow.Subtract(watchingAdTime);
                    if(span.TotalMinutes > 5)
                    {
                        isWatchingAd = false;
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
        private DateTime watchingAdTime;

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}
