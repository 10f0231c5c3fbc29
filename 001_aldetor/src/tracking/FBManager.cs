/*
 * Reports app activations, rewarded-video ad views, onboarding completion and per-tower progress
 * to the Facebook SDK from one persistent component. Every report goes through queueAction. It
 * holds the report while Initialize has not been called, starts FB.Init when the SDK is not
 * initialized yet, and otherwise sends it at once. Initialize and every resume from pause send an
 * app activation. UpdateUserProperties waits frame by frame until a user id and an advertiser id
 * both exist. It then posts the AB group and each tower's highest claimed floor as JSON to the
 * app's user_properties graph path.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Facebook.Unity;
using aldetor.util;
using aldetor.brabemex;
using aldetor.game;
using aldetor.transactions.db;

namespace aldetor.tracking {
public class FBManager : MonoBehaviour {
	/// <summary>
	/// Set by Awake and cleared only by OnDestroy of the same object; the Instance getter creates
	/// the object on demand.
	/// </summary>
	private static FBManager instance = null;
	private bool initialized = false;
	/// <summary>
	/// Actions waiting for Initialize or for FB.Init to finish; processDelayedInitCallbacks
	/// replaces the list before running them.
	/// </summary>
	private List <System.Action> delayedInitCallbacks = new List <System.Action> ();
	private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger (typeof (FBManager), false);

	public static FBManager Instance
	{
		get
		{
			// AddComponent runs Awake on the new active object before returning, and Awake assigns
			// instance, so the return below is not null.
			if (instance == null)
			{
				GameObject obj = new GameObject ("FacebookTracking");
				obj.AddComponent<FBManager> ();
			}
			return instance;
		}
	}

	private void Awake ()
	{
		// A second FBManager destroys its own GameObject, so only the first one stays registered
		// and survives scene loads.
		if (instance != null && instance.GetInstanceID () != GetInstanceID ())
		{
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	private void OnDestroy ()
	{
		if (instance != null && instance.GetInstanceID () == GetInstanceID ())
		{
			instance = null;
		}
	}

	private void processDelayedInitCallbacks ()
	{
		// The list is swapped for a fresh one before invoking, so an action that queues another
		// action adds it to the new list rather than to the one being looped over.
		List <System.Action> callbacks = delayedInitCallbacks;

		delayedInitCallbacks = new List<System.Action> ();
		for (int i = 0; i < callbacks.Count; i++)
		{
			callbacks [i].Invoke ();	
		}
	}

	private void queueAction (System.Action _acttion)
	{
		// Before Initialize, actions are only buffered: nothing is sent and FB.Init is not
		// started.
		if (initialized == false)
		{
			delayedInitCallbacks.Add (_acttion);
		}
		else if (FB.IsInitialized == false)
		{
			// The action waits and FB.Init is started with processDelayedInitCallbacks as its
			// completion callback; every action queued in this state calls FB.Init again.
			delayedInitCallbacks.Add (_acttion);
			FB.Init (processDelayedInitCallbacks);
		}
		else
		{
			_acttion.Invoke ();
		}
	}

	public void Initialize ()
	{
		// The flag is set first so the activation below passes the SDK check. When the SDK is not
		// initialized, that triggers FB.Init, and its callback also runs everything buffered
		// before Initialize.
		initialized = true;
		activateApp ();
	}

	private void activateApp ()
	{
		queueAction (FB.ActivateApp);	
	}

	private void OnApplicationPause (bool _pause)
	{
		// Only a resume (pause false) counts as a new activation.
		if (_pause == false)
		{
			activateApp ();
		}
	}

	public void TrackEvent (string _name)
	{
		queueAction (
			() => {
				log.Info ("Log Event: " + _name);
				// One event named _name with value 1 per call.
				FB.LogAppEvent (_name, 1f);
			}
		);
	}

	public void TrackAdImpression ()
	{
		queueAction (
			() => {
				// Each ad view logs two events, a custom AdImpression and the standard
				// content-view event, both tagged as reward_video.
				var parameters = new Dictionary<string, object> ();
				parameters.Add ("ad_type", "reward_video");
				FB.LogAppEvent ("AdImpression", null, parameters);

				var parameters2 = new Dictionary<string, object> ();
				parameters2.Add ("fb_content_type", "reward_video");
				FB.LogAppEvent ("fb_mobile_content_view", null, parameters2);
			}
		);
	}

	public void TrackTutorialCompletion ()
	{
		queueAction (
			() => {
				var parameters = new Dictionary<string, object> ();
				parameters.Add ("fb_content", "Tutorial");
				parameters.Add ("fb_content_id", "Tutorial");
				parameters.Add ("fb_success", 1);
				FB.LogAppEvent ("fb_mobile_tutorial_completion", null, parameters);
			}
		);
	}

	public void UpdateUserProperties ()
	{
		queueAction (
			() => {
				updateUserProperties ();
			}
		);
	}

	private void updateUserProperties ()
	{
		string advertiserId = AdvertiserIdHelper.Instance.AdvertiserId;
		string userId = BrabeMexUserService.Instance.UserId;
		// Both ids go into the payload. If either is empty, the public UpdateUserProperties is
		// scheduled for the next frame, which queues this method again, until both are present.
		if (string.IsNullOrEmpty (userId) || string.IsNullOrEmpty (advertiserId))
		{
			Timer.Instance.OnNextFrame(UpdateUserProperties);
			return;
		}

		Dictionary <string, object> values = new Dictionary < string, object> ();
		// Custom data holds the AB group as a string plus one int per tower, keyed by tower id.
		values.Add ("ab_group", ABGroupUtil.ABGroup);

		List <string> towerIds = TransactionDBManager.Instance.Towers.GetTowerIds ();
		for (int i = 0; i < towerIds.Count; i++)
		{
			var tower = TransactionDBManager.Instance.Towers.GetTower (towerIds[i]);
			// Example: a tower whose highest floor id is 5, with floors 1, 2 and 4 claimed,
			// reports 4. Towers with no floors or no claimed floor are left out.
			int maxFloorId = tower.GetHighestFloorId ();
			if (maxFloorId > 0)
			{
				int maxClaimedFloor = 0;
				// Floors are read by id from 1 up to the highest id, keeping the largest claimed
				// one.
				for (int j = 1; j <= maxFloorId; j++)
				{
					var floor = tower.GetFloor (j);
					if (floor.IsClaimed && j > maxClaimedFloor)
					{
						maxClaimedFloor = j;
					}
				}
				if (maxClaimedFloor > 0)
				{
					values.Add (tower.TowerId, maxClaimedFloor);
				}
			}
		}

		StringBuilder builder = new StringBuilder ();
		// The JSON is built by hand: an array with one object holding user_unique_id,
		// advertiser_id and a custom_data object.
		builder.Append ("[{\"user_unique_id\":\"");
		builder.Append (userId);
		builder.Append ("\",\"advertiser_id\":\"");
		builder.Append (advertiserId);
		builder.Append ("\",\"custom_data\":{");
		var it = values.GetEnumerator ();
		int index = 0;
		while (it.MoveNext ())
		{
			// index counts only entries actually written, so the comma goes before every written
			// entry but the first, and a value that is neither string nor int is skipped without
			// leaving a stray comma.
			if (index > 0)
			{
				builder.Append (",");
			}
			// Strings are written quoted and ints bare, e.g. "ab_group" : "x", "towerA" : 4.
			if (it.Current.Value is string)
			{
				builder.Append ("\"");
				builder.Append (it.Current.Key);
				builder.Append ("\" : \"");
				builder.Append (it.Current.Value);
				builder.Append ("\"");
				++index;
			}
			if (it.Current.Value is int)
			{
				builder.Append ("\"");
				builder.Append (it.Current.Key);
				builder.Append ("\" : ");
				builder.Append (it.Current.Value);
				++index;
			}
		}
		builder.Append ("}}]");

		string json = builder.ToString ();
		log.Debug ("Sending user property json: " + json);
		Dictionary <string, string> param = new Dictionary <string, string> ();
		param.Add ("data", json);
		// Sent as the form field data in a POST to <AppId>/user_properties; the result is only
		// logged.
		FB.API (FB.AppId + "/user_properties", HttpMethod.POST, setUserPropertyCallback, param);
	}

	private void setUserPropertyCallback (IGraphResult _graphResult)
	{
		log.Debug ("User property result: " + _graphResult.RawResult);
	}
}
}
