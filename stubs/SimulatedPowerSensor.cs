// Stand-in for a power sensor (a device, not available here): a simulated IPowerSensor in
// Agilent.CalTest.MeasurementDrivers. It reads the signal level that the caller sets for the frequency,
// plus a drift that grows with each reading, and can be made to overrange for a number of readings.
using System;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.MeasurementDrivers
{
    public class SimulatedPowerSensor : IPowerSensor
    {
        // What a power meter returns for a reading out of its range.
        private const double OverrangeReading = 9.9E37;

        private string mModelNumber;
        private double mDrift_dB = 0;

        /// <param name="signalLevel_dBm">The signal level in dBm at a frequency in MHz.</param>
        public SimulatedPowerSensor(string modelNumber, Func<double, double> signalLevel_dBm)
        {
            mModelNumber = modelNumber;
            SignalLevel_dBm = signalLevel_dBm;
            SensorRange = "Low";
        }

        public Func<double, double> SignalLevel_dBm { get; set; }

        /// <summary>
        /// Added to the reading once more at each reading.
        /// </summary>
        public double DriftPerReading_dB { get; set; }

        /// <summary>
        /// The next readings, this many, overrange.
        /// </summary>
        public int OverrangeReadings { get; set; }

        public string ModelNumber
        {
            get { return mModelNumber; }
        }

        public string SensorRange { get; set; }

        public double Frequency_MHz { get; set; }

        public double MeasPower()
        {
            return ReadPower();
        }

        public double ReadPower()
        {
            if (OverrangeReadings > 0)
            {
                OverrangeReadings--;
                return OverrangeReading;
            }

            mDrift_dB += DriftPerReading_dB;
            return SignalLevel_dBm(Frequency_MHz) + mDrift_dB;
        }
    }
}
