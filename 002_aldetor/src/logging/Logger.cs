/*
 * Each severity method first asks LogManager.Instance whether this logger's id is enabled at that
 * severity. Only then does it pass the severity, the source name and the text to the LogHub it was
 * built with. Disabled messages never reach the hub or its listeners.
 */
namespace aldetor.logging
{  
	public class Logger
	{
		int id;
		string source;
		LogHub hub;

		public Logger( 
		    int _id, 
		    string _source,
		    LogHub _hub
		)
		{
			this.id = _id;
			this.source = _source;
			this.hub = _hub;
		}

		public void Info (string _text)
		{
			if (!LogManager.Instance.IsEnabledLogger( this.id, LogSeverity.Info ))
			{
				return;
			}

			this.hub.Log (LogSeverity.Info, this.source, _text);
		}

		public void Debug (string _text)
		{
			if (!LogManager.Instance.IsEnabledLogger( this.id, LogSeverity.Debug ))
			{
				return;
			}

			this.hub.Log (LogSeverity.Debug, this.source, _text);
		}

		public void Warn (string _text)
		{
			if (!LogManager.Instance.IsEnabledLogger( this.id, LogSeverity.Warning ))
			{
				return;
			}

			this.hub.Log (LogSeverity.Warning, this.source, _text);
		}

		public void Err (string _text)
		{
			if (!LogManager.Instance.IsEnabledLogger( this.id, LogSeverity.Error ))
			{
				return;
			}
			
			this.hub.Log (LogSeverity.Error, this.source, _text);
		}
	}
}
