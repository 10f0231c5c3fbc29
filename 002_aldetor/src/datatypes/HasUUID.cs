/*
 * Declares a contract for objects to report a string identifier through GetUUID.
 */
using UnityEngine;

namespace aldetor.datatypes
{
	/// <summary>
	/// Interface for all objects that need to have an UUID. It is the UUID of the respective Brabemex Database.
	/// </summary>
	public interface HasUUID
	{
		string GetUUID();
	}
}
