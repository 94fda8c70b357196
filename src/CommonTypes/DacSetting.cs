/*
 * Adds two DAC setting variants. InvDacSetting keeps the logical value in SettingValue while the
 * latch holds its bitwise inverse masked by the upper limit, and it converts in both directions
 * through Invert. Dac_Setting_Polarity splits a signed value across two latches, a polarity flag
 * and a magnitude, and recombines them on read.
 */
using System;

using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// Differs from normal DacSetting in that setting is inverted
	/// </summary>
	public class InvDacSetting: DacSetting
	{
	
		public InvDacSetting(ISourceAdjustment instrument, string settingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution) 
			: base(instrument, settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution) 
		{
			// The constructor argument is taken in latch form, so its inverse becomes
			// SettingValue; the base constructor has already set the upper limit that Invert masks
			// with.
			SettingValue = Invert(setting);
		}
		/// <summary>
		/// Converts to uint, so Convert.ToUInt32 rounds a fraction and throws OverflowException for
		/// a negative value that does not round to zero; the complement is then masked by the upper
		/// limit, e.g. limit 255 and setting 10 give 0xFFFFFFF5 &amp; 0xFF = 245.
		/// </summary>
		private double Invert(double setting) 
		{	
			uint uintSetting = Convert.ToUInt32(setting);
			return ~uintSetting & Convert.ToUInt32(SettingUpperLimit);
		}
		public override double ReadSetting()
		{
			double retVal = 0;	
			retVal = mInstrument.ReadLatch(SettingName);
			retVal = MiscUtils.clip(retVal, SettingLowerLimit, SettingUpperLimit);
			retVal = MiscUtils.applyResolution(retVal, SettingResolution);
			// The latch holds the inverted value, so its inverse is stored and returned.
			SettingValue = Invert(retVal);
			return SettingValue;
		}
		public override void ApplySetting(double setting) 
		{	
		
			double settingValue = 0;
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			// The latch receives the inverted value as text, while SettingValue keeps the
			// processed, non-inverted value.
			mInstrument.WriteLatch(SettingName,Invert(settingValue).ToString());
			SettingValue = settingValue;
		}
		
		public override double SettingValue
		{
			get
			{
				return base.SettingValue;
			}
			set
			{
				base.SettingValue = value;
			}
		}
		/// <summary>
		/// Exposes the latch-side form: the getter inverts the stored value, and the setter stores
		/// the inverse of what it is given.
		/// </summary>
		public double InvSettingValue
		{
			get
			{
				return Invert(base.SettingValue);
			}
			set
			{
				base.SettingValue = Invert(value);
			}
		}

		/// <summary>
		/// Takes a value already in latch form: it is clipped, resolved and written unchanged and
		/// its inverse is stored, so the limits here apply to the latch-side number.
		/// </summary>
		public void ApplyInvSetting(double setting) 
		{	
			double settingValue = 0;
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			mInstrument.WriteLatch(SettingName,settingValue.ToString());
			SettingValue = Invert(settingValue);
		}
	}

	public class Dac_Setting_Polarity: Setting
	{
		protected ISourceAdjustment mInstrument = null ;
		protected string mPolaritySettingName;

		public Dac_Setting_Polarity(ISourceAdjustment instrument, string settingName, string polaritySettingName, double setting, double settingLowerLimit, double settingUpperLimit, double settingResolution) 
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution) 
		{
			mInstrument = instrument;
			mPolaritySettingName = polaritySettingName;
		}
		public Dac_Setting_Polarity(Dac_Setting_Polarity origDacSetting) 
			: base(origDacSetting.SettingName, origDacSetting.SettingValue, origDacSetting.SettingLowerLimit, origDacSetting.SettingUpperLimit, origDacSetting.SettingResolution) 
		{
			mPolaritySettingName = origDacSetting.mPolaritySettingName;
			mInstrument = origDacSetting.mInstrument;
		}

		public override void ApplySetting(double setting) 
		{
			double settingValue = 0;
			int settingPolarity = 0;
			if(setting < 0)
			{
				settingPolarity = 1; //Negative Setting
			}
			else
			{
				settingPolarity = 0; //Positive Setting
			}

			//Set Polarity
			mInstrument.WriteLatch(mPolaritySettingName,settingPolarity);

			// Zero counts as positive, and the limits apply to the magnitude: -3 with limits 0 to
			// 5 writes 1 to the polarity latch, then 3 to the magnitude latch if resolution leaves
			// 3 unchanged, and stores -3.
			setting = Math.Abs(setting);
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			mInstrument.WriteLatch(SettingName,settingValue.ToString());
			if (mInstrument.ReadLatch(SettingName) != settingValue)
			{
			}
			SettingValue = settingPolarity == 1 ? -settingValue : settingValue;
		}
		public override double ReadSetting()
		{
			double retVal = 0;
			double retPol = 0;
			retVal = mInstrument.ReadLatch(SettingName);
			retPol = mInstrument.ReadLatch(mPolaritySettingName);
			// The magnitude is clipped before the sign is restored, as in ApplySetting, so the
			// limits apply to the absolute value.
			retVal = MiscUtils.clip(retVal, SettingLowerLimit, SettingUpperLimit);
			retVal = MiscUtils.applyResolution(retVal, SettingResolution);
			// Only a polarity reading of exactly 1 negates the value; any other reading is treated
			// as positive.
			if (retPol == 1) // Negative voltage
			{
				retVal = retVal * -1;
			}
			SettingValue = retVal;
			return retVal;
		}
	}

}
