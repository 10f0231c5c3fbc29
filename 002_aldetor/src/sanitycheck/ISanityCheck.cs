/*
 * Defines self-checks that report each problem through a logger, with a Unity object as context,
 * and return whether the check passed.
 */
namespace aldetor.sanitycheck
{
    public interface ISanityCheckLogger
    {
        void Log(string _message, UnityEngine.Object _context);
    }

    public interface ISanityCheck
    {
        /// <summary>
        /// Runs the sanity check
        /// </summary>
        /// <param name="_log">the logger used to log errors.</param>
        /// <returns>if sanity check passed</returns>
        bool DoSanityCheck(ISanityCheckLogger _log);
    }
}
