/*
 * Picks which backend the client targets: Staging for development, Test or Live.
 */
namespace aldetor.brabemex
{
	/// <summary>
	/// Indicates if you're developing against Staging or Production.
	/// </summary>
	public enum BrabeMexEnvironment
	{
	    Staging,
	    Live,
	    Test
	}
}
