/*
 * Holds one process-wide switch that makes upgrades cost nothing when true; it is false by
 * default.
 */
namespace aldetor.cheats
{
    public class CheatState
    {
        public bool ZeroUpgradeCost = false;

        private static CheatState instance;

        public static CheatState Instance
        {
            get
            {
                if (instance == null)
                    instance = new CheatState();
                return instance;
            }
        }

    }
}
