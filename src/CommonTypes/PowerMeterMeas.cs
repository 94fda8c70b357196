using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// Power reading that optionally switches the sensor range from a first reading, then reads
	/// again until two successive readings agree.
	/// </summary>
	public class PowerMeterMeas : Meas
	{
		IPowerSensor mInstrument = null;
		private double mSettlingTolerance_dB;
		private int mSettlingDelay_mS;
		
		public PowerMeterMeas(IPowerSensor powerMeter,
			string measName,
			double meas,
			bool forceRangeChange,
			int measDelayMsec) : base(measName, meas, measDelayMsec, 0)
		{
			mInstrument = powerMeter;
			mForceRangeChange = forceRangeChange;
			mSettlingTolerance_dB = 0.01;
			mSettlingDelay_mS = 100;
		}

		// default constructor where values are set at a later time to the MakeMeas() call is made
		public PowerMeterMeas() : base("", 0.0, 0, 0)
		{

		}

		public IPowerSensor PowerMeter
		{
			get { return mInstrument; }
			set { mInstrument = value; }
		}

		public bool ForceRangeChange
		{
			get { return mForceRangeChange; }
			set { mForceRangeChange = value; }
		}

		public double SettlingTolerance_dB
		{
			get { return mSettlingTolerance_dB; }
			set {mSettlingTolerance_dB = value;}
		}
		public int SettlingDelay_mS
		{
			get { return mSettlingDelay_mS; }
			set { mSettlingDelay_mS = value; }
		}
		private bool mForceRangeChange = false;
		private double mPowerSensorCrossRange = 50;

		public override double MakeMeas()
		{
			int iterationCount = 0;
			double prevhData, hData;
			hData = mInstrument.MeasPower();

			// Crossover threshold in dBm chosen per sensor model; readings above it plus 0.5 dB
			// select the High range.
			if (mInstrument.ModelNumber == "E9304A,H19")
			{
				//PDC power sensor operates to only -30dBm over high range (0dbm) and low (-30dBm) range
				//do not calculate the cross point for the range change
				mPowerSensorCrossRange = 0;
			}
			else if (mInstrument.ModelNumber.Contains("E9304") || mInstrument.ModelNumber.Contains("E9300A"))
			{
				// DII : 121.8dBm max possible power, out of range at -131dBm
				mPowerSensorCrossRange = -10;
			}
			else if (mInstrument.ModelNumber == "E4412A" || mInstrument.ModelNumber == "E4413A")
			{
				// DII : 94dBm max possible power (but we don't need this power level so crossover at -14dBm), out of range at -104dBm
				mPowerSensorCrossRange = -14;
			}
			else if (mInstrument.ModelNumber == "N8481H" || mInstrument.ModelNumber == "N8482H")
			{
				// DII : 107dBm max possible power (but we don't need this power level so crossover at 17dBm), out of range below -90dBm
				mPowerSensorCrossRange = 17;
			}
			else if (mInstrument.ModelNumber == "N8481B" || mInstrument.ModelNumber == "N8482B")
			{
				// DII : 83dBm max possible power (but we don't need this power level so crossover at 29dBm), out of range below -66dBm
				mPowerSensorCrossRange = 29;
			}
			else if (mInstrument.ModelNumber == "N8481A" || mInstrument.ModelNumber == "N8482A")
			{
				// DII : 44.8dBm max possible power (but we don't need this power level so crossover at -1dBm), out of range below -44dBm
				mPowerSensorCrossRange = -1;
			}
			else if (mInstrument.ModelNumber == "N8485A" || mInstrument.ModelNumber == "N8487A" || mInstrument.ModelNumber == "N8488A")
			{
				// DII : 44.8dBm max possible power (but we don't need this power level so crossover at -1dBm), out of range below -44dBm
				mPowerSensorCrossRange = -1;
			}
			else if (mInstrument.ModelNumber == "N8486AQ" || mInstrument.ModelNumber == "N8486AR")
			{
				// DII : 63dBm max possible power (but we don't need this power level so crossover at -1dBm), out of range below -48dBm
				mPowerSensorCrossRange = -1;
			}
			else if (mInstrument.ModelNumber == "U2000A" || mInstrument.ModelNumber == "U2001A" || mInstrument.ModelNumber == "U2002A" || mInstrument.ModelNumber == "U2004A")
			{
				// DII : 34.8dBm max possible power (but we don't need this power level so crossover at -7dBm), out of range below -30dBm
				mPowerSensorCrossRange = -7;
			}
			else if (mInstrument.ModelNumber == "U2000H" || mInstrument.ModelNumber == "U2001H" || mInstrument.ModelNumber == "U2002H")
			{
				// DII : 67dBm max possible power (but we don't need this power level so crossover at 3dBm), out of range below -54dBm
				mPowerSensorCrossRange = 3;
			}
			else
			{
				// These power sensors do not have range settings
				mPowerSensorCrossRange = 50;
				// Unlisted models never switch range, even when a range change was requested.
				mForceRangeChange = false;
			}


			try
			{
				if (mForceRangeChange == true)
				{
					string sensorRangeSetting; 
					if (hData > mPowerSensorCrossRange + 0.5)
					{
						sensorRangeSetting = "High";
					}
					else
					{
						sensorRangeSetting = "Low";
					}
                    
					if (sensorRangeSetting != mInstrument.SensorRange)
					{
						if (sensorRangeSetting == "High")
						// switching from lo to high causes overrange for hi-pwr sensors
						{
							mInstrument.SensorRange = sensorRangeSetting;
							// Ten-second wait after switching to High, because of the overrange
							// noted above.
							MiscUtils.sleep(10000);
						}
						else
							mInstrument.SensorRange = sensorRangeSetting;
					}
                    
				}
                
                
				// Loops until two successive readings differ by at most the tolerance, giving up
				// after 20 passes. From the 16th pass on, each pass waits an extra 500 ms.
				do
				{
					iterationCount++;
					if (iterationCount > 15)
						MiscUtils.sleep(500);
					prevhData = hData;
					MiscUtils.sleep(mSettlingDelay_mS);
					hData = mInstrument.ReadPower();
					// Below -30 the loop ends on the current reading without checking that it has
					// settled.
					if (hData < -30)
					{
						//Too insignificant, just quit
						break;
					}

					if (hData > 100)
					{
						LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.LOG_LEVEL_DATA, "Power meter overranged ... retying");
						// An overrange reading forces prevhData far from hData so the loop cannot
						// exit as settled on that pass.
						prevhData = 100 * iterationCount;
						MiscUtils.sleep(5000);
					}
				} while (Math.Abs(hData - prevhData) > mSettlingTolerance_dB && iterationCount < 20);


				// Reaching 20 passes without a settled or insignificant reading means the readings
				// never settled; the exception is logged below and then rethrown.
				if (iterationCount >= 20 && hData >= -30 && Math.Abs(hData - prevhData) > mSettlingTolerance_dB)
				{
					throw new Exception("Power Meter Unsettled in PowerMeterMeas.MakeMeas()");
				}
			}
			catch (Exception e)
			{
				LoggingUtils.logErrorMessage("PowerMeterMeas.MakeMeas", e.Message);
				// Rethrowing with "throw e" resets the exception's stack trace to this point.
				throw e;
			}
			MeasValue = hData;
			return hData;
		}

		public double MakeMeas(double frequency_MHz)
		{
			mInstrument.Frequency_MHz = frequency_MHz;
			return MakeMeas();
		}

		public double MakeMeas(double frequency_MHz, double offset_dBm)
		{
			// Subtracts the offset from the reading, e.g. 5.2 dBm measured with a 0.2 offset
			// returns 5.0.
			return MakeMeas(frequency_MHz) - offset_dBm;
		}

	}
}
