/*
 * Switches the logging level at run time with ApplyLogging and checks in the log file which
 * messages got through. A fresh GUID marks this run's lines, since the log file may already hold
 * lines from earlier runs.
 */
using System;
using System.IO;
using NLog;
using Xunit;

namespace HotFolder.Tests
{
    public class LoggingUtilTests
    {
        [Fact]
        public void WritesAtTheChosenLevelAndNothingAtOff()
        {
            var logger = LogManager.GetLogger("LoggingUtilTests");
            var marker = Guid.NewGuid().ToString();
            LoggingUtil.InitLogging();

            LoggingUtil.ApplyLogging(LoggingLevel.Warn);
            logger.Info(marker + " info");
            logger.Warn(marker + " warn");
            LoggingUtil.ApplyLogging(LoggingLevel.Off);
            logger.Fatal(marker + " off");
            LoggingUtil.ApplyLogging(LoggingLevel.Trace);
            logger.Trace(marker + " trace");
            LoggingUtil.ApplyLogging(LoggingLevel.Debug);

            string log;
            // FileShare.ReadWrite lets the file be read while the logger may still have it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(LoggingUtil.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                log = reader.ReadToEnd();
            }
            // The line names the calling class and method, not the name "LoggingUtilTests" passed
            // to GetLogger.
            Assert.Contains("[Warn] HotFolder.Tests.LoggingUtilTests.WritesAtTheChosenLevelAndNothingAtOff: " + marker + " warn", log);
            // Info is below Warn, so it is dropped.
            Assert.DoesNotContain(marker + " info", log);
            // Off suppresses even Fatal messages.
            Assert.DoesNotContain(marker + " off", log);
            // Trace lines also name the process and thread.
            Assert.Contains("[Trace] " + System.Diagnostics.Process.GetCurrentProcess().Id + "-", log);
            Assert.Contains(marker + " trace", log);
        }
    }
}
