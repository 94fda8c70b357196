/*
 * Implements a Setting whose hardware access goes through two caller-supplied delegates, one
 * writing a named value and one reading it: ApplySetting clips to the limits, applies the
 * resolution, writes through the write delegate and stores the processed value, and ReadSetting
 * reads through the read delegate and passes the result through the same clip and resolution
 * before storing and returning it.
 */
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	///  this class is used for setting and measurement objects
	/// </summary>
	public class DelegateDacSettingObj: Setting
	{
		private DacSettingWriteDelegate mDacSettingWriteDelegate;
		private DacSettingReadDelegate mDacSettingReadDelegate;

		public DelegateDacSettingObj(DacSettingWriteDelegate dWrite, DacSettingReadDelegate dRead, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution) 
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution) 
		{
			mDacSettingWriteDelegate = dWrite;
			mDacSettingReadDelegate = dRead;
		}

		public override void ApplySetting(double setting) 
		{	
			
			double settingValue = 0;
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			mDacSettingWriteDelegate(SettingName, settingValue);
			if (mDacSettingReadDelegate(SettingName) != settingValue)
			{
			}
			SettingValue = settingValue;
		}
		public override double ReadSetting()
		{
			double retVal = 0;	
			retVal = mDacSettingReadDelegate(SettingName);
			retVal = MiscUtils.clip(retVal, SettingLowerLimit, SettingUpperLimit);
			retVal = MiscUtils.applyResolution(retVal, SettingResolution);
			SettingValue = retVal;
			return retVal;
		}
	}
}
