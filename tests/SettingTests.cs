/*
 * Unit tests that drive each DAC and SCPI setting type against a RecordingSource, then compare the
 * writes it recorded and the values the setting reports. Reads go to the simulated device behind
 * the source, so a latch written straight on Device is what ReadSetting sees.
 */
using System.Collections.Generic;
using Agilent.CalTest.Common.CommonTypes;
using Xunit;
using Scpi = Agilent.CalTest.Common.CommonTypes.ScpiSetting.ScpiTerminatorTypeEnum;

namespace Tests
{
    public class SettingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty Writes
        /// list and its own device.
        /// </summary>
        private readonly RecordingSource mSource = new RecordingSource();

        [Fact]
        public void DacSettingWritesTheClippedRoundedValueAndReadsItBack()
        {
            // With limits 0 to 1000 and step 10, 1234 clips to 1000 and 123.4 rounds to 120.
            DacSetting dac = new DacSetting(mSource, "DAC", 0, 0, 1000, 10);

            dac.ApplySetting(1234);
            dac.ApplySetting(123.4);

            Assert.Equal(new[] { "DAC=1000", "DAC=120" }, mSource.Writes);
            Assert.Equal(120, dac.SettingValue);
            // This write bypasses Writes; ReadSetting clips and rounds what it reads (2004 to
            // 1000, 456 to 460) and stores it as SettingValue.
            mSource.Device.WriteLatch("DAC", 2004);
            Assert.Equal(1000, dac.ReadSetting());
            mSource.Device.WriteLatch("DAC", 456);
            Assert.Equal(460, dac.ReadSetting());
            Assert.Equal(460, dac.SettingValue);
        }

        [Fact]
        public void InvDacSettingWritesTheComplementAndKeepsTheSetting()
        {
            // The constructor value 5 shows up as a SettingValue of 250, its complement against
            // 255; ApplySetting(5) then writes 255 − 5 = 250.
            InvDacSetting dac = new InvDacSetting(mSource, "INV", 5, 0, 255, 1);
            Assert.Equal(250, dac.SettingValue);

            dac.ApplySetting(5);
            Assert.Equal(5, dac.SettingValue);
            Assert.Equal(5, dac.ReadSetting());
            Assert.Equal(5, dac.SettingValue);

            // ApplyInvSetting takes the latch value itself: 300 clips to 255, leaving SettingValue
            // at 255 − 255 = 0.
            dac.ApplyInvSetting(300);
            Assert.Equal(new[] { "INV=250", "INV=255" }, mSource.Writes);
            Assert.Equal(0, dac.SettingValue);
            Assert.Equal(255, dac.InvSettingValue);
        }

        [Fact]
        public void MxgAlcDacSettingHoldsTheGateAroundTheWrite()
        {
            // 70.6 clips to 63, and the gate hold goes low before the write and high after it.
            new mxgAlcDacSetting(mSource, "ALC", 0, 0, 63, 1).ApplySetting(70.6);

            Assert.Equal(new[] { "RF: ALC_INT_GATE_HOLD_L=0", "ALC=63", "RF: ALC_INT_GATE_HOLD_L=1" }, mSource.Writes);
        }

        [Fact]
        public void PolaritySettingSplitsSignAndClippedMagnitude()
        {
            Dac_Setting_Polarity dac = new Dac_Setting_Polarity(mSource, "MAG", "POL", 0, 0, 255, 1);

            // Polarity is written before magnitude: -300 gives POL=1 and MAG=255, and 12.4 gives
            // POL=0 and MAG=12.
            dac.ApplySetting(-300);
            Assert.Equal(-255, dac.SettingValue);
            Assert.Equal(-255, dac.ReadSetting());
            dac.ApplySetting(12.4);
            Assert.Equal(12, dac.ReadSetting());

            Assert.Equal(new[] { "POL=1", "MAG=255", "POL=0", "MAG=12" }, mSource.Writes);
        }

        [Fact]
        public void SignedDacSettingUsesTwosComplement()
        {
            SignedDacSetting dac = new SignedDacSetting(mSource, "DC", 0, -1000, 1000, 1, 20);

            // -3.2 rounds to -3, stored in 20 bits as 2^20 − 3 = 1048573.
            dac.ApplySetting(-3.2);
            Assert.Equal(-3, dac.ReadSetting());
            dac.ApplySetting(5000);
            Assert.Equal(1000, dac.ReadSetting());

            Assert.Equal(new[] { "DC=1048573", "DC=1000" }, mSource.Writes);
        }

        [Fact]
        public void SignMagnitudeDacSettingWritesMagnitudeAndSign()
        {
            SignMagnitudeDacSetting dac = new SignMagnitudeDacSetting(mSource, "MAG", "SIGN", 0, -100, 100, 1);

            // Here the magnitude goes out before the sign, the reverse of the polarity setting's
            // order.
            dac.ApplySetting(-7.4);
            Assert.Equal(-7, dac.ReadSetting());
            dac.ApplySetting(250);
            Assert.Equal(100, dac.ReadSetting());

            Assert.Equal(new[] { "MAG=7", "SIGN=1", "MAG=100", "SIGN=0" }, mSource.Writes);
        }

        [Fact]
        public void DelegateDacSettingGoesThroughItsDelegates()
        {
            Dictionary<string, double> latches = new Dictionary<string, double>();
            DelegateDacSettingObj dac = new DelegateDacSettingObj((name, value) => latches[name] = value, name => latches[name], "D", 0, -10, 10, 0.5);

            // With step 0.5, 12 clips to 10 and 3.3 becomes 3.5 (3.3 / 0.5 = 6.6, rounded to 7).
            dac.ApplySetting(12);
            Assert.Equal(10, latches["D"]);
            dac.ApplySetting(3.3);
            Assert.Equal(3.5, latches["D"]);

            // ReadSetting rounds the delegate's value: 7.26 / 0.5 = 14.52, rounded to 15, gives
            // 7.5.
            latches["D"] = 7.26;
            Assert.Equal(7.5, dac.ReadSetting());
        }

        [Theory]
        [InlineData(Scpi.SCPITERMINATORTYPE_NONE, "FREQ 1000000")]
        [InlineData(Scpi.SCPITERMINATORTYPE_HZ, "FREQ 1000000 HZ")]
        [InlineData(Scpi.SCPITERMINATORTYPE_DBM, "FREQ 1000000 DBM")]
        [InlineData(Scpi.SCPITERMINATORTYPE_DB, "FREQ 1000000 DB")]
        [InlineData(Scpi.SCPITERMINATORTYPE_PS, "FREQ 1000000 PS")]
        public void ScpiSettingWritesNameValueUnitAndReadsTheQuery(Scpi terminator, string command)
        {
            // The command is the name, the rounded value and, unless the terminator is NONE, the
            // unit; 3e6 reads back clipped to 2e6.
            ScpiSetting setting = new ScpiSetting(mSource, "FREQ", "FREQ?", 0, 0, 2e6, 1, terminator);

            setting.ApplySetting(1000000.4);
            Assert.Equal(command, mSource.Writes[0]);
            Assert.Equal(1000000, setting.ReadSetting());

            setting.ApplySetting(3e6);
            Assert.Equal(2e6, setting.ReadSetting());
        }
    }
}
