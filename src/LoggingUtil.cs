/*
 * Configures NLog to write to one size-archived log file under the user's local application data
 * folder, and switches that file's logging level at runtime. InitLogging must run first: it builds
 * the shared file target and configuration, and the other public methods throw ArgumentException
 * if it has not run. All state is static, so the settings apply to the whole process.
 */
using System;
using System.IO;
using System.Windows;
using NLog;
using NLog.Config;
using NLog.Targets;
using IOPath = System.IO.Path;

namespace HotFolder {
	public class LoggingUtil {
		private static bool _initialized;

		private static FileTarget _fileTarget;
		/// <summary>
		/// This is the one rule the class adds for the file target; EnableLogging and
		/// ChangeLogLevel replace it instead of stacking further rules.
		/// </summary>
		private static LoggingRule _loggingRule;
		private static string _logPath;

		private LoggingUtil() {}

		public static string LogFile { get; private set; }

		private const string TraceLogLayout = "${shortdate} ${date:format=HH\\:mm\\:ss.ffff} [${level}] ${processid}-${threadid} " +
											  "(${threadname}) ${callsite}: ${message}";

		private const string ShortLogLayout = "${shortdate} ${date:format=HH\\:mm\\:ss.ffff} [${level}] ${callsite}: ${message}";

		public static void InitLogging() {
			_initialized = true;

			var configuration = new LoggingConfiguration();
			LogManager.Configuration = configuration;

			_fileTarget = new FileTarget();
			_fileTarget.Layout = ShortLogLayout;
			// Once the file grows past 10*1024*1024 = 10,485,760 bytes it is archived, and at most
			// two archives are kept.
			_fileTarget.ArchiveAboveSize = 10*1024*1024;
			_fileTarget.MaxArchiveFiles = 2;
			_logPath = IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				"HotFolder");
			if (!Directory.Exists(_logPath)) {
				Directory.CreateDirectory(_logPath);
			}
			LogFile = IOPath.Combine(_logPath, "HotFolder.log");
			_fileTarget.FileName = LogFile;
			configuration.AddTarget("file", _fileTarget);

			// Starting at Debug adds the file rule before the configuration is assigned again
			// below.
			ApplyLogging(LoggingLevel.Debug);

			LogManager.Configuration = configuration;
		}

		public static void EnableLogging(LogLevel logLevel) {
			if (!_initialized) {
				throw new ArgumentException("Logging has not been initialized");
			}
			if (!Directory.Exists(_logPath)) {
				Directory.CreateDirectory(_logPath);
			}
			// A null or removed _loggingRule is not in the list, so a fresh rule is added;
			// otherwise the existing rule is swapped for one with the new level.
			if (!LogManager.Configuration.LoggingRules.Contains(_loggingRule)) {
				_loggingRule = new LoggingRule("*", logLevel, _fileTarget);
				LogManager.Configuration.LoggingRules.Add(_loggingRule);
				// Reassigning the same configuration object makes NLog apply the changed rule
				// list.
				LogManager.Configuration = LogManager.Configuration;
			} else {
				ChangeLogLevel(logLevel);
			}
		}

		public static void DisableLogging() {
			if (!_initialized) {
				throw new ArgumentException("Logging has not been initialized");
			}

			var rulesToRemove = new System.Collections.Generic.List<LoggingRule>();
			foreach (LoggingRule rule in LogManager.Configuration.LoggingRules) {
				// Rules that target the log file are collected first and removed afterwards,
				// because removing them inside the foreach would invalidate the enumeration.
				if (rule.Targets.Contains(_fileTarget)) {
					rulesToRemove.Add(rule);
				}
			}

			foreach (LoggingRule rule in rulesToRemove) {
				LogManager.Configuration.LoggingRules.Remove(rule);
			}
			LogManager.Configuration = LogManager.Configuration;
		}

		public static void ApplyLogging(LoggingLevel loggingLevel) {
			if (!_initialized) {
				throw new ArgumentException("Logging has not been initialized");
			}

			// The level is converted by ordinal, so LoggingLevel must share NLog's ordering; the
			// value that maps to LogLevel.Off turns file logging off.
			var logLevel = LogLevel.FromOrdinal((int) loggingLevel);
			// Trace and any lower level get the longer layout, which adds the process id, thread
			// id and thread name.
			_fileTarget.Layout = loggingLevel <= LoggingLevel.Trace ? TraceLogLayout : ShortLogLayout;

			if (logLevel != LogLevel.Off) {
				EnableLogging(logLevel);
			} else {
				DisableLogging();
			}
		}

		private static void ChangeLogLevel(LogLevel logLevel) {
			if (!_initialized) {
				throw new ArgumentException("Logging has not been initialized");
			}
			LogManager.Configuration.LoggingRules.Remove(_loggingRule);
			_loggingRule = new LoggingRule("*", logLevel, _fileTarget);
			LogManager.Configuration.LoggingRules.Add(_loggingRule);
			LogManager.Configuration = LogManager.Configuration;
		}

		public static void ChangeLogLevel(LoggingLevel loggingLevel) {
			ChangeLogLevel(LogLevel.FromOrdinal((int) loggingLevel));
		}
	}
}
