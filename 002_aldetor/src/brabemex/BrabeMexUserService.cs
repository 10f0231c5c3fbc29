/*
 * Keeps the player's userId, password and session id in a process-wide singleton and runs the auth
 * flow through BrabeMexService's queue. A 200 reply to Register that carries both fields stores
 * the credentials, raises NewCredentialsReceived so they can be saved elsewhere, and logs in. A
 * 200 reply to a login stores the session id and raises SessionIdReceived. InvalidateSession drops
 * the session and logs in again when credentials are present. Non-200 replies are ignored without
 * notice.
 */
using aldetor.logging;
using System;
using System.Collections.Generic;
using UnityEngine;



namespace aldetor.brabemex
{
    public class BrabeMexUserService
    {
	    private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(BrabeMexUserService), false);

        #region Singleton

        private static BrabeMexUserService instance;

        private BrabeMexUserService() {
            
        }

        public static BrabeMexUserService Instance {
            get {
                if (instance == null)
                {
                    instance = new BrabeMexUserService();
                }

                return instance;
            }
        }

        #endregion
        #region Credentials

        private string userId;
        private string password;
        /// <summary>
        /// Raised only after a successful registration, not by SetCredentials.
        /// </summary>
        public event Action<string, string> NewCredentialsReceived;

        void notifyNewCredentials( string _userId, string _password ) {
            
            if ( this.NewCredentialsReceived != null) {
                this.NewCredentialsReceived( _userId, _password );
            }
        }

        /// <summary>
        /// Only stores the values. It neither logs in nor raises NewCredentialsReceived.
        /// </summary>
        public void SetCredentials( string _userId, string _password ) {
            this.userId = _userId;
            this.password = _password;
        }

        public bool HasCredentials {
            get {
                return !string.IsNullOrEmpty(this.userId) && !string.IsNullOrEmpty(this.password);
            }
        }

        public bool HasHandle {
            get {
                return !string.IsNullOrEmpty(this.userId);
            }
        }

        /// <summary>
        /// Made from the last eight characters in two upper-case groups: an id ending in "a1b2c3d4"
        /// gives "A1B2-C3D4". A non-empty id shorter than eight characters makes Substring throw.
        /// </summary>
        public string UserHandle {
            get {

                if (!string.IsNullOrEmpty(this.userId)) {

                    return this.userId.Substring( this.userId.Length - 8, 4).ToUpper() + "-" + this.userId.Substring(this.userId.Length - 4).ToUpper();
                }
                return "N/A";
            }
        }

        public string UserId {
            get {
                if (!string.IsNullOrEmpty(this.userId)) {
                    return this.userId;
                }
                return "N/A";
            }
        }
        #endregion


        #region User Authentication and Credentials Handling

        /// <summary>
        /// The field names must match the JSON keys, because JsonUtility maps fields by name.
        /// </summary>
        [Serializable]
        public class RegisterResponse {
            public string userId;
            public string password;
        }

        [Serializable]
        public class LoginResponse {
            public string userId;
            public string sessionId;
        }

        public void Register() {
            log.Info("Registering new User on Server." );

            Dictionary< string, string > posts = new Dictionary<string, string>();
				posts.Add( "action", "register" );
			BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.AuthEndpoint, posts, onRegisterResponse );
        }

        void onRegisterResponse( int _status, string _text ) {
            
            if ( _status == 200 ) {
                RegisterResponse parsed = JsonUtility.FromJson<RegisterResponse>(_text);
                // A reply missing either field leaves it null, and nothing is stored or raised.
                if (parsed.userId != null && parsed.password != null ) {
                    
                    this.userId = parsed.userId;
                    this.password = parsed.password;

                    this.notifyNewCredentials( this.userId, this.password);

                    this.LoginWithCredentials();
                }
            }
        }

        /// <summary>
        /// Only a null userId stops the call. An empty id or a null password is still sent.
        /// </summary>
        public void LoginWithCredentials() {
            
            log.Info("Loging in with UserId: " + this.userId );

            if (this.userId == null) {
                log.Warn("No Credentials found!");
                return;
            }
  
            Dictionary< string, string > posts = new Dictionary<string, string>();
				posts.Add( "action", "login_password" );
				posts.Add( "userId", this.userId );
				posts.Add( "password", this.password );
			BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.AuthEndpoint, posts, onLoginWithCredentialsResponse );

        }

        /// <summary>
        /// Uses the same login action but only checks the status. The returned session is not
        /// stored, and a timeout is retried by the service before the callback runs.
        /// </summary>
        public void CheckCredentials( string _userId, string _pass, Action<bool> _callback) {
            Dictionary< string, string > posts = new Dictionary<string, string>();
            posts.Add( "action", "login_password" );
            posts.Add( "userId", _userId );
            posts.Add( "password", _pass );
            BrabeMexService.Instance.QueueRequest( BrabeMexUrlHelper.AuthEndpoint, posts, ( int _status, string _text ) => {
                if ( _status == 200 ) {
                    _callback( true );
                }
                else {
                    _callback( false );
                }
            });
        }

        /// <summary>
        /// A reply without sessionId stores null, so HasSessionId stays false while
        /// SessionIdReceived still fires.
        /// </summary>
        void onLoginWithCredentialsResponse( int _status, string _text ) {
            
            if ( _status == 200 ) {
                LoginResponse resp = JsonUtility.FromJson<LoginResponse>(_text);

                this.setSessionId( resp.sessionId );
            }
        }
        #endregion
        #region Session

        private string sessionId;
        public event Action SessionIdReceived;

        public bool HasSessionId {
            get { return this.sessionId != null; }
        }

        public string SessionId {
            get { 
                return this.sessionId;
            }
        }
            
        private void setSessionId( string _sessionId ) {
            
            log.Info("Received Session Id: " + _sessionId);

            this.sessionId = _sessionId;

            if ( this.SessionIdReceived != null) {
                this.SessionIdReceived();
            }
        }

        /// <summary>
        /// Unlike InvalidateSession, this never triggers a new login.
        /// </summary>
        public void ClearSession() {
            this.sessionId = null;
        }



        /// <summary>
        /// Acts only while a session exists. Because sessionId stays null until a login reply
        /// arrives, repeated calls do not queue duplicate logins.
        /// </summary>
        public void InvalidateSession() {

            if (this.sessionId != null) {
                this.sessionId = null;

                if (this.HasCredentials) {
                    this.LoginWithCredentials();
                }
            }
        }

        #endregion
    }
}
