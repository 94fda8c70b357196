/*
 * Measures the difference between two named ABUS points on one instrument: MakeMeas reads the
 * point named by MeasName, waits MeasDelay_ms, reads the second point and returns the first minus
 * the second, e.g. 2.5 V and 1.0 V give 1.5.
 */
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	public class DifferenceAbusMeas: Meas
	{
		ISourceAdjustment mInstrument;
		double mMeasPeriod_ms;
		string mMeasAbusDiffName;
       
		public DifferenceAbusMeas(ISourceAdjustment instrument, 
			string measAbusName,
			string measAbusDiffName,
			double meas, 
			int measDelay_ms, 
			double measPeriod_ms,
			int measNumAverages): base(measAbusName,meas, measDelay_ms, measNumAverages)
		{
			mInstrument = instrument;
			mMeasPeriod_ms = measPeriod_ms;
			mMeasAbusDiffName = measAbusDiffName;

		}
		/// <summary>
		/// The copy shares the instrument reference and carries over the last MeasValue along with
		/// the names, delay, averages and period.
		/// </summary>
		public DifferenceAbusMeas(DifferenceAbusMeas origAbusMeas): 
			base(origAbusMeas.MeasName, origAbusMeas.MeasValue, origAbusMeas.MeasDelay_ms, origAbusMeas.MeasNumAverages)
		{
			mInstrument = origAbusMeas.mInstrument;
			mMeasPeriod_ms = origAbusMeas.mMeasPeriod_ms;
			mMeasAbusDiffName = origAbusMeas.mMeasAbusDiffName;
		}
      
		public override bool SetupMeas()
		{
			return false;
		}
		public override double MakeMeas()
		{
			double retVal;
			double valMeas1, valMeas2;
			valMeas1 = mInstrument.ReadAbus(MeasName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);
			MiscUtils.sleep(MeasDelay_ms);
			valMeas2 = mInstrument.ReadAbus(mMeasAbusDiffName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);
			retVal = valMeas1 - valMeas2;
			MeasValue = retVal;
			return retVal;
		}

		public virtual void CalAbus()
		{
	
		}
		public virtual void ZeroAbus()
		{

		}
		/// <summary>
		/// MakeMeas reads the period through this virtual property, so a subclass override changes
		/// the period used for both reads.
		/// </summary>
		public virtual double MeasPeriodMsec
		{
			get {return mMeasPeriod_ms;}
			set {mMeasPeriod_ms = value;}
		}
	}
}
