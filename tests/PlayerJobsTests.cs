// The player's other jobs from the taps and the app's pauses: the double-income boost, idle
// earnings, the game menu, the back button, notifications, sessions and the first tutorial, seen in
// the printed screen, the stand-ins' printed calls and the save state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using aldetor.balancing;
using aldetor.brabemex;
using aldetor.example;
using aldetor.game;
using aldetor.settings;
using aldetor.statemachine;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.ui;
using aldetor.util;
using UnityEngine;
using Xunit;

namespace aldetor.tests
{
    public class PlayerJobsTests : PlayTest
    {
        /// <summary>
        /// A short name for the one boost type these tests use.
        /// </summary>
        private const TowersTowerBoosts.TowerBoostType Double = TowersTowerBoosts.TowerBoostType.DoubleIncome;

        [Fact]
        public void AnAdGivesDoubleIncomeExtendedUpToTheMaximumUntilItExpires()
        {
            StartWithShip();
            Tap("boost");
            Tap("WatchButton");
            EngineLoop.Run(0.5f);
            // The first ad adds 30 minutes.
            Assert.Contains("Timer=\"Added 00:30:00\"", Phone.Describe());
            Tap("ClaimButton");
            TowersTowerBoosts.TowerBoostEntry boost = Tower.Boosts.GetBoost(Double);
            Assert.InRange((boost.EndTime - DateTime.UtcNow).TotalMinutes, 29, 30);

            // 3 h 50 min left: the next ad adds only the 10 min up to the 4 h maximum
            SetField(boost, "duration", (int)(DateTime.UtcNow.AddHours(3).AddMinutes(50) - boost.StartTime).TotalSeconds);
            Tap("WatchButton");
            EngineLoop.Run(0.5f);
            // Only the start of the text is checked, since the seconds vary with running time.
            Assert.Contains("Timer=\"Added 00:10:0", Phone.Describe());
            Assert.InRange((boost.EndTime - DateTime.UtcNow).TotalHours, 3.99, 4);
            Tap("ClaimButton");
            Tap("CloseButton");
            Assert.Contains("Timer=\"3h 59m\"", Phone.Describe());
            Tap("ship_1_0");
            EngineLoop.Run(6f);
            // One trip under the boost pays 10, double the 5 it paid before.
            Assert.Equal(10, CurrencyManager.Instance.Credits);
            // Both watched ads were counted.
            Assert.Equal(2, GetField(TransactionDBManager.Instance.Statistics.ads, "rewardedAds"));

            // Moving the start 5 h back puts the end, at most 4 h after it, in the past.
            SetField(boost, "startTime", DateTime.UtcNow.AddHours(-5).ToUnixtime());
            Tap("ship_1_0");
            EngineLoop.Run(6f);
            // This trip pays the plain 5, and the boost is removed once expired.
            Assert.Equal(15, CurrencyManager.Instance.Credits);
            Assert.Null(Tower.Boosts.GetBoost(Double));
            Assert.Contains("Off=\"2x income off\"", Phone.Describe());
        }

        [Fact]
        public void ShipsEarnWhileAwayAndTheCreditsAreOfferedOnResumeAndOnANewStart()
        {
            StartWithShip();
            // The boost began 10 minutes ago and lasts 30, so 20 minutes are left.
            Apply(new AddTowerBoostTransaction("Tower_01", Double, DateTime.UtcNow.AddMinutes(-10), TimeSpan.FromMinutes(30)));
            DateTime boostEnd = Tower.Boosts.GetBoost(Double).EndTime;
            Tap("ship_1_0");
            // The pause records the leaving: a pending idle reward and the ship's progress on its
            // trip.
            EngineLoop.SetPaused(true);
            Assert.True(Tower.SuspendState.PendingIdleReward);
            Assert.True(Tower.SuspendState.GetFloor(1).GetProgress()[0] > 0);

            // an hour away: the trip under way ends within the boost and pays double
            Tower.SuspendState.SetLeaveTime(DateTime.UtcNow.AddHours(-1));
            EngineLoop.SetPaused(false);
            EngineLoop.Run(0.5f);
            Assert.StartsWith("IdleRewardScreen", TopScreen);
            // The trip's 5 credits, doubled by the boost.
            Assert.Contains("NewCredits=\"Your ships earned 10\"", Phone.Describe());
            Tap("WatchButton");
            // Watching the ad doubles the offered 10 to 20.
            Assert.Contains("NewCredits=\"Your ships earned 20\"  OldCredits=\"doubled from 10\"", Phone.Describe());
            Tap("TakeButton");
            Assert.Null(TopScreen);
            Assert.Equal(20, TransactionDBManager.Instance.Inventory.currencies.Credits);
            Assert.False(Tower.SuspendState.PendingIdleReward);
            // the boost's ad and this one
            Assert.Equal(2, GetField(TransactionDBManager.Instance.Statistics.ads, "rewardedAds"));
            // the boost time counted off at this entry is not counted off again
            TowersTowerBoosts.TowerBoostEntry boost = Tower.Boosts.GetBoost(Double);
            // The boost's start is moved to the moment of this entry while its end stays the same,
            // so only the remaining time is left in it.
            Assert.InRange((DateTime.UtcNow - boost.StartTime).TotalSeconds, 0, 2);
            Assert.Equal(boostEnd, boost.EndTime);

            Tap("ship_1_0");
            EngineLoop.SetPaused(true);
            // A leave an hour ago with the ship's current progress, which the next boot offers as
            // idle credits.
            Apply(new LeaveTowerTransaction_v2("Tower_01", DateTime.UtcNow.AddHours(-1), new Dictionary<int, float[]> { { 1, Tower.SuspendState.GetFloor(1).GetProgress() } }));
            Boot();
            Assert.True(EngineLoop.RunUntil(() => TopScreen != null, 5f));
            Assert.Contains("NewCredits=\"Your ships earned 10\"", Phone.Describe());
            Tap("TakeButton");
            // The 20 taken before plus the 10 offered now.
            Assert.Equal(30, CurrencyManager.Instance.Credits);
        }

