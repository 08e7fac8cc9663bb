/*
 * Builds the log4net configuration used by Logger: one date-rolling file appender writing
 * "<folder>\<application>.log", attached to a named logger and to the root of the default
 * repository. The repository threshold is set to All or Off from logActivity. ConfigureLogger is a
 * small factory that keeps an existing ILogger or creates a configured or inert Logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace NORLETEC.CommServices
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class LoggerManager
	{
		#region Public Methods

		/// <summary>
		/// Validates before touching log4net: a missing folder or an empty application name throws,
		/// leaving the repository unchanged.
		/// </summary>
		public static Hierarchy ConfigureRollingFileLogger(string logFolder, string applicationName, bool logActivity)
		{
			if (!Directory.Exists(logFolder))
			{
				throw new ArgumentNullException("logFolder", string.Format("{0} does not exist", logFolder));
			}

			if (string.IsNullOrEmpty(applicationName))
			{
				throw new ArgumentNullException("applicationName", "applicationName is null!");
			}

			RollingFileAppender appender = ConfigureRollingFileAppender(logFolder, applicationName, RollingFileAppender.RollingMode.Date);
			IList<log4net.Appender.IAppender> appenders = new List<log4net.Appender.IAppender> { appender };

			Hierarchy logHierarchy = ConfigureHierarchy(applicationName, logActivity, appenders);
			// Completes configuration of the repository only after the appender is attached.
			BasicConfigurator.Configure(logHierarchy);

			return logHierarchy;
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Works on the default repository, so the threshold set here applies to every logger in
		/// that repository, not only to this application's. The appender goes on both the newly
		/// created logger and the root; GetLogger later returns a repository logger that reaches it
		/// through the root.
		/// </summary>
		private static Hierarchy ConfigureHierarchy(string applicationName, bool logActivity, IEnumerable<log4net.Appender.IAppender> appenders)
		{

			Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();         // get hierarchy
			log4net.Repository.Hierarchy.Logger logger = hierarchy.LoggerFactory.CreateLogger(LogManager.GetRepository(), applicationName);    // get logger
			logger.Parent = hierarchy.Root;     // set parent
			hierarchy.Threshold = GetThreshold(logActivity);  // set threshold
			logger.Hierarchy = hierarchy;       // set hierarch

			// register appender with Hierarchy
			foreach (log4net.Appender.IAppender appender in appenders)
			{
				logger.AddAppender(appender);
				hierarchy.Root.AddAppender(appender);
			}

			return hierarchy;
		}

		private static RollingFileAppender ConfigureRollingFileAppender(string logFolder, string applicationName, RollingFileAppender.RollingMode rollingMode)
		{
			// for difference between appendToFile and Immediate flush, see
			// http://stackoverflow.com/questions/951516/immediateflush-vs-appendtofile-in-log4net
			// http://stackoverflow.com/questions/1593314/troubles-with-rollingfileappender-how-does-date-pattern-works

			RollingFileAppender appender = new RollingFileAppender();
			appender.Name = "RollingLogFileAppender";
			// Level padded to 5 characters, date, milliseconds since start in 5 columns, last
			// segment of the logger name fit to 22 characters, method name fit to 18 characters,
			// then the message and a newline.
			appender.Layout = ConfigurePatternLayout("%-5p %d %5rms %-22.22c{1} %-18.18M - %m%n");

			// configuration of the appender
			appender.AppendToFile = true;
			appender.RollingStyle = rollingMode;
			// Example: folder "C:\Logs" and application "Svc" give "C:\Logs\Svc.log". Date rolling
			// then starts a new file as the date changes.
			appender.File = Path.Combine(logFolder, string.Format("{0}.log", applicationName));
			// Must follow all property assignments, because log4net applies the settings and opens
			// the file only when options are activated.
			appender.ActivateOptions();

			return appender;
		}

		private static log4net.Layout.ILayout ConfigurePatternLayout(string pattern)
		{
			PatternLayout patternLayout = new PatternLayout();
			patternLayout.ConversionPattern = pattern;
			patternLayout.ActivateOptions();

			return patternLayout;
		}

		/// <summary>
		/// Logging is all or nothing: either every level passes or none does.
		/// </summary>
		private static log4net.Core.Level GetThreshold(bool logActivity)
		{
			if (!logActivity)
			{
				return log4net.Core.Level.Off;
			}

			return log4net.Core.Level.All;
		}

		public static ILog GetLogger(string applicationName)
		{
			return LogManager.GetLogger(applicationName);
		}

		/// <summary>
		/// An existing logger is returned unchanged. Otherwise a configured Logger is built only
		/// when both folder and name are non-empty, and an inert one is built when either is
		/// missing. logXml becomes the Logger's file-dump switch.
		/// </summary>
		public static ILogger ConfigureLogger(ILogger logger, string logFolder, string applicationName, bool logActivity, bool logXml)
		{
			if (logger == null)
			{
				if (!string.IsNullOrEmpty(logFolder) && !string.IsNullOrEmpty(applicationName))
				{
					logger = new Logger(logFolder, applicationName, logActivity, logXml);
				}
				else
				{
					logger = new Logger();
				}
			}
			return logger;
		}

		#endregion
	}
}
