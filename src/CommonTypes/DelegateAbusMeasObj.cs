using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// this class is used to time align the ABUS measurement and is usually derived for a specific type of Abus Measurement
	/// </summary>
	public class DelegateAbusMeasObj: Meas
	{
		private AbusMeasDelegate mDelegate;
		public virtual int MeasPeriod_ms
		{
			get {return mMeasPeriod_ms;}
			set {mMeasPeriod_ms = value;}
		}
		private int mMeasPeriod_ms;

		/// <summary>
		/// The period is kept here because the base constructor takes only the delay and averages.
		/// </summary>
		public DelegateAbusMeasObj (AbusMeasDelegate d, string measName, double meas, int measDelay_ms, int measPeriod_ms, int measNumAverages)
			: base(measName, meas, measDelay_ms, measNumAverages)
		{
			mDelegate = d;
			mMeasPeriod_ms = measPeriod_ms;
		}
		public override double MakeMeas()
		{
			double retVal;
			// The delegate performs the actual ABUS read, using this object's name, averages,
			// period and delay.
			retVal = mDelegate(MeasName, MeasNumAverages, MeasPeriod_ms, MeasDelay_ms);
			MeasValue = retVal;
			return retVal;
		}
	}
}
