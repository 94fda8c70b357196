// Stand-in for a spectrum analyzer (a device, not available here): a simulated ISpectrumAnalyzer in
// Agilent.CalTest.MeasurementDrivers. It shows one signal whose frequency and level the caller sets
// above a noise floor; the marker starts at the center frequency and a peak search moves it onto
// the signal. Its sweeps complete at once.
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.MeasurementDrivers
{
    public class SimulatedSpectrumAnalyzer : ISpectrumAnalyzer
    {
        // What the frequency counter returns when the marker is on no signal to count.
        private const double NoCount = 9.9E37;

        private double mMarkerX_Hz;

        public SimulatedSpectrumAnalyzer(double centerFrequency_Hz, double noiseFloor_dBm)
        {
            mMarkerX_Hz = centerFrequency_Hz;
            NoiseFloor_dBm = noiseFloor_dBm;
            MarkerType = "Normal";
        }

        public double SignalFrequency_Hz { get; set; }

        public double SignalLevel_dBm { get; set; }

        public double NoiseFloor_dBm { get; set; }

        public int SweepNumPoints { get; set; }

        public string MarkerFunction { get; set; }

        public string MarkerType { get; set; }

        public void TakeSweep()
        {
        }

        public void OperationComplete()
        {
        }

        public void MarkerToPeak()
        {
            if (SignalLevel_dBm > NoiseFloor_dBm)
                mMarkerX_Hz = SignalFrequency_Hz;
        }

        /// <summary>
        /// The level at the marker, or with the FrequencyCount marker the counted frequency.
        /// </summary>
        public double MarkerRead()
        {
            bool onSignal = mMarkerX_Hz == SignalFrequency_Hz && SignalLevel_dBm > NoiseFloor_dBm;

            if (MarkerType == "FrequencyCount")
                return onSignal ? SignalFrequency_Hz : NoCount;

            return onSignal ? SignalLevel_dBm : NoiseFloor_dBm;
        }

        public double MarkerReadXAxis()
        {
            return mMarkerX_Hz;
        }
    }
}
