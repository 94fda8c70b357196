// Replacement of the manufacturing utility library (Agilent.Apa.MfgTools.MfgUtils) that src/ was
// written against and that is not available here: only the members src/ uses, written from its callers.
using System;
using System.Diagnostics;
using System.Threading;

namespace Agilent.Apa.MfgTools.MfgUtils
{
    /// <summary>
    /// Log levels from the most important (OFF: always written while logging is on) to the most
    /// verbose; a listener writes a message when its configured level is at or above the message's.
    /// </summary>
    public enum LogVerbosityEnum
    {
        OFF = 0,
        Minimal,
        LOW,
        LOG_LEVEL_DATA,
        mltInfoExtreme,
        All
    }

    /// <summary>
    /// One log message with its level, as handed to the trace listeners.
    /// </summary>
    public class LogInfo
    {
        public LogInfo(LogVerbosityEnum verbosity, string text)
        {
            Verbosity = verbosity;
            Text = text;
        }

        public LogVerbosityEnum Verbosity { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>
    /// Writes log messages through System.Diagnostics.Trace, so every registered listener gets them.
    /// </summary>
    public static class LoggingUtils
    {
        public static void WriteTextBasedOnVerbosity(LogVerbosityEnum verbosity, string text)
        {
            Trace.Write(new LogInfo(verbosity, text));
        }

        /// <summary>
        /// Errors are written at the most important level.
        /// </summary>
        public static void logErrorMessage(string module, string text)
        {
            WriteTextBasedOnVerbosity(LogVerbosityEnum.OFF, String.Format("Error in {0}: {1}", module, text));
        }
    }

    public static class MiscUtils
    {
        /// <summary>
        /// Bounds a value to [lower, upper].
        /// </summary>
        public static double clip(double value, double lower, double upper)
        {
            return Math.Min(Math.Max(value, lower), upper);
        }

        /// <summary>
        /// Rounds a value to the nearest multiple of the resolution; a resolution of 0 leaves it unchanged.
        /// </summary>
        public static double applyResolution(double value, double resolution)
        {
            if (resolution == 0)
                return value;

            return Math.Round(value / resolution, MidpointRounding.AwayFromZero) * resolution;
        }

        public static void sleep(int time_ms)
        {
            Thread.Sleep(time_ms);
        }

        /// <summary>
        /// True when lower &lt;= value &lt;= upper.
        /// </summary>
        public static bool CheckLimits(double value, double lower, double upper)
        {
            return lower <= value && value <= upper;
        }
    }

    /// <summary>
    /// A named measurement with its last value, delay and number of averages.
    /// </summary>
    public abstract class Meas
    {
        private string mMeasName;
        private double mMeasValue;
        private int mMeasDelay_ms;
        private int mMeasNumAverages;

        public Meas(string measName, double meas, int measDelay_ms, int measNumAverages)
        {
            mMeasName = measName;
            mMeasValue = meas;
            mMeasDelay_ms = measDelay_ms;
            mMeasNumAverages = measNumAverages;
        }

        public string MeasName
        {
            get { return mMeasName; }
        }

        public double MeasValue
        {
            get { return mMeasValue; }
            set { mMeasValue = value; }
        }

        public int MeasDelay_ms
        {
            get { return mMeasDelay_ms; }
        }

        public int MeasNumAverages
        {
            get { return mMeasNumAverages; }
        }

        /// <summary>
        /// Prepares the measurement; nothing is needed by default.
        /// </summary>
        public virtual bool SetupMeas()
        {
            return true;
        }

        public abstract double MakeMeas();
    }

    /// <summary>
    /// A named instrument setting with its value, limits and resolution.
    /// </summary>
    public abstract class Setting
    {
        private string mSettingName;
        private double mSettingValue;
        private double mSettingLowerLimit;
        private double mSettingUpperLimit;
        private double mSettingResolution;

        public Setting(string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution)
        {
            mSettingName = settingName;
            mSettingValue = setting;
            mSettingLowerLimit = settingLowerLimit;
            mSettingUpperLimit = settingUpperLimit;
            mSettingResolution = settingResolution;
        }

        public string SettingName
        {
            get { return mSettingName; }
        }

        public virtual double SettingValue
        {
            get { return mSettingValue; }
            set { mSettingValue = value; }
        }

        public double SettingLowerLimit
        {
            get { return mSettingLowerLimit; }
        }

        public double SettingUpperLimit
        {
            get { return mSettingUpperLimit; }
        }

        public double SettingResolution
        {
            get { return mSettingResolution; }
        }

        public abstract void ApplySetting(double setting);

        public abstract double ReadSetting();
    }
}
