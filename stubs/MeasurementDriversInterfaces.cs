// Replacement of the measurement driver interfaces (Agilent.Etms.MeasurementDrivers.Interfaces) that
// src/ was written against and that are not available here: only the members src/ uses.
namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// The adjustable source under calibration: its latches, its analog bus and its SCPI port.
    /// </summary>
    public interface ISourceAdjustment
    {
        void WriteLatch(string name, string value);

        void WriteLatch(string name, double value);

        double ReadLatch(string name);

        double ReadAbus(string name, int averages, double period_ms, double delay_ms);

        void WriteDevice(string command);

        string ReadDevice();
    }

    public interface IPowerSensor
    {
        double MeasPower();

        double ReadPower();

        string ModelNumber { get; }

        /// <summary>
        /// "High" or "Low".
        /// </summary>
        string SensorRange { get; set; }

        double Frequency_MHz { set; }
    }

    public interface ISpectrumAnalyzer
    {
        int SweepNumPoints { set; }

        string MarkerFunction { set; }

        /// <summary>
        /// "Normal" or "FrequencyCount".
        /// </summary>
        string MarkerType { get; set; }

        void TakeSweep();

        void OperationComplete();

        void MarkerToPeak();

        double MarkerRead();

        double MarkerReadXAxis();
    }
}