        [Fact]
        public void TheMenuKeepsItsTogglesOverARestartOpensTheLinksAndShowsThePlayerAndVersion()
        {
            StartWithShip();
            Tap("menu");
            string screen = Phone.Describe();
            Assert.Contains("PlayerId=\"Player " + BrabeMexUserService.Instance.UserHandle + "\"", screen);
            // The sync part shows either a count of unsynced transactions or that a connection is
            // under way.
            Assert.Matches("Version=\"v1.0.0 - \\w+ \\d+ \\((Not synced: \\d+|Connecting...)\\)\"", screen);
            foreach (string toggle in new[] { "music", "sound", "sleepmode", "floatingtexts" })
            {
                // Each toggle starts on, so one tap turns each off.
                Tap(toggle);
            }
            // Turning sleep mode off keeps the screen awake.
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            string opened = Printed(() =>
            {
                foreach (string link in new[] { "CommunityButton", "FacebookButton", "SupportButton", "TermsButton", "PrivacyButton" })
                {
                    Tap(link);
                }
            });
            // The support mail's subject carries the player's handle.
            Assert.Equal(new[] { "https://example.com/community", "https://example.com/facebook", "mailto:support@example.com?subject=Tower%20"
                + BrabeMexUserService.Instance.UserHandle, "https://example.com/terms", "https://example.com/privacy" },
                Regex.Matches(opened, "OpenURL: (.*)").Cast<Match>().Select(m => m.Groups[1].Value.Trim()));
            Tap("CloseButton");
            Assert.Null(TopScreen);

            // The toggles are read back after a restart.
            Restart();
            Tap("menu");
            Assert.Contains("(music)  Off=\"Music off\"  (sound)  Off=\"Sound off\"  (sleepmode)  Off=\"Sleep mode off\"  (floatingtexts)  Off=\"Floating texts off\"",
                Phone.Describe());
            Assert.False(LocalSettingsManager.Instance.TextsOn);
        }

        [Fact]
        public void BackClosesTheTopScreenElseAsksAndLeavingSavesAndQuits()
        {
            StartWithShip();
            Tap("menu");
            // With a screen open, back closes it.
            back();
            Assert.Null(TopScreen);
            // With no screen open, back asks whether to leave.
            back();
            Assert.StartsWith("LeaveGameScreen", TopScreen);
            Tap("StayButton");
            Assert.Null(TopScreen);
            Assert.False(EngineLoop.QuitRequested);

            back();
            // Leaving schedules notifications before it requests quitting.
            Assert.Contains("ScheduleNotification", Printed(() => Tap("LeaveButton")));
            Assert.True(EngineLoop.QuitRequested);
            // Leaving records the idle reward that the next start offers.
            Assert.True(Tower.SuspendState.PendingIdleReward);
            // the pause that follows the quit records nothing more
            ulong saved = TransactionDBManager.Instance.LatestLiveTransaction;
            EngineLoop.SetPaused(true);
            // The pause the quit brings adds no transaction.
            Assert.Equal(saved, TransactionDBManager.Instance.LatestLiveTransaction);
        }

