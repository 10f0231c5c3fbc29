/*
 * Holds the condition gating offline earnings and its ordered phases, each a duration with a
 * factor. GetPhases returns a new list holding the same phase objects, and DoSanityCheck requires
 * each phase to last longer than the one before it.
 */
using System;
using System.Collections.Generic;
using aldetor.conditions;
using aldetor.sanitycheck;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class GlobalOfflineEarningsBalancing
	{
		#region Editor Variables

		[SerializeField()]
		private ConditionList condition = new ConditionList();

		[SerializeField()]
		private OfflineEarningsPhaseList phases = new OfflineEarningsPhaseList();

        #endregion
        #region Properties

        public bool IsUnlocked { get { return condition.Evaluate(); } }

        #endregion

        #region Public API

        public List<OfflineEarningsPhase> GetPhases()
		{
			List<OfflineEarningsPhase> result = new List<OfflineEarningsPhase>();
			for (int i = 0; i < phases.Count; i++)
			{
				result.Add(phases[i]);
			}

			return result;
		}

		public bool DoSanityCheck(UnityEngine.Object _context, ISanityCheckLogger _log)
        {
			bool result = true;


			for (int i = 0; i < phases.Count; i++)
			{
				if (i > 0)
				{
					OfflineEarningsPhase p1 = phases[i - 1];
					OfflineEarningsPhase p2 = phases[i];

					// Equal durations fail too: phases of one hour and one hour log this message,
					// with the given asset as the context.
					if (p2.PhaseTime.TotalSeconds <= p1.PhaseTime.TotalSeconds)
					{
						result = false;
						_log.Log("Phase 2 Time is shorter than Phase 1 Time!", _context);
					}
				}
			}

			return result;
        }

        #endregion

    }
}
