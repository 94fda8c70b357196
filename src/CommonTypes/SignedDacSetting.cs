using System;

using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// Class representing a generic instrument setting
	/// </summary>
	public class SignedDacSetting : Setting
	{	

		/// <summary>
		/// The instrument is shared with any copy made by the copy constructor, not duplicated.
		/// </summary>
		protected ISourceAdjustment mInstrument;
		protected int mNumOfBits;

		/// <summary>
		/// numOfBits must match the register width, or the two's complement encoding and decoding
		/// will disagree with the hardware.
		/// </summary>
		public SignedDacSetting(ISourceAdjustment instrument, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution, int numOfBits)
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution)
		{
			mInstrument = instrument;
			mNumOfBits = numOfBits;
		}

		public SignedDacSetting(SignedDacSetting origSignedDacSetting)
			: base(origSignedDacSetting.SettingName, origSignedDacSetting.SettingValue, origSignedDacSetting.SettingLowerLimit, origSignedDacSetting.SettingUpperLimit, origSignedDacSetting.SettingResolution)
		{
			mInstrument = origSignedDacSetting.mInstrument;
			mNumOfBits = origSignedDacSetting.mNumOfBits;
		}

		public virtual int NumberOfBits
		{
			get
			{
				return mNumOfBits;
			}
			set
			{
				mNumOfBits = value;
			}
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

			// create register setting 
			double regValue;
			// A negative magnitude is stored as its two's complement in mNumOfBits bits. For
			// example, with 20 bits, -3 becomes 2^20 - 3 = 1048573.
			if(settingMagnitude < 0.0) regValue = Math.Pow(2.0, mNumOfBits) - Math.Abs(settingMagnitude);
			else regValue = settingMagnitude;

			// apply to instrument
			mInstrument.WriteLatch(SettingName, regValue.ToString());
			// The read-back comparison has no effect, so a mismatched register value is silently
			// accepted.
			if(mInstrument.ReadLatch(SettingName) != regValue)
			{
			}

			// store as read-back setting value
			base.SettingValue = settingMagnitude; //Note: This is assuming read back is the same as requested
		}

		/// <summary>
		/// Gets the setting based on what the instrument reports back.  Will automatically clips the reading
		/// if it is outside the min/max values.
		/// </summary>
		/// <returns></returns>
		public override double ReadSetting()
		{
			double settingMagnitude = 0.0;

			// Read from instrument
			double regValue = 0.0;

			regValue = mInstrument.ReadLatch(SettingName);

			// Convert to signed integer
			// NOTE: Assumption is that register width corresponds to the width we assign to mNumOfBits.
			//       For example, a 20-bit DC correction register is represented with 20 bits.

			if(regValue >= Math.Pow(2.0, (mNumOfBits - 1)))
				settingMagnitude = regValue - Math.Pow(2.0, mNumOfBits);
			else
				settingMagnitude = regValue;

			// clips and applies resolution to the readback value.  Clipping can be removed by setting
			// the settingLowerLimit and settingUpperLimit to min/max values.
			settingMagnitude = MiscUtils.clip(settingMagnitude, base.SettingLowerLimit, base.SettingUpperLimit);
			// Clipping happens before resolution, the same order ApplySetting uses, so both paths
			// round a value the same way.
			settingMagnitude = MiscUtils.applyResolution(settingMagnitude, base.SettingResolution);

			// store the reading in the base class
			base.SettingValue = settingMagnitude;

			return settingMagnitude;
		}

	}

}
