// Stand-in for the adjustable source under calibration (a device, not available here): a simulated
// ISourceAdjustment in Agilent.CalTest.MeasurementDrivers. Latches are kept by name, each ABUS node reads
// a linear response of one latch that the caller sets, SCPI commands are stored and queries answered
// from them, and the DUT's cal arrays are kept by name, with a persistent copy put in use when applied.
using System;
using System.Collections.Generic;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.MeasurementDrivers
{
    public class SimulatedSource : ISourceAdjustment
    {
        private Dictionary<string, double> mLatches = new Dictionary<string, double>();
        private Dictionary<string, Tuple<string, double, double>> mAbusResponses = new Dictionary<string, Tuple<string, double, double>>();
        private Dictionary<string, string> mScpiValues = new Dictionary<string, string>();
        private string mReply = "";
        private Dictionary<string, List<double>> mCalArrays = new Dictionary<string, List<double>>();
        private Dictionary<string, List<double>> mPersistedCalArrays = new Dictionary<string, List<double>>();

        /// <summary>
        /// The ABUS node reads offset + gain * (the latch's value).
        /// </summary>
        public void SetAbusResponse(string node, string latch, double gain, double offset)
        {
            mAbusResponses[node] = Tuple.Create(latch, gain, offset);
        }

        public void WriteLatch(string name, string value)
        {
            WriteLatch(name, Convert.ToDouble(value));
        }

        public void WriteLatch(string name, double value)
        {
            mLatches[name] = value;
        }

        /// <summary>
        /// A latch never written reads 0.
        /// </summary>
        public double ReadLatch(string name)
        {
            double value;
            mLatches.TryGetValue(name, out value);
            return value;
        }

        public double ReadAbus(string name, int averages, double period_ms, double delay_ms)
        {
            Tuple<string, double, double> response;
            if (!mAbusResponses.TryGetValue(name, out response))
                throw new ArgumentException(String.Format("No ABUS node {0}.", name));

            return response.Item3 + response.Item2 * ReadLatch(response.Item1);
        }

        /// <summary>
        /// "NAME value [UNIT]" sets NAME; "NAME?" makes the next ReadDevice answer NAME's value.
        /// </summary>
        public void WriteDevice(string command)
        {
            string[] parts = command.Trim().Split(' ');

            if (parts[0].EndsWith("?"))
            {
                if (!mScpiValues.TryGetValue(parts[0].TrimEnd('?'), out mReply))
                    throw new ArgumentException(String.Format("Query of a value never set: {0}", command));
            }
            else
            {
                mScpiValues[parts[0]] = parts.Length > 1 ? parts[1] : "";
            }
        }

        public string ReadDevice()
        {
            return mReply;
        }

        /// <summary>
        /// The DUT's cal arrays by name; each array is handed out and taken in as a copy.
        /// </summary>
        public List<double> GetCalArray(string name)
        {
            return new List<double>(mCalArrays[name]);
        }

        public void WriteCalArray(string name, List<double> array)
        {
            mCalArrays[name] = new List<double>(array);
        }

        public int GetCalArraySize(string name)
        {
            List<double> array;
            return mCalArrays.TryGetValue(name, out array) ? array.Count : 0;
        }

        /// <summary>
        /// Cuts the array, or pads it with zeros, to the size.
        /// </summary>
        public void SetCalArraySize(string name, int size)
        {
            List<double> array;
            if (!mCalArrays.TryGetValue(name, out array))
                mCalArrays[name] = array = new List<double>();

            if (array.Count > size)
                array.RemoveRange(size, array.Count - size);

            while (array.Count < size)
                array.Add(0);
        }

        /// <summary>
        /// Copies the cal arrays to the persistent memory.
        /// </summary>
        public void PersistCalArrays()
        {
            foreach (KeyValuePair<string, List<double>> array in mCalArrays)
                mPersistedCalArrays[array.Key] = new List<double>(array.Value);
        }

        /// <summary>
        /// Puts the persisted cal arrays in use.
        /// </summary>
        public void ApplyCalArrays()
        {
            foreach (KeyValuePair<string, List<double>> array in mPersistedCalArrays)
                mCalArrays[array.Key] = new List<double>(array.Value);
        }
    }
}
