/*
 * Passes each log entry to every handler subscribed to OnDebugLog. With no subscribers, Log does
 * nothing and the entry is dropped.
 */
namespace aldetor.logging
{
    public class LogHub {

        public delegate void LogEventHandler( LogSeverity _severity, string _source, string _text );
        public event LogEventHandler OnDebugLog;

        public LogHub () {
        }

        public void Log( LogSeverity _severity, string _source, string _text ) {
            if ( this.OnDebugLog != null) {
                this.OnDebugLog( _severity, _source, _text);
            }
        }
    }
}
