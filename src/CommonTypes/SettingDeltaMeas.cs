/*
 * Wraps a SettingDeltaMeasDelegate as a Meas: each MakeMeas passes the stored Meas, the Setting
 * and the current SettingDelta to the delegate and records the result as MeasValue, with a zero
 * delay and one average given to the base.
 */
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
	public class SettingDeltaMeas : Meas
	{
		private Meas mMeasObj = null;
		private Setting mSettingObj = null;
		private SettingDeltaMeasDelegate mDeltaMeasType = null;
		private double mSettingDelta = 0.0;
		public double SettingDelta
		{
			get { return mSettingDelta; }
			set { mSettingDelta = value; }
		}

		public SettingDeltaMeas(string measName,
								Meas measObj,
								Setting settingObj,
								SettingDeltaMeasDelegate deltaMeasType,
								double meas,
								double settingDelta)
: base(measName, meas, 0, 1)
		{
			mMeasObj = measObj;
			mSettingObj = settingObj;
			mDeltaMeasType = deltaMeasType;
			mSettingDelta = settingDelta;
		}
		public override double MakeMeas()
		{
			double retVal = mDeltaMeasType(mMeasObj, mSettingObj, mSettingDelta);
			MeasValue = retVal;
			return retVal;
		}
	}
}
