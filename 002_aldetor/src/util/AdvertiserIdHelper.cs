/*
 * A singleton asks Unity asynchronously for the advertising identifier and the tracking flag and
 * caches the answer for later reads. Reading AdvertiserId while it is null or empty starts a
 * request and returns the current value, which stays null until the callback arrives.
 */
using System;
using UnityEngine;
using aldetor.logging;

namespace aldetor.util
{
/** Singleton to query AdvertiserId asynchronously and provide it as a globally known value.
 */
public class AdvertiserIdHelper
{	
	static AdvertiserIdHelper instance;
	public static AdvertiserIdHelper Instance  {
		get {
			if (instance == null) {
				instance = new AdvertiserIdHelper();
			}
			return instance;
		}
	}

	static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(AdvertiserIdHelper), false);

	private bool trackingEnabled = false;

	public bool TrackingEnabled {
		get { return trackingEnabled; }
	}

	///<summary>Set once the advertising identifier callback has been called.</summary>
	private string advertiserId = null;

	public string AdvertiserId {
		get {
			//Start retrieval if not yet available; the value is returned as currently known.
			if (string.IsNullOrEmpty (advertiserId))
				retrieveId ();
			return advertiserId;
		}
	}

	/// <summary>
	/// True while a request is outstanding, so repeated reads or RetrieveId calls start only one
	/// request; it is cleared when the callback arrives.
	/// </summary>
	bool retrievingId = false;
	CallbackList callbacks = new CallbackList(false);

	void retrieveId()
	{
		if(!retrievingId)
		{
			retrievingId = true; //guard against re-entry once we've started the process, since we're aten't synchronous.
			Application.RequestAdvertisingIdentifierAsync(advertiserIdCallback);
		}
	}

	public void RetrieveId(Action _callback = null)
	{
		if (!retrievingId)
		{
			if (_callback != null)
				callbacks.AddCallback(_callback);
			retrieveId();
		}
		else
			callbacks.AddCallback(_callback);
	}

	/// <summary>
	/// Stores the reported values whether or not an error message came with them, then runs the
	/// queued callbacks.
	/// </summary>
	private void advertiserIdCallback(string _advertisingId, bool _trackingEnabled, string _errorMsg)
	{
		retrievingId = false; //allow advertiserId getter.
		advertiserId = _advertisingId;
		trackingEnabled = _trackingEnabled;
		log.Debug ("Received advertiser info: " + _advertisingId + " " + _trackingEnabled + " " + _errorMsg);
		callbacks.CallCallbacks ();
	}
}
}
