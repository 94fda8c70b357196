/*
 * Provides a DAC setting that writes and reads a named latch through an ISourceAdjustment, a
 * subclass whose writes are bracketed by a gate-hold latch, and an ABUS measurement that checks
 * each reading against a range. Both setting types clip a requested value to the setting's limits
 * and then apply its resolution before writing, and they store that processed value, not the
 * request, as SettingValue. The ABUS measurement reads through the instrument it was given and
 * only logs an out-of-range reading.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	public class DacSetting: Setting
	{
		protected ISourceAdjustment mInstrument = null ;

		public DacSetting(ISourceAdjustment instrument, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution) 
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution) 
		{
			mInstrument = instrument;
		}
		/// <summary>
		/// Copies name, value, limits and resolution, and shares the original's instrument
		/// reference, so both copies drive one instrument.
		/// </summary>
		public DacSetting(DacSetting origDacSetting) 
			: base(origDacSetting.SettingName, origDacSetting.SettingValue, origDacSetting.SettingLowerLimit, origDacSetting.SettingUpperLimit, origDacSetting.SettingResolution) 
		{
			mInstrument = origDacSetting.mInstrument;
		}

		public override void ApplySetting(double setting) 
		{	
			double settingValue = 0;
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			mInstrument.WriteLatch(SettingName,settingValue.ToString());
			if (mInstrument.ReadLatch(SettingName) != settingValue)
			{
			}
			SettingValue = settingValue;
		}
		public override double ReadSetting()
		{
			double retVal = 0;	
			// The latch value passes through the same clip and resolution steps as ApplySetting,
			// so a latch value outside the limits is reported clipped.
			retVal = mInstrument.ReadLatch(SettingName);
			retVal = MiscUtils.clip(retVal, SettingLowerLimit, SettingUpperLimit);
			retVal = MiscUtils.applyResolution(retVal, SettingResolution);
			SettingValue = retVal;
			return retVal;
		}
	}
	
	public class mxgAlcDacSetting : DacSetting
	{
		public mxgAlcDacSetting(ISourceAdjustment instrument, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution) 
			: base(instrument, settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution) 
		{
			mInstrument = instrument;
		}
	
		public override void ApplySetting(double setting) 
		{	
			double settingValue = 0;
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			// The DAC write sits between writing 0 and then 1 to the "RF: ALC_INT_GATE_HOLD_L"
			// latch; unlike the base class it passes the number itself rather than its string, and
			// it does no read-back.
			mInstrument.WriteLatch("RF: "+"ALC_INT_GATE_HOLD_L",0.0);
			mInstrument.WriteLatch(SettingName, settingValue);
			mInstrument.WriteLatch("RF: "+"ALC_INT_GATE_HOLD_L",1.0);
			SettingValue = settingValue;
		}
	}

	public class BoundedAbusMeas: AbusMeas
	{
		private double mMinAbusMeas;
		private double mMaxAbusMeas;
		private ISourceAdjustment mInstrument = null;
       
		public BoundedAbusMeas(ISourceAdjustment instrument, 
			string measName,
			double meas, 
			int measDelay_ms,
			int measPeriod_ms,
			int measNumAverages,
			double minIntAbusMeas,
			double maxIntAbusMeas): base(instrument, measName, meas, measDelay_ms, measPeriod_ms, measNumAverages)
		{
			mMinAbusMeas=minIntAbusMeas;
			mMaxAbusMeas=maxIntAbusMeas;

			mInstrument = instrument;
		}

		public override double MakeMeas()
		{
     
			double retVal;
			retVal = mInstrument.ReadAbus(MeasName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);

			// Both bounds are exclusive: with min 0.5 and max 4.5, a reading of exactly 4.5 is
			// logged; the reading is still stored and returned, so callers are not stopped.
			if ((mMaxAbusMeas <= retVal) || (mMinAbusMeas >= retVal))
			{
				LoggingUtils.logErrorMessage("BoundedAbusMeas", Math.Round(retVal,2) + "V indicates Abus measurement is out of bounds");

			}

			MeasValue = retVal;
			return retVal;
		}
       
	}
}
