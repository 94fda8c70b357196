using System;

using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// Class representing a generic source adjustment register setting
	/// </summary>
	public class SignMagnitudeDacSetting : Setting
	{
		private ISourceAdjustment mInstrument;
		private string mSignRegisterName;

		/// <summary>
		/// Two register names are needed: settingName holds the magnitude and
		/// settingSignRegisterName holds the sign.
		/// </summary>
		public SignMagnitudeDacSetting(ISourceAdjustment instrument, string settingName, string settingSignRegisterName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution)
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
		{
			mSignRegisterName = settingSignRegisterName;
			mInstrument = instrument;
		}

		public SignMagnitudeDacSetting(SignMagnitudeDacSetting origDacSetting)
			: base(origDacSetting.SettingName, origDacSetting.SettingValue, origDacSetting.SettingLowerLimit, origDacSetting.SettingUpperLimit, origDacSetting.SettingResolution)
		{
			mInstrument = origDacSetting.mInstrument;
			mSignRegisterName = origDacSetting.mSignRegisterName;
		}

		/// <summary>
		/// Apply the setting based on the setting value passed (sets clipping and resolution).
		/// </summary>
		/// <param name="setting">Setting value passed from caller to apply (pass negative number to apply negative DC correction state).</param>
		public override void ApplySetting(double setting)
		{
			double settingMagnitude = 0.0;

			// first clip, then apply resolution
			settingMagnitude = MiscUtils.clip(setting, base.SettingLowerLimit, base.SettingUpperLimit);
			settingMagnitude = MiscUtils.applyResolution(settingMagnitude, base.SettingResolution);

			// store the final setting locally
			base.SettingValue = settingMagnitude;

			// create register/subregister setting
			uint regSignValue = 0;
			// The sign is written to a separate register, 1 for negative and 0 otherwise, so zero
			// is always stored as positive.
			if(settingMagnitude < 0.0) regSignValue = 1;

			// apply to instrument
			mInstrument.WriteLatch(this.SettingName,        Math.Abs(settingMagnitude).ToString());
			mInstrument.WriteLatch(mSignRegisterName, regSignValue.ToString());
		}

		/// <summary>
		/// Gets the setting based on what the instrument reports back.  Will automatically clips the reading
		/// if it is outside the min/max values.
		/// </summary>
		/// <returns></returns>
		public override double ReadSetting()
		{
			double settingMagnitude = 0.0;  // the overall register value (sign + magnitude)

			// Read from instrument
			settingMagnitude = mInstrument.ReadLatch(SettingName);
			// The sign register is read as a whole number, and only a value of exactly 1 makes the
			// result negative.
			UInt16 signValue = Convert.ToUInt16(mInstrument.ReadLatch(mSignRegisterName));

			// clips and applies resolution to the readback value.  Clipping can be removed by setting
			// the settingLowerLimit and settingUpperLimit to min/max values.
			settingMagnitude = MiscUtils.clip(settingMagnitude, base.SettingLowerLimit, base.SettingUpperLimit);
			settingMagnitude = MiscUtils.applyResolution(settingMagnitude, base.SettingResolution);

			// The sign is applied after clipping, so the clip limits act on the unsigned
			// magnitude. A negative lower limit therefore never trims a negative reading here.
			if(signValue == 1)
				settingMagnitude = (-1.0) * settingMagnitude;

			// store the reading in the base class
			base.SettingValue = settingMagnitude;

			return settingMagnitude;
		}
	}
}
