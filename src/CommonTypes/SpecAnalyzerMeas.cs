using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// Class representing a specific analyzer test measurement
	/// </summary>
	public class SpecAnalyzerMeas : Meas
	{
		private ISpectrumAnalyzer mSa;
		private bool mDoPeakSearch;
    

		public SpecAnalyzerMeas(ISpectrumAnalyzer sa, string measName, double meas, int measDelay_mS, int measNumAverages, bool doPeakSearch, string markerFunction, string markerType)
			: base(measName, meas, measDelay_mS, measNumAverages)
		{ 
			mSa = sa;


      //This is a workaround for using the two different band power concepts in ESA-E and MXA
			if(markerFunction=="Band")
				mSa.SweepNumPoints = 8192; 

			mSa.MarkerFunction = markerFunction;
			mSa.MarkerType = markerType;
      //MXGii issue with not setting mSA's member variables. Mxa not an issue due to try..catch
      sa.MarkerFunction = markerFunction;
      sa.MarkerType = markerType;
			mDoPeakSearch = doPeakSearch;
		}

		public double MakeSettledMeas(double tol, double delay_ms)
		{
			return MakeSettledMeas(tol, delay_ms, false);
		}

		/// <summary>
		/// Takes two SA readings separated by a specified wait period.  If the difference between the two
		/// readings is more than the tolerance specified then the second reading is moved to the first and
		/// another SA reading is taken after the specified wait period.  This process continues until the
		/// difference between the two readings is within the specified tolerance or for a total of 15 loops.
		/// </summary>
		/// <param name="tol"> The maximum allowable difference between two SA readings. </param>
		/// <param name="delay_ms"> The amount of time between each SA reading. </param>
		public double MakeSettledMeas(double tol, double delay_ms, bool print)
		{
			int saLoop = 0;
			double reading1, reading2;
			string saString;

			string MODULE = "SpecAnalyzerMeas::makeSettledMeas";
        
			reading1 = MakeMeas();
        
			// The delay is truncated to whole milliseconds by the cast to int.
			MiscUtils.sleep((int)delay_ms);
			reading2 = MakeMeas();

			if(print) 
			{
				saString = String.Format("{0}{1}\t{2}{3}\n", "First SA Reading: ", reading1, "Second SA Reading: ", reading2);
                    LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.LOW, saString);
			}


			// The loop stops after at most 15 extra readings even if the readings never settle.
			// The last reading is returned either way, and a warning is logged.
			while( Math.Abs(reading2 - reading1) > tol  &&  saLoop < 15 )
			{
				saLoop++;
				reading1 = reading2;

				MiscUtils.sleep((int)delay_ms);
				reading2 = MakeMeas();
	    
				if(print)
				{
					saString = String.Format("{0}{1}{2}{3}\n", " SA Loop ", saLoop, " Reading is: ", reading2);
                   LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.LOW, saString);
				}
			}

			//log error message if SA has nonsettling behavior
			if(saLoop >= 15)
			{
				saString = String.Format("{0}\n", "Error: Unsettled Spectrum Analyzer reading");
				LoggingUtils.logErrorMessage(MODULE, saString);
			}

			return reading2;
		}



		public override double MakeMeas()
		{
			string MODULE = "SpecAnalyzerMeas::makeMeas";
			// This sentinel value is returned when the marker type is not recognized. MeasValue is
			// not updated in that case.
			double meas = 9E+99;

			mSa.TakeSweep();
			mSa.OperationComplete();
        
			if(mDoPeakSearch)
				mSa.MarkerToPeak();

			// The second OperationComplete waits for the peak search to finish before the marker
			// is read.
			mSa.OperationComplete();

			// Only the "Normal" and "FrequencyCount" marker types produce a reading.
			switch (mSa.MarkerType)
			{
				case "Normal":
					meas = mSa.MarkerRead();
					break;

				case "FrequencyCount":
					MiscUtils.sleep(MeasDelay_ms);
					mSa.TakeSweep();
					if(mDoPeakSearch) 
						mSa.MarkerToPeak();
					meas = mSa.MarkerRead();
					// A frequency count reading above 1e9 is replaced by a new sweep and an X-axis
					// marker read.
					if(meas > 1000000000.0)
					{            
						mSa.TakeSweep();
						MiscUtils.sleep(MeasDelay_ms);
						meas = mSa.MarkerReadXAxis();
					}
					break;

				default:
					LoggingUtils.logErrorMessage(MODULE, "Spectrum Analyzer marker type could not be set: Invalid setting value.");
					return meas;
			}

			MeasValue = meas;
			return meas;
		}

	}

}
