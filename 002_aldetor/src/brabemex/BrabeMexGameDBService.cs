/*
 * Keeps the player's local transaction list in step with the game DB endpoint through one lazily
 * created instance. Initialize hooks updateSyncStatus to BrabeMexService's interval callback and
 * to the session-id event. Each sync first fetches the server's last transaction id, then sends
 * batches of up to 20 later transactions, and each success response acknowledges them locally and
 * may send the next batch at once. A single in-flight flag, with a 120-second expiry, serializes
 * these requests, and a validation error stops syncing until ClearValidationError is called.
 * Loading a saved partition and fetching profile info are separate requests whose results go only
 * to event subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using aldetor.logging;
using aldetor.transactions;
using aldetor.transactions.db;
using UnityEngine;


namespace aldetor.brabemex
{
    /// <summary>
    /// Micro fire game database service.
    /// </summary>
    public class BrabeMexGameDBService
    {
        /// <summary>
        /// The log.
        /// </summary>
        static Logger log = LogManager.Instance.GetLogger( typeof( BrabeMexGameDBService ) );

        /// <summary>
        /// The instance.
        /// </summary>
        static BrabeMexGameDBService instance;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static BrabeMexGameDBService Instance {
            get
            {
                if(instance == null)
                    instance = new BrabeMexGameDBService();

                return instance;
            }
        }

        #region TimePassed

        /// <summary>
        /// The time passed.
        /// </summary>
        float timePassed = 0.0f;

        /// <summary>
        /// Gets the time passed.
        /// </summary>
        /// <value>The time passed.</value>
        public float TimePassed {
            get
            {
                return timePassed;
            }
        }

        /// <summary>
        /// Adds the time passed.
        /// </summary>
        /// <param name="_dt">Dt.</param>
        public void AddTimePassed( float _dt )
        {
            timePassed += _dt;
        }

        /// <summary>
        /// Swaps the time passed.
        /// </summary>
        /// <returns>The time passed.</returns>
        public float SwapTimePassed()
        {
            // Amounts below a millisecond return 0 and are not reset, so they keep accumulating.
            // Example: at 0.0004 the call returns 0 and keeps the value; after 0.0008 more, the
            // total is 0.0012, which is returned, and the field is reset to 0.
            if(timePassed < 0.001)
                return 0.0f;
            
            var dt = timePassed;
            timePassed = 0.0f;

            return dt;
        }

        #endregion

        #region Synchronize

        /// <summary>
        /// Gets a value indicating whether this <see cref="aldetor.brabemex.BrabeMexGameDBService"/> fast sync mode.
        /// </summary>
        /// <value><c>true</c> if fast sync mode; otherwise, <c>false</c>.</value>
        public bool FastSyncMode {
            get
            {
                return fastSyncMode;
            }
        }

        /// <summary>
        /// Sets the fast sync mode.
        /// </summary>
        /// <param name="_val">Value.</param>
        public void SetFastSyncMode( bool _val )
        {
            fastSyncMode = _val;

            // Turning fast mode on starts a sync attempt straight away; turning it off only
            // affects later checks.
            if(fastSyncMode)
                updateSyncStatus();
        }

        /// <summary>
        /// The fast sync.
        /// </summary>
        bool fastSyncMode;

        #endregion

        #region Validation Error

        /// <summary>
        /// Occurs when validation error.
        /// </summary>
        public event Action ValidationError;

        /// <summary>
        /// The has validation error flag.
        /// </summary>
        bool hasValidationError = false;

        /// <summary>
        /// Gets a value indicating whether this instance has validation error.
        /// </summary>
        /// <value><c>true</c> if this instance has validation error; otherwise, <c>false</c>.</value>
        public bool HasValidationError {
            get
            {
                return hasValidationError;
            }
        }

        /// <summary>
        /// Clears the validation error.
        /// </summary>
        public void ClearValidationError()
        {
            hasValidationError = false;
            // Resetting lastTransactionSent to the default DateTime makes the next
            // updateSyncStatus see a huge elapsed time, so it sends without the five-second wait.
            invalidTransactionIdCounter = 0;

            lastTransactionSent = new DateTime();
        }

        /// <summary>
        /// Sets the validation error.
        /// </summary>
        void setValidationError()
        {
            hasValidationError = true;

            // The flag is set before the event fires, so handlers already see HasValidationError
            // as true.
            if(ValidationError != null)
                ValidationError();
        }

        #endregion

        #region Message

        /// <summary>
        /// The time the last transactions were answered.
        /// </summary>
        DateTime lastTransactionSent = new DateTime();

        /// <summary>
        /// The transaction db manager.
        /// </summary>
        ITransactionDBManager transactionDBManager;

        /// <summary>
        /// The initialized flag.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// The request flag.
        /// </summary>
        bool requestActive = false;

        /// <summary>
        /// The last request.
        /// </summary>
        DateTime lastRequest;

        /// <summary>
        /// Received server id flag.
        /// </summary>
        bool hasReceivedServerTransactionId = false;

        /// <summary>
        /// The last server id.
        /// </summary>
        ulong lastServerTransactionId;

        /// <summary>
        /// The last server id response.
        /// </summary>
        [Serializable]
        public class LastServerTransactionResponse
        {
            /// <summary>
            /// JsonUtility fills this field by matching its name to the JSON key; callers read it
            /// through ULongValue.
            /// </summary>
            public jsonlong latestTransaction;
        }

        /// <summary>
        /// The invalid transaction identifier counter.
        /// </summary>
        int invalidTransactionIdCounter = 0;

        /// <summary>
        /// Initialize the specified _dbManager.
        /// </summary>
        /// <param name="_dbManager">Db manager.</param>
        public void Initialize( ITransactionDBManager _dbManager )
        {
            transactionDBManager = _dbManager;

            // The DB manager is replaced on every call, but the callbacks are registered only
            // once, so calling Initialize again does not subscribe twice.
            if(!initialized)
            {
                initialized = true;

                BrabeMexService.Instance.AddIntervall10Callback( updateSyncStatus );
                BrabeMexUserService.Instance.SessionIdReceived += onSessionIdreceived;
            }
        }

        /// <summary>
        /// Raises the session identifier received event.
        /// </summary>
        void onSessionIdreceived()
        {
            updateSyncStatus();
        }

        /// <summary>
        /// Sets the request.
        /// </summary>
        void setRequest()
        {
            requestActive = true;
            // canSendRequest uses this timestamp to let a new request through after 120 seconds if
            // no response has cleared the flag.
            lastRequest = DateTime.UtcNow;
        }

        /// <summary>
        /// Clears the request.
        /// </summary>
        void clearRequest()
        {
            requestActive = false;
        }

        /// <summary>
        /// Determines if can send request.
        /// </summary>
        /// <returns><c>true</c> if this instance can send request; otherwise, <c>false</c>.</returns>
        bool canSendRequest()
        {
            // A request counts as stale after 120 seconds. Example: a request set at time t still
            // blocks at t+100 s, but at t+121 s a new one may be sent even though requestActive is
            // still true.
            return !requestActive || DateTime.UtcNow.Subtract( lastRequest ).TotalSeconds > 120;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="aldetor.brabemex.BrabeMexGameDBService"/> has recived last server id.
        /// </summary>
        /// <value><c>true</c> if has recived last server id; otherwise, <c>false</c>.</value>
        public bool HasReceivedLastServerTransaction {
            get
            {
                return hasReceivedServerTransactionId;
            }
        }
            
        /// <summary>
        /// Gets the last identifier.
        /// </summary>
        /// <value>The last identifier.</value>
        public ulong LastServerTransaction {
            get
            {
                return lastServerTransactionId;
            }
        }
            
        /// <summary>
        /// Gets a value indicating whether syncing is allowed.
        /// </summary>
        /// <value><c>true</c> if synched allowedt; otherwise, <c>false</c>.</value>
        public bool SyncAllowed {
            get
            {
                return syncAllowed;
            }
        }

        /// <summary>
        /// Stops the syncing.
        /// </summary>
        public void StopSyncing()
        {
            syncAllowed = false;
        }
            
        /// <summary>
        /// Resumes the syncing.
        /// </summary>
        public void ResumeSyncing()
        {
            syncAllowed = true;
        }

        /// <summary>
        /// The syncing flag.
        /// </summary>
        bool syncAllowed = true;

        /// <summary>
        /// Updates the sync status.
        /// </summary>
        void updateSyncStatus() 
        {
            // The periodic callback and the session-id event both land here. The steps run in
            // order: in-flight check, halt on validation error, fetch the server id if it is not
            // known yet, then the time throttle.
            if( canSendRequest() )
            {
                if(HasValidationError)
                    return;
            
                if(!hasReceivedServerTransactionId)
                {
                    retriveServerTransactionId();
                    return;
                }
            
                // lastTransactionSent starts at the default DateTime, so the first sync after
                // startup passes the five-second check at once.
                var timeSinceLastTransaction = DateTime.UtcNow.Subtract( lastTransactionSent ).TotalSeconds;

                // A negative elapsed time, meaning the clock moved backwards, resets the baseline.
                // In normal mode this call still sends nothing, because the negative value fails
                // the greater-than-5 test.
                if(timeSinceLastTransaction < 0.0)
                    lastTransactionSent = DateTime.UtcNow;
            
                if( timeSinceLastTransaction > 5 || FastSyncMode ) //limit update time
                {
                    // Takes up to 20 transactions after the last id the server reported.
                    // sendTransactions returns without any request if the list is empty.
                    var transactions = TransactionManager.Instance.GetTransactions( lastServerTransactionId, 20 );     
                    sendTransactions( transactions );
                }   
            }
        }

        /// <summary>
        /// Retrives the server transaction identifier.
        /// </summary>
        void retriveServerTransactionId()
        {
            // Without a session id nothing is queued; the SessionIdReceived handler tries again
            // once an id arrives.
            if(! canSendRequest() || !BrabeMexUserService.Instance.HasSessionId)
                return;
            
            // The flag is set before queuing so that a second tick arriving before the response
            // cannot queue a duplicate request.
            setRequest();
            var data = new Dictionary<string,string>();
            data.Add( "action", "getLastTransactionId" );
            data.Add( "sessionId", BrabeMexUserService.Instance.SessionId );

            BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.GameDBEndpoint, data, onLastServerTransactionReceived );
        }

        /// <summary>
        /// Raises the last server transaction received event.
        /// </summary>
        /// <param name="_code">Code.</param>
        /// <param name="_text">Text.</param>
        void onLastServerTransactionReceived( int _code, string _text )
        {
            // The flag is cleared first, so every outcome, errors included, allows the next
            // attempt.
            clearRequest();

            if(_code == 401)
            {
                // A 401 means the session expired. hasReceivedServerTransactionId stays false, so
                // the id fetch is repeated once a new session id arrives.
                BrabeMexUserService.Instance.InvalidateSession();
                return;
            }

            // Any other non-200 code is dropped; the next interval tick retries the fetch.
            if(_code != 200)
                return;
            
            var response = JsonUtility.FromJson<LastServerTransactionResponse>( _text );

            if(response != null)
            {
                lastServerTransactionId = response.latestTransaction.ULongValue;

                // The server is ahead of the local state. Example: server 42 and local
                // acknowledged 40 means the local DB is asked whether it can reapply to 42; if it
                // cannot, a validation error stops all further syncing.
                if( lastServerTransactionId > transactionDBManager.LatestAckTransaction )
                {   
                    log.Warn( "Server has higher transaction count: local:" + transactionDBManager.LatestAckTransaction + " server:" + lastServerTransactionId );

                    // Maybe the new transactions were already applied but not in order => Reapply acknowledged
                    // This is the case e.g. after login to updated player profile
                    if(!transactionDBManager.CanReapplyAcknowledgedDB( lastServerTransactionId ))
                    {
                        log.Err( "Validation Error: Could not update transactions to server id!" );

                        setValidationError();
                        return;
                    }
                }
                
                // updateSyncStatus moves on to sending only after this flag is set. Calling it
                // right away lets the first batch go without waiting for the next tick.
                hasReceivedServerTransactionId = true;
                updateSyncStatus();
            }
        }

        /// <summary>
        /// Sends the transactions.
        /// </summary>
        /// <param name="_transactions">Transactions.</param>
        void sendTransactions( List<TransactionV1> _transactions ) 
        {
            // syncAllowed is checked only here, so StopSyncing blocks sending batches but not
            // fetching the server id.
            if( !syncAllowed )
                return;

            if( !canSendRequest() )
                return;

            if(! BrabeMexUserService.Instance.HasSessionId )
                return;

            if(_transactions.Count == 0)
                return;

            // The request is marked active only after every guard passes, so a skipped or empty
            // batch leaves the flag unset.
            setRequest();

            // Create json formatet dump of transactions
            var json = new StringBuilder();

            json.Append( "[" );
            // Builds a JSON array by joining each transaction's ToJson output with commas.
            // Example: two transactions a and b give "[a,b]".
            for(int i = 0; i < _transactions.Count; ++i)
            {                   
                if(i>0)
                    json.Append(",");
            
                json.Append( _transactions[i].ToJson() );
            }
            json.Append( "]" );

            // Writes the full payload to the Unity console on every send.
            Debug.Log( json );

            var data = new Dictionary<string,string>();
            data.Add( "action", "applyTransactions" );
            data.Add( "sessionId", BrabeMexUserService.Instance.SessionId );
            data.Add( "transactions", json.ToString() );


            BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.GameDBEndpoint, data, onApplyTransactionResponse );
        }

        /// <summary>
        /// Raises the apply transaction response event.
        /// </summary>
        /// <param name="_code">Code.</param>
        /// <param name="_text">Text.</param>
        void onApplyTransactionResponse( int _code, string _text )
        {
            clearRequest();
            // The timestamp is updated on every response, errors included, so normal mode waits
            // five seconds before the next attempt.
            lastTransactionSent = DateTime.UtcNow;

            // Code can be 400 -> Validation Error or unexpected transaction
            // 401, Unauthorized => SessionId expired
            // 5xx, Something went bad on the server
            if(_code == 401)
            {
                BrabeMexUserService.Instance.InvalidateSession();
                return;
            }

            // A validation error needs both the 400 code and the marker text. Any other 400 falls
            // through to the checks below.
            if(_code == 400 && _text.Contains("ERR_VALIDATION"))
            {
                log.Err( "Received Validateion error from Server: " + _text );

                setValidationError();
                return;
            }

            // Transaction id missmatch: Might occur between different app starts or after login to an existing profile. Re-request server transaction id and try again
            if(_code == 400 && _text.Contains("ERR_UNEXPECTED_TRANSACTION_ID"))
            {
                // Counts consecutive id mismatches. The first two fall through to the non-200
                // return; the server id is fetched again and the batch is retried on later ticks.
                // The third raises a validation error. Example: mismatch, mismatch, mismatch gives
                // an error; mismatch followed by a 200 sets the counter back to 0.
                ++invalidTransactionIdCounter;
                hasReceivedServerTransactionId = false;

                //Not immediatelly but after 3 retries: Server did apply transactions, but response did not arrive
                if(invalidTransactionIdCounter >= 3) 
                {     
                    log.Err( "Received Validateion error from Server: " + _text );

                    setValidationError();
                    return;
                }
            }

            if(_code != 200)
                return;
            
            // Any success resets the counter, so only mismatches in a row lead to the error.
            invalidTransactionIdCounter = 0;

            var response = JsonUtility.FromJson<LastServerTransactionResponse>( _text );

            if(response != null)
            {
                var lastServerId = response.latestTransaction.ULongValue;

                // The local manager acknowledges transactions up to the server-reported id before
                // the id is stored. The comparison below then checks whether the server is still
                // ahead of what could be acknowledged.
                transactionDBManager.ApplyAckTransactions( lastServerId );
                lastServerTransactionId = lastServerId;

                if( lastServerTransactionId > transactionDBManager.LatestAckTransaction )
                {
                    log.Warn( "Server has higher transaction count: local:" + transactionDBManager.LatestAckTransaction + " server:" + lastServerTransactionId );

                    // Maybe the new transactions were already applied but not in order => Reapply acknowledged
                    // This is the case e.g. after login to updated player profile
                    if(!transactionDBManager.CanReapplyAcknowledgedDB( lastServerTransactionId ))
                    {
                        log.Err( "Validation Error: Could not update transactions to server id!" );

                        setValidationError();
                        return;
                    }
                }
            }

            // The next batch starts after the new server id. It is sent at once only if at least 5
            // transactions are waiting or fast mode is on; otherwise it waits for the five-second
            // throttle in updateSyncStatus.
            var transactions = TransactionManager.Instance.GetTransactions( lastServerTransactionId, 20 );

            //Directly send again if too many transactions stacked up
            if( transactions.Count >= 5 || FastSyncMode ) //limit update time
            {                
                sendTransactions( transactions );
            }                                        
        }
        #endregion

        #region Load Game

        /// <summary>
        /// Raises the retrieval complete event.
        /// </summary>
        public event Action<int,string> DBPartitionRetrieved;

        /// <summary>
        /// Retrieves the database partition from the server
        /// </summary>
        /// <param name="_authType">The type of authentication used, e.g. device, google, or facebook</param>
        /// <param name="_token">Any additional authentication token, such as facebook or google auth tokens.  Can be null/empty if no token is used</param>
        /// <param name="_partitionId">The id of the partition to retrieve database for</param>
        public void RetrieveDB( string _authType, string _token, string _partitionId )
        {
            // This request uses neither the session id nor the in-flight flag, so it is
            // independent of the sync gating and can run alongside a sync request.
            var data = new Dictionary<string,string>();
            data.Add( "action", "getDB" );
            data.Add("authType", _authType);
            data.Add("token", _token);
            data.Add("partitionId", _partitionId);

            BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.GameDBEndpoint, data, this.onDBRetrieved );
        }

        /// <summary>
        /// Raises the game load event.
        /// </summary>
        /// <param name="_code">Code.</param>
        /// <param name="_text">Text.</param>
        void onDBRetrieved( int _code, string _text )
        {
            // The status code and raw body are passed on unparsed, so subscribers must check the
            // code themselves.
            if(DBPartitionRetrieved != null)
                DBPartitionRetrieved( _code, _text );
        }      

        #endregion Load Game

        #region 

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            // Clearing the server-id state makes the next updateSyncStatus fetch the id again.
            // syncAllowed, fastSyncMode and lastTransactionSent are left as they are.
            hasReceivedServerTransactionId = false;
            lastServerTransactionId = 0;
            timePassed = 0.0f;
            invalidTransactionIdCounter = 0;
            hasValidationError = false;
           
            requestActive = false;
            lastRequest = DateTime.UtcNow;
        }
        #endregion

        #region RetriveMetaData

        /// <summary>
        /// The info response.
        /// </summary>
        [System.Serializable]
        public class InfoResponse
        {
            /// <summary>
            /// JsonUtility fills these fields by matching their names to keys in the response.
            /// </summary>
            public jsonlong dbId;
            public int highestSector;
            public int dimension;
            public string userId;
        }

        /// <summary>
        /// Gets the meta data.
        /// </summary>
        /// <param name="_fbToken">Fb token.</param>
        public void RetriveMetaDataWithFacebook( string _fbToken )
        {
            // Both metadata requests share onUserInfoRetrieved and are not gated by the in-flight
            // flag.
            var data = new Dictionary<string,string>();
            data.Add( "action", "infoFB" );
            data.Add( "token", _fbToken );

            BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.GameDBEndpoint, data, onUserInfoRetrieved );
        }

        /// <summary>
        /// Gets the meta data.
        /// </summary>
        /// <param name="_googleToken">Google token.</param>
        public void RetriveMetaDataWithGoogle( string _googleToken )
        {
            var data = new Dictionary<string,string>();
            data.Add( "action", "infoGoogle" );
            data.Add( "token", _googleToken );

            BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.GameDBEndpoint, data, onUserInfoRetrieved );
        }
            
        /// <summary>
        /// Raises the user info retrieved event.
        /// </summary>
        /// <param name="_status">Status.</param>
        /// <param name="_text">Text.</param>
        void onUserInfoRetrieved( int _status, string _text )
        {
            // Logs the status and the whole response body to the Unity console.
            Debug.Log( "Game info response: " + _status + " " + _text );

            if(_status == 200)
            {
                // The body is parsed only on a 200. Every other status sends null to subscribers,
                // so null means the request failed.
                var reponse = JsonUtility.FromJson<InfoResponse>( _text );

                if(OnUserInfo != null)
                    OnUserInfo( reponse );
            }
            else
            {
                if(OnUserInfo != null)
                    OnUserInfo( null );
            }
        }

        /// <summary>
        /// The on user info event.
        /// </summary>
        public event Action<InfoResponse> OnUserInfo;

        #endregion
    }
}
