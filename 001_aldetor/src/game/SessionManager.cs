/*
 * Tracks whether a play session is active and writes a start or end transaction to the store when
 * that state flips. A start is applied only when the store is ready, holds a live transaction and
 * no session is active; an end needs the same store conditions and an active session, so starts
 * and ends alternate. The end record carries the time played since the session start kept in the
 * store's statistics, and the current credit balance.
 */
using aldetor.transactions;
using aldetor.transactions.db;
using System;
using UnityEngine;

namespace aldetor.game
{
    public class SessionManager
    {
        private static SessionManager instance;
        private State state = State.Unknown;

        public enum State
        {
            Unknown,
            Active,
            Suspended
        }

        public SessionManager() { }

        public static SessionManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new SessionManager();

                return instance;
            }
        }

        public void OnSessionStart()
        {
            if (TransactionDBManager.Instance.IsReady && TransactionDBManager.Instance.LatestLiveTransaction > 0 &&
                state != State.Active)
            {
                state = State.Active;
                DateTime sessionBeginsAt = DateTime.UtcNow;

                var startTransaction = new SessionStartTransaction(sessionBeginsAt);
                TransactionDBManager.Instance.ApplyTransaction(startTransaction);
            }
        }

        public void OnSessionEnd()
        {
            if (TransactionDBManager.Instance.IsReady &&
                TransactionDBManager.Instance.LatestLiveTransaction > 0 &&
                state == State.Active)
            {
                state = State.Suspended;
                DateTime sessionEndsAt = DateTime.UtcNow;
                var activeSessionTime = sessionEndsAt.Subtract(TransactionDBManager.Instance.Statistics.sessions.SessionStart);

                // A stored start later than now gives a negative span, which is clamped to zero.
                if (activeSessionTime.TotalSeconds <= 0)
                    activeSessionTime = TimeSpan.Zero;

                var endTransaction = new SessionEndTransaction(sessionEndsAt, activeSessionTime, CurrencyManager.Instance.Credits);
                TransactionDBManager.Instance.ApplyTransaction(endTransaction);
            }
        }
    }
}
