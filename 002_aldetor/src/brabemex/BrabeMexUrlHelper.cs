/*
 * Loads BrabeMexConfig from Resources on first use and caches it in a static field. BrabeMexURL
 * always appends "/live" to the base address. The admin endpoints append "/live" or "/test" by
 * environment, or nothing for any other value, followed by the admin path. Auth and GameDB return
 * bare paths, which BrabeMexService appends to its own URL.
 */
using UnityEngine;

namespace aldetor.brabemex
{
	public class BrabeMexUrlHelper 
	{
		static BrabeMexConfig config;

		static void ensureConfig()
		{
			// If the asset is not found, config stays null and the next call tries the load again.
			// The property access that follows then throws a NullReferenceException.
			if ( config == null ) 
				config = Resources.Load< BrabeMexConfig >("BrabeMexconfig");
		}
	    public static string BrabeMexURL {
	        get 
	        {
				ensureConfig();

	           string env = "/live";

	            return config.BaseURL + env;
	        }
	    }

	    public static string AuthEndpoint {
	        get { 
				ensureConfig();
				return config.Auth; 
			}
	    }



	    public static string GameDBEndpoint {
	        get {
				ensureConfig();
				return config.GameDB; 
			}
	    }
		public static string GetAdminUserEndpoint( BrabeMexEnvironment _env ) {
			ensureConfig();
			string env = "";
			if ( BrabeMexEnvironment.Live == _env )
				env = "/live";
			if ( BrabeMexEnvironment.Test == _env )
				env = "/test";

			return config.BaseURL + env + config.AdminUser;
		}
		public static string GetAdminGameDBEndpoint( BrabeMexEnvironment _env ) {
			ensureConfig();
			string env = "";
			if ( BrabeMexEnvironment.Live == _env )
				env = "/live";
			if ( BrabeMexEnvironment.Test == _env )
				env = "/test";

			return config.BaseURL + env + config.AdminGameDB;
		}
	}

}
