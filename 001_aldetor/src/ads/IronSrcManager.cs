/*
 * Keeps one persistent component that wraps the IronSource ad SDK. Initialize sets consent, starts
 * the SDK and passes the stored user id if credentials exist; SetUserId and pause forwarding reach
 * the SDK only after that. The component also serves as a small event hub: timer callbacks run
 * once per frame from Update, and pause callbacks run on each application pause change after
 * initialization.
 */
using System;
using System.Collections.Generic;
using aldetor.logging;
using UnityEngine;
using Logger = aldetor.logging.Logger;


namespace aldetor.ads
{
	public class IronSrcManager : MonoBehaviour
	{
		private static IronSrcManager instance;
		private bool initialized;

		private List<Action> timerCallbacks = new List<Action>();
		private List<Action<bool>> pauseCallbacks = new List<Action<bool>>();

		private static Logger log = LogManager.Instance.GetLogger(typeof(IronSrcManager), false);


		/// <summary>
		/// Lazily creates a GameObject carrying the component when none exists; AddComponent runs
		/// Awake, which registers it and keeps it across scene loads.
		/// </summary>
		public static IronSrcManager Instance
		{
			get 
			{
				if (instance == null)
				{
					var go = new GameObject("IronSource");
					instance = go.AddComponent<IronSrcManager>();
				}
				return instance;

			}
		}



		private void Awake()
		{

			// Any later copy destroys its own GameObject, so only the first registered instance
			// keeps receiving Update and pause events.
			if (instance != null && instance.GetInstanceID() != this.GetInstanceID())
			{
				Destroy(gameObject);
			}
			else
			{
				instance = this;
				DontDestroyOnLoad(gameObject);
			}

		}
			


		private void OnDestroy()
		{
			// Clears the static reference only when the registered instance itself is destroyed,
			// so removing a rejected duplicate leaves it intact.
			if (instance != null && instance.GetInstanceID() == this.GetInstanceID())
			{
				instance = null;
			}
		}



		public bool Initialized { get { return initialized; } }



		public void Initialize()
		{
			IronSource.Agent.setConsent(true);

			IronSource.Agent.init ("YOUR_IRONSOURCE_APP_KEY");


			// The user id is passed at init only when the transaction database's user has
			// credentials; later ids go through SetUserId.
			if (transactions.db.TransactionDBManager.Instance.User.HasCredentials)
			{
				IronSource.Agent.setUserId(transactions.db.TransactionDBManager.Instance.User.UserID);
			}


			initialized = true;
		}


		public void SetUserId(string _userId)
		{
			if (initialized)
			{
				IronSource.Agent.setUserId(_userId);
			}
		}




		private void OnApplicationPause(bool _pause)
		{
			// Pause events before Initialize are neither forwarded to the SDK nor passed to pause
			// callbacks.
			if (initialized)
			{
				log.Info("IRONSRC: Application Paused: " + _pause);

				IronSource.Agent.onApplicationPause(_pause);
				callPauseCallbacks(_pause);
			}
		}


		#region managing callbacks

		public void RegisterTimerCallback(Action _callback)
		{
			// Null and already registered delegates are ignored, so each callback runs at most
			// once per frame.
			if (_callback != null && !timerCallbacks.Contains(_callback))
			{
				timerCallbacks.Add(_callback);
			}
		}


		public void UnregisterTimerCallback(Action _callback)
		{
			if (timerCallbacks.Contains(_callback))
			{
				timerCallbacks.Remove(_callback);
			}
		}


		public void RegisterPauseCallback(Action<bool> _callback)
		{
			if (_callback != null && !pauseCallbacks.Contains(_callback))
			{
				pauseCallbacks.Add(_callback);
			}
		}


		public void UnregisterPauseCallback(Action<bool> _callback)
		{
			if (pauseCallbacks.Contains(_callback))
			{
				pauseCallbacks.Remove(_callback);
			}
		}


		private void callTimerCallbacks()
		{
			// The loop reads the live Count, so a callback added during the loop also runs in the
			// same pass.
			for (int i = 0; i < timerCallbacks.Count; i++)
			{
				timerCallbacks[i]();
			}
		}


		private void callPauseCallbacks(bool _paused)
		{
			for (int i = 0; i < pauseCallbacks.Count; i++)
			{
				pauseCallbacks[i](_paused);
			}
		}


		#endregion

		/// <summary>
		/// Timer callbacks fire every frame whether or not Initialize has run.
		/// </summary>
		private void Update()
		{
			callTimerCallbacks();
		}

	}
}
