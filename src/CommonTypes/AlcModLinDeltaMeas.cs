/*
 * Wraps a delegate as a Meas so that a measurement built from one Meas, one Setting and three
 * setting points (Lo, Mid, Hi) runs like any other measurement: the constructor stores everything
 * and gives the base a zero delay and one average, and each MakeMeas call hands the stored objects
 * and the current three point values to the delegate and records its result as MeasValue.
 */
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
	public class AlcModLinDeltaMeas: Meas
	{
		private Meas mMeasObj = null;
		private Setting mSettingObj = null;
		private AlcModLinDeltaMeasDelegate mModLinMeasDelegate = null;
		private double mSettingLo = 0.0;
		public double SettingLo
		{
			get {return mSettingLo;}
			set {mSettingLo = value;}
		}
		private double mSettingMid = 0.0;
		public double SettingMid
		{
			get {return mSettingMid;}
			set {mSettingMid = value;}
		}
		private double mSettingHi = 0.0;
		public double SettingHi
		{
			get {return mSettingHi;}
			set {mSettingHi = value;}
		}

		public AlcModLinDeltaMeas(Meas measObj, 
								string measName, 
								AlcModLinDeltaMeasDelegate alcModLinDelegate,
								double meas,
								Setting settingObj,
								double settingLo,
								double settingMid,
								double settingHi)
								: base(measName, meas, 0, 1)
		{
			mMeasObj = measObj;
			mSettingObj = settingObj;
			mModLinMeasDelegate = alcModLinDelegate;
			mSettingLo = settingLo;
			mSettingHi = settingHi;
			mSettingMid = settingMid;
		}
		public override double MakeMeas()
		{
			double retVal = mModLinMeasDelegate(mMeasObj, mSettingObj, mSettingLo, mSettingMid, mSettingHi);
			MeasValue = retVal;
			return retVal;

		}
	}
}
