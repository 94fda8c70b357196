/*
 * Implements a Setting driven by SCPI text commands. ApplySetting clips and resolves the value,
 * builds "name value [unit]" from SettingName and the terminator type, writes it to the device and
 * stores the processed value. ReadSetting sends the separate query name, parses the reply and
 * passes it through the same clip and resolution; the copy constructor shares the instrument
 * reference and copies the query name and terminator.
 */
using System;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using System.Globalization;

namespace Agilent.CalTest.Common.CommonTypes
{
	public class ScpiSetting: Setting
	{
	
		/// <summary>
		/// NONE is 0 and the others follow as 1 to 4; each member other than NONE adds its unit
		/// word after the number.
		/// </summary>
		public enum ScpiTerminatorTypeEnum
		{
			SCPITERMINATORTYPE_NONE = 0,
			SCPITERMINATORTYPE_HZ,
			SCPITERMINATORTYPE_DBM,
			SCPITERMINATORTYPE_DB,
			SCPITERMINATORTYPE_PS
		};

		protected ISourceAdjustment mInstrument = null ;
		protected ScpiTerminatorTypeEnum m_scpiTerminatorType;
		protected string m_settingQueryName;
	
		public ScpiSetting(ISourceAdjustment instrument, string settingName, 
							string settingQueryName, double setting, double settingLowerLimit, 
							double settingUpperLimit, double settingResolution,
							ScpiTerminatorTypeEnum scpiTerminatorType) 
			: base(settingName, setting, settingLowerLimit, settingUpperLimit, settingResolution) 
		{
			m_scpiTerminatorType = scpiTerminatorType;
			mInstrument = instrument;
			m_settingQueryName = settingQueryName;
		}
		public ScpiSetting(ScpiSetting origScpiSetting) 
			: base(origScpiSetting.SettingName, origScpiSetting.SettingValue, origScpiSetting.SettingLowerLimit, 
				origScpiSetting.SettingUpperLimit, origScpiSetting.SettingResolution) 
		{
			mInstrument = origScpiSetting.mInstrument;
			m_scpiTerminatorType = origScpiSetting.m_scpiTerminatorType;
			m_settingQueryName = origScpiSetting.m_settingQueryName;
		}

		public override void ApplySetting(double setting) 
		{	
			double settingValue = 0;
			string settingValueString = "";
			settingValue = MiscUtils.clip(setting, SettingLowerLimit, SettingUpperLimit);
			settingValue = MiscUtils.applyResolution(settingValue, SettingResolution);
			switch(getScpiTerminatorType())
			{
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_NONE:
					// Invariant culture keeps '.' as the decimal separator whatever the machine
					// locale, so 1.5 is sent as "1.5" rather than "1,5"; with HZ and a name of
					// "FREQ", 1000000 becomes "FREQ 1000000 HZ".
					settingValueString = SettingName + " " + settingValue.ToString(CultureInfo.InvariantCulture);
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_HZ:
					settingValueString = SettingName + " " + settingValue.ToString(CultureInfo.InvariantCulture) + " HZ";
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_DBM:
					settingValueString = SettingName + " " + settingValue.ToString(CultureInfo.InvariantCulture) + " DBM";
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_DB:
					settingValueString = SettingName + " " + settingValue.ToString(CultureInfo.InvariantCulture) + " DB";
					break;
				case ScpiTerminatorTypeEnum.SCPITERMINATORTYPE_PS:
					settingValueString = SettingName + " " + settingValue.ToString(CultureInfo.InvariantCulture) + " PS";
					break;
				// An enum value outside the five named ones is logged here, and the empty initial
				// string is then written to the device.
				default:
					LoggingUtils.logErrorMessage("Scpi_Setting.cs", " Invalid Terminator Type");
					break;
			}
			mInstrument.WriteDevice(settingValueString);
			SettingValue = settingValue;
		}
		public override double ReadSetting()
		{
			double retVal = 0;
			string strVal = "";
			mInstrument.WriteDevice(m_settingQueryName);
			strVal= mInstrument.ReadDevice();
			retVal = Convert.ToDouble(strVal, CultureInfo.InvariantCulture);
			retVal = MiscUtils.clip(retVal, SettingLowerLimit, SettingUpperLimit);
			retVal = MiscUtils.applyResolution(retVal, SettingResolution);
			SettingValue = retVal;
			return retVal;
		}

		private ScpiTerminatorTypeEnum getScpiTerminatorType()
		{
			return m_scpiTerminatorType;
		}

		private void setScpiTerminatorType(ScpiTerminatorTypeEnum scpiTerminatorType)
		{
			m_scpiTerminatorType = scpiTerminatorType;
		}
	}
}
