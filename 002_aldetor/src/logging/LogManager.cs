/*
 * Gives every class its own logger, sends all their output through one shared LogHub, and decides
 * per logger which severities get through. Each Type is given a numeric id once. That id keys both
 * the cached Logger and that Type's optional minimum severity. GetLogger must run for a Type
 * before EnableLogger or DisableLogger can affect it, because those calls look the id up and do
 * nothing for unknown Types. Loggers with no threshold pass only Error.
 */
using System;
using System.Collections.Generic;


namespace aldetor.logging
{
    /// <summary>
    /// Provides loggers for the client.
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// The instance.
        /// </summary>
        private static LogManager instance;

        /// <summary>
        /// The current identifier.
        /// </summary>
        private int currentId = 1;

        /// <summary>
        /// The type identifier dictionary.
        /// </summary>
        private Dictionary<Type, int> typeToIdLUT = new Dictionary<Type, int>();

        /// <summary>
        /// The logger dict.
        /// </summary>
        private Dictionary<int, Logger> loggerCache = new Dictionary<int, Logger>();

        /// <summary>
        /// Contains for each enabled type of logger the lowest severity.
        /// </summary>
        private Dictionary<int, LogSeverity> enabledLoggers = new Dictionary<int, LogSeverity>();

        /// <summary>
        /// Logger passed to all loggers.
        /// </summary>
        private LogHub logHub = new LogHub();



        /// <summary>
        /// Initializes a new instance of the <see cref="LogManager"/> class.
        /// </summary>
        public LogManager()
        {
        }


        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static LogManager Instance
        {
            get
            {
                if ( instance == null )
                {
                    // Created on first access; every later call returns this same object.
                    instance = new LogManager()
                    ;
                }

                return instance;
            }
        }

        /// <summary>
        /// Registers the log.
        /// </summary>
        /// <param name="_handler">Handler.</param>
        public void RegisterLog( LogHub.LogEventHandler _handler )
        {
            // Every Logger is built with this single logHub, so a handler added here receives the
            // output of all loggers.
            logHub.OnDebugLog += _handler; 
        }

        /// <summary>
        /// Unregisters the log.
        /// </summary>
        /// <param name="_handler">Handler.</param>
        public void UnregisterLog( LogHub.LogEventHandler _handler )
        {
            logHub.OnDebugLog -= _handler;
        }

        /// <summary>
        /// Gets the logger for the specified type.
        /// </summary>
        /// <returns>The logger.</returns>
        /// <param name="_type">Type.</param>
        /// <param name="_enabled">If set to <c>true</c> _enabled.</param>
        public Logger GetLogger( Type _type, bool _enabled = false )
        {
            // A Type gets an id only the first time it is seen. The id comes from currentId, which
            // then advances, so ids start at 1 and are never reused: the first Type gets 1, the
            // second gets 2, and asking again for the first Type still gives 1.
            if ( !typeToIdLUT.ContainsKey( _type ) )
            {
                int id = currentId;
                ++currentId;

                typeToIdLUT.Add( _type, id );
            }

            var logId = typeToIdLUT[_type];

            // The cache is keyed by id, so repeated calls for one Type return the same Logger
            // instance.
            if ( !loggerCache.ContainsKey( logId ) )
            {
                var logger = new Logger( logId, _type.Name, logHub );
                loggerCache.Add( logId, logger );
            }

            // Passing true sets the threshold to Debug. Passing false does not disable anything;
            // it leaves any earlier setting for this Type as it was.
            if ( _enabled )
                setLoggerEnabled( _type, LogSeverity.Debug );

            return loggerCache[logId];
        }

        /// <summary>
        /// Determines whether this logger is active by the specified _id and _severity.
        /// </summary>
        /// <returns><c>true</c> if this instance is active logger the specified _id _severity; otherwise, <c>false</c>.</returns>
        /// <param name="_id">_identifier.</param>
        /// <param name="_severity">_severity.</param>
        public bool IsEnabledLogger( int _id, LogSeverity _severity )
        {
            // The comparison uses the enum's underlying values, so a registered id passes every
            // severity whose value is at least that of the stored threshold.
            if ( enabledLoggers.ContainsKey( _id ) )
                return (int)_severity >= (int)enabledLoggers[_id];    

            // An id with no stored threshold lets through only Error exactly.
            return _severity == LogSeverity.Error;
        }

        /// <summary>
        /// Sets the logger enabled.
        /// </summary>
        /// <param name="_type">Type.</param>
        /// <param name="_val">Value.</param>
        private void setLoggerEnabled( Type _type, LogSeverity _val )
        {
            // A Type never passed to GetLogger has no id yet, so enabling or disabling it here is
            // silently ignored.
            if ( typeToIdLUT.ContainsKey( _type ) )
            {
                var index = typeToIdLUT[_type];
            
                if ( enabledLoggers.ContainsKey( index ) )
                    enabledLoggers[index] = _val;
                else
                    enabledLoggers.Add( index, _val );
            }
        }

        /// <summary>
        /// Enables the logger of the specified type.
        /// </summary>
        /// <param name="_type">Type.</param>
        /// <param name="_val">Value.</param>
        public void EnableLogger( Type _type, LogSeverity _val )
        {
            setLoggerEnabled( _type, _val );
        }

        /// <summary>
        /// Disables the logger for the specified type.
        /// </summary>
        /// <param name="_type">Type.</param>
        public void DisableLogger( Type _type )
        {
            // The entry is not removed; its threshold is set to Error, so only severities valued
            // at Error or above still get through.
            setLoggerEnabled( _type, LogSeverity.Error );
        }
    }
}
