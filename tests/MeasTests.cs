/*
 * Checks the measurement classes against the simulated devices: ABUS readings and their bounded,
 * difference, delegate and delta forms over a SimulatedSource, power meter readings over a
 * SimulatedPowerSensor, and marker readings over a SimulatedSpectrumAnalyzer, plus the log
 * verbosity filter. Each class sets up its device in a field, and xUnit builds a new instance for
 * each test, so a latch write or sensor setting made in one test never reaches another. Logged
 * text is read back through a LogCapture opened with a LogVerbosity flag around the lines that
 * log.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.MeasurementDrivers;
using Xunit;

namespace Tests
{
    public class AbusMeasTests
    {
        private readonly SimulatedSource mSource = new SimulatedSource();

        /// <summary>
        /// OUT reads 0.1 + 0.5 * DAC and REF reads BIAS one to one, so with DAC at 4 OUT gives 0.1
        /// + 2 = 2.1 in every test that leaves the latch alone.
        /// </summary>
        public AbusMeasTests()
        {
            mSource.SetAbusResponse("OUT", "DAC", 0.5, 0.1);
            mSource.SetAbusResponse("REF", "BIAS", 1, 0);
            mSource.WriteLatch("DAC", 4);
        }

        [Fact]
        public void AbusMeasReadsTheNodeAndKeepsTheValue()
        {
            AbusMeas abus = new AbusMeas(mSource, "OUT", 0, 0, 1, 1);

            Assert.Equal(2.1, abus.MakeMeas(), 9);
            Assert.Equal(2.1, abus.MeasValue, 9);
        }

        [Fact]
        public void BoundedAbusMeasLogsAReadingOnOrOutsideItsBounds()
        {
            // With verbosity All any logged line would show, so the first reading, 2.1 inside
            // bounds 0 to 3, must log nothing.
            using (LogCapture log = new LogCapture("LogVerbosity=All"))
            {
                Assert.Equal(2.1, new BoundedAbusMeas(mSource, "OUT", 0, 0, 1, 1, 0, 3).MakeMeas(), 9);
                Assert.Equal("", log.ToString());

                // With bounds 0 to 2 the same 2.1 lies above the top; it is still returned as
                // read, and one error line is logged.
                Assert.Equal(2.1, new BoundedAbusMeas(mSource, "OUT", 0, 0, 1, 1, 0, 2).MakeMeas(), 9);
                // DAC at -0.2 makes OUT 0.1 + 0.5 * -0.2 = 0, exactly the lower bound, and the
                // second expected line shows that a reading equal to a bound is logged as out of
                // bounds too.
                mSource.WriteLatch("DAC", -0.2);
                new BoundedAbusMeas(mSource, "OUT", 0, 0, 1, 1, 0, 2).MakeMeas();

                Assert.Equal("Error in BoundedAbusMeas: 2.1V indicates Abus measurement is out of bounds\n"
                           + "Error in BoundedAbusMeas: 0V indicates Abus measurement is out of bounds\n", log.ToString());
            }
        }

        [Fact]
        public void DifferenceAbusMeasSubtractsTheSecondNode()
        {
            // REF now reads 0.6, so the difference is 2.1 - 0.6 = 1.5.
            mSource.WriteLatch("BIAS", 0.6);

            DifferenceAbusMeas difference = new DifferenceAbusMeas(mSource, "OUT", "REF", 0, 0, 1, 1);

            Assert.Equal(1.5, difference.MakeMeas(), 9);
            Assert.Equal(1.5, difference.MeasValue, 9);
        }

        [Fact]
        public void DelegateAbusMeasHandsItsParametersToTheDelegate()
        {
            string call = null;
            // The captured call "OUT 8 2 3" shows how the constructor's numbers reach the
            // delegate: the last one (8) comes second, then 2, then 3, and the leading 0 is not
            // handed over. MakeMeas returns the delegate's 4.2 unchanged and keeps it in
            // MeasValue.
            DelegateAbusMeasObj abus = new DelegateAbusMeasObj((name, samples, period, delay) => { call = name + " " + samples + " " + period + " " + delay; return 4.2; }, "OUT", 0, 3, 2, 8);

            Assert.Equal(4.2, abus.MakeMeas());
            Assert.Equal("OUT 8 2 3", call);
            Assert.Equal(4.2, abus.MeasValue);
        }

        [Fact]
        public void DeltaMeasurementsHandTheirPartsToTheDelegateAndKeepItsResult()
        {
            // The last argument, 4, is what iq reports as MeasNumAverages.
            AbusMeas inner = new AbusMeas(mSource, "OUT", 0, 0, 1, 4);
            DacSetting setting = new DacSetting(mSource, "DAC", 0, 0, 10, 1);

            IQDeltaMeas iq = new IQDeltaMeas(mSource, "IQ", inner, (instrument, meas, min, max, scale) => { Assert.Same(mSource, instrument); return meas.MakeMeas() + min + max * scale; }, 0, 1, 2, 3);
            SettingDeltaMeas delta = new SettingDeltaMeas("Delta", inner, setting, (meas, s, settingDelta) => s.SettingValue + settingDelta, 0, 1.5);
            AlcModLinDeltaMeas alc = new AlcModLinDeltaMeas(inner, "Alc", (meas, s, lo, mid, hi) => meas.MeasValue + lo + mid + hi, 0, setting, 1, 2, 3);
            // Applied after the delta measurements are built; their delegates read it when
            // MakeMeas runs. DAC at 7 makes OUT 0.1 + 3.5 = 3.6 and SettingValue 7.
            setting.ApplySetting(7);

            // iq: inner reads 3.6, and the delegate adds 1 + 2 * 3 = 7, giving 10.6. delta: 7 +
            // 1.5 = 8.5.
            Assert.Equal(10.6, iq.MakeMeas(), 9);
            Assert.Equal(4, iq.MeasNumAverages);
            Assert.Equal(8.5, delta.MakeMeas());
            // alc's delegate reads inner's MeasValue instead of measuring, so it relies on iq
            // having just run inner: 3.6 + 1 + 2 + 3 = 9.6. The order of these calls matters.
            Assert.Equal(9.6, alc.MakeMeas(), 9);
            Assert.Equal(new[] { 10.6, 8.5, 9.6 }, new[] { Math.Round(iq.MeasValue, 9), delta.MeasValue, Math.Round(alc.MeasValue, 9) });
        }
    }

    public class PowerMeterMeasTests
    {
        /// <summary>
        /// The simulated level is -(frequency in MHz) / 1000 dBm, so 1000 MHz reads -1 dBm and 2000
        /// MHz reads -2 dBm.
        /// </summary>
        private readonly SimulatedPowerSensor mSensor = new SimulatedPowerSensor("N8481A", frequency_MHz => -frequency_MHz / 1000);

        private PowerMeterMeas Meas(bool forceRangeChange)
        {
            return new PowerMeterMeas(mSensor, "Level", 0, forceRangeChange, 0) { SettlingDelay_mS = 0 };
        }

        [Fact]
        public void PowerMeterMeasReadsTheLevelAtTheFrequencyLessTheOffset()
        {
            PowerMeterMeas level = Meas(false);

            // MakeMeas(2000, 0.5) puts the sensor at 2000 MHz, reads -2 dBm and returns -2 - 0.5 =
            // -2.5, while MeasValue keeps the -2 that was read.
            Assert.Equal(-2.5, level.MakeMeas(2000, 0.5));
            Assert.Equal(-2, level.MeasValue);
            Assert.Equal(2000, mSensor.Frequency_MHz);
            // A measurement made with the parameterless constructor and only PowerMeter set still
            // reads, here -1 dBm at 1000 MHz.
            Assert.Equal(-1, new PowerMeterMeas { PowerMeter = mSensor }.MakeMeas(1000));
        }

        [Theory]
        [InlineData("E9304A,H19", 0.4, "Low")]
        [InlineData("E4412A", -13.6, "Low")]
        [InlineData("E4412A", -13.4, "High")]
        [InlineData("N8481H", 17.4, "Low")]
        [InlineData("N8481B", 29.4, "Low")]
        [InlineData("U2000H", 3.4, "Low")]
        [InlineData("8481A", -40, "High")]
        public void PowerMeterMeasChoosesTheRangeForTheSensorModel(string model, double level_dBm, string range)
        {
            // The sensor starts in the High range and the measurement is told to force a range
            // change; the returned level is the simulated one in every case, and only the range
            // left on the sensor differs. The E4412A pair puts that model's switch point between
            // -13.6 and -13.4 dBm.
            SimulatedPowerSensor sensor = new SimulatedPowerSensor(model, frequency_MHz => level_dBm) { SensorRange = "High" };

            Assert.Equal(level_dBm, new PowerMeterMeas(sensor, "Level", 0, true, 0) { SettlingDelay_mS = 0 }.MakeMeas());
            Assert.Equal(range, sensor.SensorRange);
        }

        [Fact]
        public void PowerMeterMeasReadsAgainAfterAnOverrange()
        {
            // The sensor returns 9.9E37 for its next two readings and then -1 dBm; the measurement
            // still ends with -1, and the log holds a single retry line.
            mSensor.OverrangeReadings = 2;

            using (LogCapture log = new LogCapture("LogVerbosity=LOG_LEVEL_DATA"))
            {
                Assert.Equal(-1, Meas(false).MakeMeas(1000));
                Assert.Equal("Power meter overranged ... retying\n", log.ToString());
            }
        }

        [Fact]
        public void PowerMeterMeasThrowsWhenTheReadingNeverSettles()
        {
            // With 1 dB more drift on each reading no two readings agree, so the measurement gives
            // up with an Exception and logs its message as an error, which shows even at Minimal.
            mSensor.DriftPerReading_dB = 1;

            using (LogCapture log = new LogCapture("LogVerbosity=Minimal"))
            {
                Exception error = Assert.Throws<Exception>(() => Meas(false).MakeMeas());
                Assert.Equal("Power Meter Unsettled in PowerMeterMeas.MakeMeas()", error.Message);
                Assert.Equal("Error in PowerMeterMeas.MakeMeas: " + error.Message + "\n", log.ToString());
            }
        }
    }

    public class SpecAnalyzerMeasTests
    {
        /// <summary>
        /// The marker starts at 750 MHz, and the signal sits at 500 MHz, 80 dB above the -90 dBm
        /// floor.
        /// </summary>
        private readonly SimulatedSpectrumAnalyzer mAnalyzer = new SimulatedSpectrumAnalyzer(750e6, -90) { SignalFrequency_Hz = 500e6, SignalLevel_dBm = -10 };

        [Fact]
        public void SpecAnalyzerMeasReadsTheNormalMarker()
        {
            Assert.Equal(-10, new SpecAnalyzerMeas(mAnalyzer, "Peak", 0, 0, 1, true, "Off", "Normal").MakeMeas());
            // The second measurement passes false where the first passed true, yet it still reads
            // -10, because the first already moved this analyzer's marker onto the signal.
            Assert.Equal(-10, new SpecAnalyzerMeas(mAnalyzer, "Peak", 0, 0, 1, false, "Off", "Normal").MakeSettledMeas(0.1, 0));

            // A fresh analyzer has SignalFrequency_Hz 0, so its marker at 750 MHz is off the
            // signal and reads the -90 dBm floor.
            SpecAnalyzerMeas band = new SpecAnalyzerMeas(new SimulatedSpectrumAnalyzer(750e6, -90), "Band", 0, 0, 1, false, "Band", "Normal");
            Assert.Equal(-90, band.MakeMeas());
            Assert.Equal(-90, band.MeasValue);
        }

        [Fact]
        public void SpecAnalyzerMeasCountsTheFrequencyOrFallsBackToTheMarkerPosition()
        {
            Assert.Equal(500e6, new SpecAnalyzerMeas(mAnalyzer, "Count", 0, 0, 1, true, "Off", "FrequencyCount").MakeMeas());

            // Without a peak search the counter gives the simulated 9.9E37, and the measurement
            // returns the marker's x position, 750 MHz, in its place.
            SpecAnalyzerMeas offSignal = new SpecAnalyzerMeas(new SimulatedSpectrumAnalyzer(750e6, -90), "Count", 0, 0, 1, false, "Off", "FrequencyCount");
            Assert.Equal(750e6, offSignal.MakeMeas());
        }

        [Fact]
        public void SpecAnalyzerMeasLogsAnUnknownMarkerTypeAndGivesItsSentinel()
        {
            // "Delta" is a marker type the measurement rejects: MakeMeas returns 9E+99 and logs an
            // error, while MeasValue holds 1, not that value.
            SpecAnalyzerMeas meas = new SpecAnalyzerMeas(mAnalyzer, "Delta", 1, 0, 1, true, "Off", "Delta");

            using (LogCapture log = new LogCapture("LogVerbosity=Minimal"))
            {
                Assert.Equal(9E+99, meas.MakeMeas());
                Assert.Equal(1, meas.MeasValue);
                Assert.Equal("Error in SpecAnalyzerMeas::makeMeas: Spectrum Analyzer marker type could not be set: Invalid setting value.\n", log.ToString());
            }
        }
    }

    public class LoggingTests
    {
        [Theory]
        [InlineData(null, "")]
        [InlineData("OFF", "")]
        [InlineData("Unknown", "Error in Module: error|")]
        [InlineData("low", "Error in Module: error|minimal|low|")]
        public void LoggerTraceListenerWritesWhatTheLogVerbosityFlagAllows(string verbosity, string expected)
        {
            // No flag at all behaves like OFF. An unknown verbosity lets only the error through.
            // "low" matches LOW despite its case and passes Minimal and LOW text but not
            // LOG_LEVEL_DATA, and text written straight to Trace never appears.
            using (LogCapture log = verbosity == null ? new LogCapture() : new LogCapture("LogVerbosity=" + verbosity))
            {
                LoggingUtils.logErrorMessage("Module", "error");
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Minimal, "minimal");
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.LOW, "low");
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.LOG_LEVEL_DATA, "data");
                System.Diagnostics.Trace.Write("plain text");

                Assert.Equal(expected, log.ToString().Replace("\n", "|"));
            }
        }
    }
}
