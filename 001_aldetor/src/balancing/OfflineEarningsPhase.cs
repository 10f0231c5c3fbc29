/*
 * One offline earnings phase: a serialized duration exposed as a TimeSpan, plus a float factor.
 * GlobalOfflineEarningsBalancing requires the durations to rise strictly from phase to phase.
 */
using System;
using aldetor.datatypes;
using UnityEngine;


namespace aldetor.balancing
{
    [Serializable]
    public class OfflineEarningsPhase
    {
        #region Editor Variables

        [SerializeField()]
        private CFTimeSpan phaseTime;

        [SerializeField()]
        private float phaseFactor;

        #endregion
        #region Properties

        public TimeSpan PhaseTime { get { return phaseTime.Timespan; } }
        public float PhaseFactor { get { return phaseFactor; } }

        #endregion
    }
}