        [Fact]
        public void NotificationsAreScheduledOnSuspendAndCancelledOnStartAndResume()
        {
            Assert.Contains("NotificationHelper.CancelAllNotifications()", Printed(StartWithShip));

            string suspend = Printed(() => EngineLoop.SetPaused(true));
            // tomorrow at 10:00 local time, and the second in three days at 18:00
            double tomorrow = (DateTime.Today.AddDays(1).AddHours(10) - DateTime.Now).TotalSeconds;
            // The first notification has id 0 and the second id 1.
            Match first = Regex.Match(suspend, "ScheduleNotification\\((\\d+), 0, Tower, notification_small, notification_big, Tower, Your ships have brought in credits. Come and collect them!\\)");
            Assert.InRange(int.Parse(first.Groups[1].Value), tomorrow - 2, tomorrow + 1);
            Assert.Contains(", 1, Tower, notification_small, notification_big, Tower, Your ships are waiting at their docks.)", suspend);

            Assert.Contains("NotificationHelper.CancelAllNotifications()", Printed(() => EngineLoop.SetPaused(false)));

            // an hour that has passed today comes tomorrow
            TimeSpan midnight = JsonUtility.FromJson<NotificationEntry>("{\"time\":{}}").Time;
            Assert.InRange(midnight, TimeSpan.Zero, TimeSpan.FromDays(1));
        }

        [Fact]
        public void EachSessionIsCountedAndTimedAndItsEndSavesTheCredits()
        {
            StartWithShip();
            Tap("ship_1_0");
            EngineLoop.Run(6f);
            TransactionDBManager db = TransactionDBManager.Instance;
            Assert.Equal(1, db.Statistics.sessions.Count);
            // Moving the session's start back 2 minutes gives a known play time at the pause.
            db.Statistics.sessions.SetSessionStart(DateTime.UtcNow.AddMinutes(-2));

            EngineLoop.SetPaused(true);
            // The pause ends the session and times it from its start.
            Assert.InRange(db.Statistics.sessions.PlayTime.TotalSeconds, 120, 122);
            // The pause saves the credits to the inventory.
            Assert.Equal(5, db.Inventory.currencies.Credits);
            EngineLoop.SetPaused(false);
            // Resuming starts a new session.
            Assert.Equal(2, db.Statistics.sessions.Count);

            Restart();
            // The restart's boot counts one more.
            Assert.Equal(3, TransactionDBManager.Instance.Statistics.sessions.Count);
            Assert.Equal(5, CurrencyManager.Instance.Credits);
        }

        [Fact]
        public void ANewGameRunsTheTutorialWhichBlocksTheOtherButtonsUntilTheShipIsTappedAndBought()
        {
            Boot();
            Tap("AcceptButton");
            // The tutorial shows its one screen once the new game starts.
            Assert.True(EngineLoop.RunUntil(() => ScreenController.TutorialInstance != null && ScreenController.TutorialInstance.ScreenCount == 1, 5f));
            Assert.Contains("[TutorialScreen] Text=\"Welcome! Tap your ship to open its hangar: your first ship is free.\"", Phone.Describe());
            Tap("menu");
            Tap("upgrade_1");
            // While the tutorial runs, the menu and upgrade buttons open nothing.
            Assert.Null(TopScreen);

            // the hangar closed without buying: the tutorial starts over
            Tap("ship_1_0");
            // The ship button is let through; the hangar opens and the tutorial screen hides.
            Assert.StartsWith("FloorUpgradeScreen", TopScreen);
            Assert.Equal(0, ScreenController.TutorialInstance.ScreenCount);
            Tap("CloseButton");
            // Closing the hangar without a purchase brings the tutorial screen back.
            Assert.Equal(1, ScreenController.TutorialInstance.ScreenCount);

            Tap("ship_1_0");
            Tap("buy_0");
            Tap("OkButton");
            // Closing after the purchase ends the tutorial and logs its completion.
            Assert.Contains("FB.LogAppEvent(fb_mobile_tutorial_completion,", Printed(() => Tap("CloseButton")));
            Assert.Equal(0, ScreenController.TutorialInstance.ScreenCount);
            Tap("menu");
            // Once the tutorial is over, the menu opens again.
            Assert.StartsWith("GameMenuScreen", TopScreen);

            Restart();
            EngineLoop.Run(1f);
            // After a restart the finished tutorial does not come back.
            Assert.Equal(0, ScreenController.TutorialInstance.ScreenCount);

            // a push saved before the command took a text (version 1) still shows its screen
            List<UnityEngine.Object> screen = new List<UnityEngine.Object> { Resources.Load<TutorialScreen>("tutorial/TutorialScreen") };
            // Deserializes the saved command with those objects and runs a single update.
            CommandUtil.DeserializeCommandBase64("AQAAAAEAAAAAAAAA", screen).Update(null);
            EngineLoop.Run(0.5f);
            Assert.Equal(1, ScreenController.TutorialInstance.ScreenCount);
        }

        private static void back()
        {
            // Escape is the key Unity reports for the Android back button.
            EngineLoop.PressKey(KeyCode.Escape);
            EngineLoop.Run(0.5f);
        }
    }
}
