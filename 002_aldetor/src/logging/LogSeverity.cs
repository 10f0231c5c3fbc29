/*
 * Ranks log severity as integers from Debug (0) up to Error (3).
 */
namespace aldetor.logging {
	/// <summary>
	/// Specifies the log's severity level.
	/// </summary>
	public enum LogSeverity : int
	{
		Debug,   // Level=0
		Info,    // Level=1
		Warning, // Level=2
		Error    // Level=3
	}
}
