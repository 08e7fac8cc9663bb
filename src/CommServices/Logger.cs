/*
 * Configures a log4net file logger for one application name through LoggerManager and exposes it
 * through ILogger, with an optional side channel that dumps raw content into separate files in the
 * same folder. Until Setup succeeds, the internal log4net logger stays null, so every level method
 * silently does nothing and every IsXEnabled property reports false. Setup must run before
 * logging. CloseAppenders can run later to release the files held by the root appenders of the
 * hierarchy that Setup configured.
 */
using System;
using System.IO;
using log4net;
using log4net.Repository.Hierarchy;

namespace NORLETEC.CommServices
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class Logger: ILogger
	{
		/// <summary>
		/// Kept so that LogFile can place its dumps next to the rolling log. The default
		/// constructor sets it to empty.
		/// </summary>
		private string _logFolder;
		private string _applicationName;
		/// <summary>
		/// Gates LogFile independently of the log level: when false, no dump files are written even
		/// if logging is active.
		/// </summary>
		private bool _logFiles;

		/// <summary>
		/// Null means unconfigured. Every forwarding method below checks it, so the
		/// default-constructed instance is a safe no-op logger.
		/// </summary>
		private ILog _logger;
		
		/// <summary>
		/// The repository returned by LoggerManager, held only so CloseAppenders can reach its root
		/// appenders. It stays null for the default constructor.
		/// </summary>
		private log4net.Repository.Hierarchy.Hierarchy log4netHierarchy;

		#region Contructors

		/// <summary>
		/// Builds an inert logger: no folder, no files, no log4net logger, so all calls are
		/// ignored.
		/// </summary>
		public Logger()
		{
			_logger = null;
			_logFolder = string.Empty;
			_logFiles = false;
			_applicationName = string.Empty;
		}

		public Logger(string logFolder, string applicationName, bool logActivity, bool logFiles)
		{
			this.Setup(logFolder, applicationName, logActivity, logFiles);
		}

		#endregion

		#region Non-Interface Methods

		/// <summary>
		/// Creates the folder first because ConfigureRollingFileLogger throws when the folder is
		/// missing. The fields are assigned before configuration, so a null or empty application
		/// name still leaves them set when that call throws. GetLogger must come after
		/// configuration so the named logger resolves inside the configured repository.
		/// </summary>
		public void Setup(string logFolder, string applicationName, bool logActivity, bool logFiles)
		{
			if (!Directory.Exists(logFolder))
			{
				Directory.CreateDirectory(logFolder);
			}

			_logFolder = logFolder;
			_logFiles = logFiles;
			_applicationName = applicationName;
			log4netHierarchy = LoggerManager.ConfigureRollingFileLogger(logFolder, applicationName, logActivity);
			_logger = LoggerManager.GetLogger(applicationName);
		}

		/// <summary>
		/// Closes every appender attached to the root, which is where LoggerManager registers the
		/// rolling file appender. It does nothing if Setup never ran. _logger is not cleared, so
		/// later calls still reach log4net.
		/// </summary>
		public void CloseAppenders()
		{
			if (log4netHierarchy != null)
			{
				foreach (log4net.Appender.IAppender appender in log4netHierarchy.Root.Appenders)
				{
					appender.Close();
				}
			}
		}

		public string LogFolder
		{
			get
			{
				return _logFolder;
			}
		}

		public string ApplicationName
		{
			get
			{
				return _applicationName;
			}
		}

		/// <summary>
		/// Writes only when dumps are enabled and the folder still exists; otherwise the content is
		/// dropped without error. ToFileTimeUtc gives a numeric timestamp prefix, so files sort by
		/// creation time. Example: folder "C:\Logs", application "Svc", name "req", extension "xml"
		/// gives "C:\Logs\&lt;filetime&gt;_Svc_req.xml". Because ChangeExtension replaces the text
		/// after the last dot, a name of "req.v1" yields "…_Svc_req.xml".
		/// </summary>
		public void LogFile(string fileContent, string name, string extension)
		{
			if (Directory.Exists(_logFolder) && _logFiles)
			{
				var fileName = Path.Combine(_logFolder, string.Format("{0}_{1}_{2}", DateTime.Now.ToFileTimeUtc(), _applicationName, name));
				fileName = Path.ChangeExtension(fileName, extension);
				File.WriteAllText(fileName, fileContent);
			}
		}

		#endregion

		#region ILogger Implementations

		/// <summary>
		/// Each ILogger member below forwards to log4net unchanged when configured and returns
		/// without doing anything otherwise. Level filtering itself happens in log4net, using the
		/// threshold LoggerManager derived from logActivity.
		/// </summary>
		public void Debug(object message)
		{
			if (_logger != null)
			{
				_logger.Debug(message);
			}
		}

		public void Debug(object message, Exception exception)
		{
			if (_logger != null)
			{
				_logger.Debug(message, exception);
			}
		}

		public void DebugFormat(string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.DebugFormat(format, args);
			}
		}

		public void DebugFormat(string format, object arg0)
		{
			if (_logger != null)
			{
				_logger.DebugFormat(format, arg0);
			}
		}

		public void DebugFormat(string format, object arg0, object arg1)
		{
			if (_logger != null)
			{
				_logger.DebugFormat(format, arg0, arg1);
			}
		}

		public void DebugFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger != null)
			{
				_logger.DebugFormat(format, arg0, arg1, arg2);
			}
		}

		public void DebugFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.DebugFormat(provider, format, args);
			}
		}

		public void Info(object message)
		{
			if (_logger != null)
			{
				_logger.Info(message);
			}
		}

		public void Info(object message, Exception exception)
		{
			if (_logger != null)
			{
				_logger.Info(message, exception);
			}
		}

		public void InfoFormat(string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.InfoFormat(format, args);
			}
		}

		public void InfoFormat(string format, object arg0)
		{
			if (_logger != null)
			{
				_logger.InfoFormat(format, arg0);
			}
		}

		public void InfoFormat(string format, object arg0, object arg1)
		{
			if (_logger != null)
			{
				_logger.InfoFormat(format, arg0, arg1);
			}
		}

		public void InfoFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger != null)
			{
				_logger.InfoFormat(format, arg0, arg1, arg2);
			}
		}

		public void InfoFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.InfoFormat(provider, format, args);
			}
		}

		public void Warn(object message)
		{
			if (_logger != null)
			{
				_logger.Warn(message);
			}
		}

		public void Warn(object message, Exception exception)
		{
			if (_logger != null)
			{
				_logger.Warn(message, exception);
			}
		}

		public void WarnFormat(string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.WarnFormat(format, args);
			}
		}

		public void WarnFormat(string format, object arg0)
		{
			if (_logger != null)
			{
				_logger.WarnFormat(format, arg0);
			}
		}

		public void WarnFormat(string format, object arg0, object arg1)
		{
			if (_logger != null)
			{
				_logger.WarnFormat(format, arg0, arg1);
			}
		}

		public void WarnFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger != null)
			{
				_logger.WarnFormat(format, arg0, arg1, arg2);
			}
		}

		public void WarnFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.WarnFormat(provider, format, args);
			}
		}

		public void Error(object message)
		{
			if (_logger != null)
			{
				_logger.Error(message);
			}
		}

		public void Error(object message, Exception exception)
		{
			if (_logger != null)
			{
				_logger.Error(message, exception);
			}
		}

		public void ErrorFormat(string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.ErrorFormat(format, args);
			}
		}

		public void ErrorFormat(string format, object arg0)
		{
			if (_logger != null)
			{
				_logger.ErrorFormat(format, arg0);
			}
		}

		public void ErrorFormat(string format, object arg0, object arg1)
		{
			if (_logger != null)
			{
				_logger.ErrorFormat(format, arg0, arg1);
			}
		}

		public void ErrorFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger != null)
			{
				_logger.ErrorFormat(format, arg0, arg1, arg2);
			}
		}

		public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.ErrorFormat(provider, format, args);
			}
		}

		public void Fatal(object message)
		{
			if (_logger != null)
			{
				_logger.Fatal(message);
			}
		}

		public void Fatal(object message, Exception exception)
		{
			if (_logger != null)
			{
				_logger.Fatal(message, exception);
			}
		}

		public void FatalFormat(string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.FatalFormat(format, args);
			}
		}

		public void FatalFormat(string format, object arg0)
		{
			if (_logger != null)
			{
				_logger.FatalFormat(format, arg0);
			}
		}

		public void FatalFormat(string format, object arg0, object arg1)
		{
			if (_logger != null)
			{
				_logger.FatalFormat(format, arg0, arg1);
			}
		}

		public void FatalFormat(string format, object arg0, object arg1, object arg2)
		{
			if (_logger != null)
			{
				_logger.FatalFormat(format, arg0, arg1, arg2);
			}
		}

		public void FatalFormat(IFormatProvider provider, string format, params object[] args)
		{
			if (_logger != null)
			{
				_logger.FatalFormat(provider, format, args);
			}
		}

		/// <summary>
		/// False before Setup. After Setup, the hierarchy threshold is Off when logActivity was
		/// false, so every level reports disabled.
		/// </summary>
		public bool IsDebugEnabled
		{
			get
			{
				return _logger != null && _logger.IsDebugEnabled;
			}
		}

		public bool IsInfoEnabled
		{
			get
			{
				return _logger != null && _logger.IsInfoEnabled;
			}
		}

		public bool IsWarnEnabled
		{
			get
			{
				return _logger != null && _logger.IsWarnEnabled;
			}
		}

		public bool IsErrorEnabled
		{
			get
			{
				return _logger != null && _logger.IsErrorEnabled;
			}
		}

		public bool IsFatalEnabled
		{
			get
			{
				return _logger != null && _logger.IsFatalEnabled;
			}
		}

		#endregion
	}
}
