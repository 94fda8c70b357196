/*
 * Declares delegate signatures that let callers plug measurement and register access into shared
 * routines: reading or writing a named DAC value, measuring after a setting change, measuring
 * against limits with a scale factor, measuring at three settings, and taking a sampled reading by
 * name.
 */
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.Common.CommonTypes
{
    public delegate double SettingDeltaMeasDelegate(Meas measObj, Setting settingObj, double settingDelta);
    public delegate double DacSettingReadDelegate(string dacName);
    public delegate void DacSettingWriteDelegate(string dacName, double value);
    public delegate double DeltaMeasDelegate(ISourceAdjustment Instrument, Meas measObj, double measMinLimit, double measMaxLimit, double scaleFactor);

    public delegate double AlcModLinDeltaMeasDelegate(Meas measObj, Setting settingObj, double settingLo, double settingMid, double settingHi);

    public delegate double AbusMeasDelegate(string abusName, int numSamples, double period, double delayMs);

}
