/*
 * Runs a caller-chosen delta measurement: MakeMeas passes the instrument, a wrapped Meas, the min
 * and max limits and the scale factor to the DeltaMeasDelegate and stores what it returns; the
 * delegate and the three numbers can be replaced through properties between calls, and each
 * MakeMeas uses their current values.
 */
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	public class IQDeltaMeas : Meas
	{
		private ISourceAdjustment mInstrument = null;
		private Meas mMeasObj = null;
		private DeltaMeasDelegate mDeltaMeasType = null;
		private double mMeasMinLimit = 0.0;
		public double MeasMinLimit
		{
			get { return mMeasMinLimit; }
			set { mMeasMinLimit = value; }
		}

		private double mMeasMaxLimit = 0.0;
		public double MeasMaxLimit
		{
			get { return mMeasMaxLimit; }
			set { mMeasMaxLimit = value; }
		}

		private double mScaleFactor = 0.0;
		public double ScaleFactor
		{
			get { return mScaleFactor; }
			set { mScaleFactor = value; }
		}

		public DeltaMeasDelegate DeltaMeasTypeDelegate
		{
			get { return mDeltaMeasType; }
			set { mDeltaMeasType = value; }
		}

		public IQDeltaMeas(ISourceAdjustment Instrument,
							 string measName,
							 Meas measObj,
							 DeltaMeasDelegate deltaMeasType,
							 double meas,
							 double measMinLimit,
							 double measMaxLimit,
							 double scaleFactor)
								: base(measName, meas, 0, measObj.MeasNumAverages)
		{
			mInstrument = Instrument;
			mMeasObj = measObj;
			mDeltaMeasType = deltaMeasType;
			mMeasMinLimit = measMinLimit;
			mMeasMaxLimit = measMaxLimit;
			mScaleFactor = scaleFactor;
		}
		public override double MakeMeas()
		{
			double retVal = mDeltaMeasType(mInstrument, mMeasObj, mMeasMinLimit, mMeasMaxLimit, mScaleFactor);
			MeasValue = retVal;
			return retVal;
		}

	}
}
