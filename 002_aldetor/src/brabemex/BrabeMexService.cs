/*
 * A persistent Unity component that sends queued HTTP requests to the server one at a time from
 * Update. Each frame it first handles a finished request and then starts the next queued one, but
 * only when nothing is in flight, a URL is set and no back-off delay is pending. A timeout (no
 * status, or 504) puts the request back at the front and doubles the delay from 10 up to 60
 * seconds. Any other response resets the delay and goes to the caller's callback. Response Date
 * headers keep a local-versus-server clock offset. The same Update drives the 10, 60 and 300
 * second interval callbacks, the polling of outside WWW requests and the one-shot scheduled
 * actions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using aldetor.logging;


namespace aldetor.brabemex
{
	public class BrabeMexService : MonoBehaviour
	{
	    private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(BrabeMexService), false);

	    private static BrabeMexService instance;
	    /// <summary>
	    /// Creates a host GameObject on first access. AddComponent runs Awake at once, which sets
	    /// instance and marks the object DontDestroyOnLoad so the service survives scene changes.
	    /// </summary>
	    public static BrabeMexService Instance {
	        get {
	            if (instance == null) {
	                GameObject _gameObject = new GameObject("BrabeMexService");
	                instance = _gameObject.AddComponent<BrabeMexService>();
	            }

	            return instance;
	        }
	    }


	    /// <summary>
	    /// Id is the key for CancelRequest. Update sends Data as a form when present, otherwise
	    /// RawData as the body, and a plain GET when both are null.
	    /// </summary>
	    private class BrabeMexServiceRequest {
	        public string Id;
	        public string Path;
	        public WWWForm Data;
	        public byte[] RawData;
	        public Action<int, string> Callback;
	    }

	    /// <summary>
	    /// A second copy of the component destroys its whole GameObject and leaves the first one as
	    /// the single instance.
	    /// </summary>
	    void Awake()
	    {
	        // check for other instances with wrong object type 
	        if ( instance != null && instance.GetInstanceID() != GetInstanceID() )
	        {
	            GameObject.Destroy(this.gameObject);
	            return;
	        }
	        instance = this;
	        GameObject.DontDestroyOnLoad(this.gameObject);
	    }


	    public class ScheduledAction {
	    	public Action action;
	    	public float timeLeft;
	    }

	    /// <summary>
	    /// _time is in seconds and is counted down by frame time. Zero or a negative value fires on
	    /// the next Update.
	    /// </summary>
	    public void ScheduleAction( float _time, Action _callback ) {

	    	ScheduledAction action = new ScheduledAction();
	    	action.timeLeft = _time;
	    	action.action = _callback;

	    	this.scheduledActions.Add(action);
	    }

	    /// <summary>
	    /// Due actions are taken out of the list first and only then called, so an action scheduled
	    /// from inside a callback does not disturb the loop and starts counting down on the next
	    /// frame. Actions are removed in reverse index order and then called in reverse: with A and
	    /// B both due, removed becomes [B, A] and they run as A, B, in the order they were added.
	    /// </summary>
	    void processScheduledActions( float _dt ) {

	    	List<ScheduledAction> removed = new List<ScheduledAction>();

	    	for (int i = this.scheduledActions.Count - 1; i >= 0; i-- ) {
	    		ScheduledAction action = this.scheduledActions[i];

	    		action.timeLeft -= _dt;

	    		if (action.timeLeft <= 0) {
	    			removed.Add( action );
	    			this.scheduledActions.RemoveAt( i );
	    		}
	    	}

	    	for (int i = removed.Count - 1; i >= 0; i-- ) {
	    		removed[i].action();
	    	}

	    }

	    /// <summary>
	    /// currentRequest is the one request in flight. canceledRequests holds ids of in-flight
	    /// requests whose response must be thrown away when it arrives.
	    /// </summary>
	    private WWW currentRequest;
	    private BrabeMexServiceRequest currentRequestData;
	    private List<BrabeMexServiceRequest> requestQueue = new List<BrabeMexServiceRequest>();
	    private HashSet< string > canceledRequests = new HashSet<string>();

	    private string url;
	    /// <summary>
	    /// requestTimer is the number of seconds left before the next request may start. expoDelay
	    /// is the wait to use after the next timeout, kept between 10 and 60.
	    /// </summary>
	    private float requestTimer;
	    private float expoDelay = 10;

	    /// <summary>
	    /// Local time minus server time in seconds. It is positive when the local clock runs ahead.
	    /// </summary>
	    private double serverDiffInSeconds;
	    private DateTime lastServerResponse;



	    private List< Action > intervall_10_callbacks = new List<Action>();
	    private List< Action > intervall_60_callbacks = new List<Action>();
	    private List< Action > intervall_300_callbacks = new List<Action>();

	    /// <summary>
	    /// These accumulators carry leftover time between firings so the intervals do not drift.
	    /// </summary>
	    private float elapsedTime10 = 0;
	    private float elapsedTime60 = 0;
	    private float elapsedTime300 = 0;

	    private List< ScheduledAction > scheduledActions = new List<ScheduledAction>();

	    public string URL {
	        get { return this.url; }
	    }

	    /// <summary>
	    /// Before any response has carried a Date header, lastServerResponse is DateTime.MinValue,
	    /// so this span is enormous.
	    /// </summary>
	    public TimeSpan LastServerResponse {
	        get { return DateTime.UtcNow.Subtract( this.lastServerResponse); }
	    }

	    public bool HasServerResponse {
	        get { return true; }
	    }

	    public TimeSpan ServerTimeDiff {
	        get 
	        { 
	            return TimeSpan.FromSeconds( this.serverDiffInSeconds);
	        }
	    }

	    public void AddIntervall10Callback( Action _callback ) {
	       this.intervall_10_callbacks.Add( _callback );
	    }

	    public void RemoveIntervall10Callback( Action _callback ) {
	       this.intervall_10_callbacks.Remove( _callback );
	    }

	    public void AddIntervall60Callback( Action _callback ) {
	       this.intervall_60_callbacks.Add( _callback );
	    }

	    public void RemoveIntervall60Callback( Action _callback ) {
	       this.intervall_60_callbacks.Remove( _callback );
	    }

	    public void AddIntervall300Callback( Action _callback ) {
	       this.intervall_300_callbacks.Add( _callback );
	    }

	    public void RemoveIntervall300Callback( Action _callback ) {
	       this.intervall_300_callbacks.Remove( _callback );
	    }


	    /// <summary>
	    /// Callbacks added or removed during the round take effect from the next round. One removed
	    /// mid-round still runs this time.
	    /// </summary>
	    void callCallbacks( List< Action > _callbackList) {

	        // safe copy of callback list in case new items get added from within these callbacks
	        List< Action > copy = new List<Action>();

	        for (int i = 0; i < _callbackList.Count; i++) {
	            copy.Add( _callbackList[i] );
	        }

	        for (int i = 0; i < copy.Count; i++) {
	            copy[i]();
	        }
	    }


	    /// <summary>
	    /// Until a URL is set, Update starts no requests and queued ones simply wait.
	    /// </summary>
	    public void SetURL( string _url ) {

	        this.url = _url;
	    }



	    /// <summary>
	    /// The returned GUID is the handle for CancelRequest. The bytes are sent as the POST body.
	    /// </summary>
	    public string QueueRawRequest( string _path, byte[] _rawData, Action< int, string > _callback ) {

	        string id = System.Guid.NewGuid().ToString();

	        BrabeMexServiceRequest msReq = new BrabeMexServiceRequest { 
	            Id = id,
	            Path = _path,
	            Data = null,
	            RawData = _rawData,
	            Callback = _callback
	        };
	        this.requestQueue.Add( msReq );

	        return id;
	    }

	    /// <summary>
	    /// A null _postData builds no form, so the request goes out as a GET.
	    /// </summary>
	    public string QueueRequest( string _path, Dictionary< string, string > _postData, Action< int, string > _callback ) {

	        WWWForm service_data = null;

	        if (_postData != null) {
	            service_data = new WWWForm();

	            foreach (KeyValuePair< string, string > kvp in _postData) {
	                service_data.AddField(kvp.Key, kvp.Value );
	            }
	        }

	        string id = System.Guid.NewGuid().ToString();

	        BrabeMexServiceRequest msReq = new BrabeMexServiceRequest { 
	            Id = id,
	            Path = _path,
	            Data = service_data,
	            RawData = null,
	            Callback = _callback
	        };
	        this.requestQueue.Add( msReq );

	        return id;
	    }

	    /// <summary>
	    /// An unknown id changes nothing. If the request is already in flight it is not aborted;
	    /// its response is later dropped without callback or retry.
	    /// </summary>
	    public void CancelRequest( string _id ) {

	        for (int i = this.requestQueue.Count - 1; i >= 0; i--) {
	            if (this.requestQueue[i].Id == _id) {
	                this.requestQueue.RemoveAt(i);
	            }
	        }

	        if (this.currentRequestData != null && this.currentRequestData.Id == _id) {
	            this.canceledRequests.Add( _id );
	        }

	    }

	    public class ExternalWWW {
	        public WWW request;
	        public Action< WWW > callback;
	    }

	    List< ExternalWWW > externalRequests = new List<ExternalWWW>();

	    public void AddExternalRequest( WWW _request, Action< WWW > _callback ) {

	        this.externalRequests.Add( new ExternalWWW() {
	            request = _request,
	            callback = _callback
	        } );

	    }

	    /// <summary>
	    /// Finished requests are removed before any callback runs, so a callback may add new
	    /// outside requests without breaking the scan.
	    /// </summary>
	    void checkExternalRequests() {
	        if (this.externalRequests.Count > 0) {

	            List< ExternalWWW > doneRequests = new List<ExternalWWW>();

	            for (int i = this.externalRequests.Count - 1; i >=0; i--) {

	                ExternalWWW req = this.externalRequests[i];
	                if (req.request.isDone) {
	                    this.externalRequests.RemoveAt(i);
	                    doneRequests.Add(req);
	                }
	            }

	            for (int i = 0; i < doneRequests.Count; i++) {
	                doneRequests[i].callback( doneRequests[i].request );
	            }
	        }
	    }



	    /// <summary>
	    /// Subtracts the stored offset from local time. For example, a local time of 12:00:05 with
	    /// an offset of 5 gives 12:00:00.
	    /// </summary>
	    public DateTime GetServerTime() {
	        return DateTime.Now.AddSeconds( this.serverDiffInSeconds * -1.0 );
	    }

		/// <summary>
		/// The flag is only stored and read back through IsExclusiveMode; nothing in this class
		/// behaves differently because of it.
		/// </summary>
		private bool isExclusiveMode = false;
		public bool IsExclusiveMode { get { return this.isExclusiveMode; } }
		public void SwitchExclusiveMode() {
			this.isExclusiveMode = true; 
		}

		public void SwitchPublicMode() {
			this.isExclusiveMode = false;
		}

		/// <summary>
		/// The in-flight WWW is only forgotten, so its response is never read and its callback
		/// never runs. A pending requestTimer still holds back the next request.
		/// </summary>
		public void ClearQueue() {

			this.currentRequest = null;
			this.currentRequestData = null;

			this.requestQueue.Clear();
		}

	    void Update() {

	        // The back-off countdown runs every frame, even while a request is in flight.
	        if ( this.requestTimer > 0) {
	            this.requestTimer -= Time.deltaTime;
	        }


	        if ( this.currentRequest != null && this.currentRequest.isDone) {

	            WWW res = this.currentRequest;
	            this.currentRequest = null;

	            BrabeMexServiceRequest reqData = this.currentRequestData;
	            this.currentRequestData = null;

	            // The STATUS header holds the status line. For "HTTP/1.1 504 Gateway Timeout" the
	            // second token gives 504. The value stays -1 when the header is missing or
	            // unreadable.
	            int responseStatus = -1;
	            if (res.responseHeaders != null && res.responseHeaders.ContainsKey("STATUS")) {
	                string[] status = res.responseHeaders["STATUS"].Split(' ');
	                if (status.Length >= 2) {
	                    int parsedStatus = 0;
	                    if (int.TryParse(status[1], out parsedStatus)) {
	                        responseStatus = parsedStatus;
	                    }
	                }
	            }

	            // If the server date reads 10:00:00 and local time is 10:00:03, the offset becomes
	            // 3. A Date value that cannot be read leaves the offset as it was.
	            DateTime serverDate;
	            if (res.responseHeaders != null && res.responseHeaders.ContainsKey("Date") && DateTime.TryParse( res.responseHeaders["Date"], out serverDate )) {
	                this.serverDiffInSeconds = DateTime.Now.Subtract( serverDate ).TotalSeconds;

	                this.lastServerResponse = DateTime.UtcNow;
	            }

	            // A cancelled request is dropped here without callback or retry, and the back-off
	            // delay is left as it was.
	            if ( this.canceledRequests.Contains( reqData.Id) ) {
	                this.canceledRequests.Remove( reqData.Id );
	            }
	            // timeout may occour when the loaded module requires more time to respond
				else if (responseStatus == -1 || responseStatus == 504) {
	                // The request goes back to the front so queue order is kept. Successive
	                // timeouts wait 10, 20, 40, 60, 60 seconds.
	                this.requestQueue.Insert( 0, reqData );
	                this.requestTimer = this.expoDelay;
	                this.expoDelay *= 2;
	                if (this.expoDelay > 60) {
	                    this.expoDelay = 60;
	                }
	            }
	            else {
	                // Every status except -1 and 504, including 4xx and 500, counts as an answer
	                // and resets the back-off to 10.
	                this.expoDelay = 10;
	                // callback first, so new requests get sorted to the front ( used in user service to insert credentials and authenticate request before actual request is send)
	                reqData.Callback( responseStatus, res.text );
	            }

            }

	        // This runs after the response handling above, so a request a callback has just queued
	        // can start in the same frame.
	        if (this.currentRequest == null && this.requestQueue.Count > 0 &&
	            this.url != null &&
	            this.requestTimer <= 0.0)
	        {

	            BrabeMexServiceRequest reqData = this.requestQueue[0];
	            this.requestQueue.RemoveAt(0);
	            this.currentRequestData = reqData;

	            if ( reqData.Data != null ) {
	                this.currentRequest = new WWW( this.url + reqData.Path, reqData.Data);
	            } else if ( reqData.RawData != null) {
	                this.currentRequest = new WWW( this.url + reqData.Path, reqData.RawData );
	            } else {
	                this.currentRequest = new WWW( this.url + reqData.Path );
	            }
	        }

	        // Subtracting the period keeps the remainder. After a single 25 second frame, the 10
	        // second list fires once with 15 seconds carried, so it fires again on the next frame.
	        float dt = Time.deltaTime;

	        this.elapsedTime10 += dt;
	        if (this.elapsedTime10 >= 10) {
	            this.elapsedTime10 -= 10;

	            callCallbacks( this.intervall_10_callbacks );
	        }

	        this.elapsedTime60 += dt;
	        if (this.elapsedTime60 >= 60) {
	            this.elapsedTime60 -= 60;

	            callCallbacks( this.intervall_60_callbacks );
	        }

	        this.elapsedTime300 += dt;
	        if (this.elapsedTime300 >= 300) {
	            this.elapsedTime300 -= 300;

	            callCallbacks( this.intervall_300_callbacks );
	        }

	        checkExternalRequests();
	        this.processScheduledActions( Time.deltaTime );
	    }

	}
}
