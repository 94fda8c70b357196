using System;
using System.Diagnostics;

using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.ModuleCommon;

namespace Agilent.CalTest.Common.Services
{
    /// <summary>
    /// Summary description for LoggerTraceListener.
    /// </summary>
    public class LoggerTraceListener : TraceListener
    {
        private ILoggingService mLogger;
        private IConfigurationService mConfig;

        public LoggerTraceListener(ILoggingService logger, IConfigurationService config)
        {
            this.mLogger = logger;
            this.mConfig = config;
        }

        /// <summary>
        /// Plain string messages are deliberately dropped. Only LogInfo objects passed to
        /// Write(object) are logged.
        /// </summary>
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }

        public override void Write(object o)
        {
            if(o is LogInfo) 
            {
                LogInfo info = (LogInfo)o;
                LogVerbosityEnum verbosity = LogVerbosityEnum.OFF;
                //if cal data verbosity has been set to off in the flags, TmLogger is not shut off, so it will log these messages
                //if we don't check here otherwise.  Also if there are any errors retrieving the flag, than we don't know if
                //somebody wants to not log these messages or not, so log them.

                try
                {
                    string logVerbosity = this.mConfig.GetFlag("LogVerbosity");
                    // When the flag is missing or set to OFF, nothing is logged, even though the
                    // underlying logger is not shut off.
                    if (logVerbosity != null && !logVerbosity.Equals("OFF", StringComparison.OrdinalIgnoreCase))
                    {

                        try
                        {
                            // If the flag value is not a valid enum name, verbosity stays OFF, so
                            // only messages with a verbosity at or below OFF get through.
                            verbosity = (LogVerbosityEnum)Enum.Parse(typeof(LogVerbosityEnum), logVerbosity, true);
                        }
                        catch
                        {
                            //nout-a-do
                        }

                        // A message is written when its verbosity is at or below the configured
                        // level.
                        if (verbosity >= info.Verbosity)
                        {
                            this.mLogger.WriteLog(String.Format("{0}\n", info.Text));
                        }
                    }
                }
                catch
                {
                    //presumably we don't have the config service here so this will get logged, which seems like the appropriate response...
                    this.mLogger.WriteLog(String.Format("{0}\n", info.Text));
                }
            }
        }

    }
}
