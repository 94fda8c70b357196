// The test executive's part, on the stand-ins of stubs/: one example calibration module run end to
// end. Flags come from the arguments as Name=Value; prompts are answered on standard input.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.Common.Services;
using Agilent.CalTest.MeasurementDrivers;
using Agilent.CalTest.ModuleCommon;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;
using Executive;

namespace Example
{
    /// <summary>
    /// Hands the operations the simulated instruments by name.
    /// </summary>
    public class ExampleSubModuleService : SubModuleService
    {
        /// <summary>
        /// Registers the two simulated drivers under the names that the Resource attributes and the
        /// Submodule lookups of the operations use, so a name changed on one side must change on
        /// the other.
        /// </summary>
        public ExampleSubModuleService(SimulatedSource source, SimulatedPowerSensor powerSensor)
            : base(null)
        {
            mDriverDictionary.Add("Source", source);
            mDriverDictionary.Add("PowerSensor", powerSensor);
        }

        /// <summary>
        /// Looks the driver up by name, then returns it only if it is of the asked type; otherwise
        /// it returns null. Type.IsInstanceOfType is false for null, so a name that yields no
        /// driver also gives null here.
        /// </summary>
        public override object GetSubmodule(object requestor, string moduleName, Type type, bool throwException)
        {
            object driver = GetSubmodule(requestor, moduleName, throwException);
            return type.IsInstanceOfType(driver) ? driver : null;
        }
    }

    public class ExampleCalModule : TmrCalTestModule
    {
        private ExampleSubModuleService mSubModuleService;

        /// <summary>
        /// The module owns one sub module service built over the given drivers, and every operation
        /// it runs reaches the same two instrument objects through it.
        /// </summary>
        public ExampleCalModule(SimulatedSource source, SimulatedPowerSensor powerSensor)
        {
            mSubModuleService = new ExampleSubModuleService(source, powerSensor);
        }

        protected override SubModuleService SubModuleService
        {
            get { return mSubModuleService; }
        }
    }

    /// <summary>
    /// The operations' instruments, and their cal arrays kept in the simulated source (the DUT).
    /// </summary>
    public abstract class ExampleOperation : TmrMeasurementModule
    {
        /// <summary>
        /// CalTestModule.GetCalTestAlgorithm creates each operation through a constructor of this
        /// shape, passing the module as the single argument.
        /// </summary>
        protected ExampleOperation(IContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// ResourceAnalyzer.GetResources collects properties carrying this attribute, so declaring
        /// the device here is what makes it discoverable.
        /// </summary>
        [Resource("Source")]
        public SimulatedSource Source
        {
            get { return (SimulatedSource)Submodule("Source"); }
        }

        /// <summary>
        /// Finds the ISubmoduleService through GetService and asks it for the driver under the
        /// given name.
        /// </summary>
        protected object Submodule(string name)
        {
            return ((ISubmoduleService)GetService(typeof(ISubmoduleService))).GetSubmodule(this, name);
        }

        /// <summary>
        /// Every cal array hook forwards to Source, so all operations read, size, persist and apply
        /// the same arrays that Main seeded in the simulated source.
        /// </summary>
        protected override void WriteCalArray(string calArrayName, List<double> array)
        {
            Source.WriteCalArray(calArrayName, array);
        }

        protected override List<double> GetCalArray(string calArrayName)
        {
            return Source.GetCalArray(calArrayName);
        }

        protected override void SetCalArraySize(string calArrayName, int size)
        {
            Source.SetCalArraySize(calArrayName, size);
        }

        protected override int GetCalArraySize(string calArrayName)
        {
            return Source.GetCalArraySize(calArrayName);
        }

        protected override void PersistCalArrays()
        {
            Source.PersistCalArrays();
        }

        protected override void ApplyCalArrays()
        {
            Source.ApplyCalArrays();
        }
    }

    /// <summary>
    /// Adjusts the DAC of each point of DacCal until the ABUS output reads the point's target.
    /// </summary>
    [CalTestAlgorithm(1, "DAC/ABUS adjustment")]
    public class DacAdjustment : ExampleOperation
    {
        /// <summary>
        /// A full scale of 2.5 V over 4096 codes gives about 0.000610 V per code, so a 0.02 V error
        /// becomes a step of about 33 codes.
        /// </summary>
        private const double NominalGain_VPerLsb = 2.5 / 4096;
        /// <summary>
        /// Each point passes when its final reading is within ±5 mV of its target.
        /// </summary>
        private const double Tolerance_V = 0.005;

        public DacAdjustment(IContainer container)
            : base(container)
        {
        }

        public override PrimaryOutcome UserRun(object[] passParameters)
        {
            List<double> dacCal = GetCalArrayForReadWrite("DacCal");
            DacSetting dac = new DacSetting(Source, "DAC", 0, 0, 4095, 1);
            AbusMeas abus = new AbusMeas(Source, "ABUS_OUT", 0, 0, 1, 1);

            SetProgressBarTotalSteps(dacCal.Count);
            // Status starts at Pass, each point's limit check goes to UpdateStatus, and the
            // resulting Status is what the run returns.
            Status = PrimaryOutcome.Pass;

            for (int i = 0; i < dacCal.Count; i++)
            {
                // Point i targets 0.5·(i+1) V, so the four seeded DacCal entries aim at 0.5, 1.0,
                // 1.5 and 2.0 V.
                double target = 0.5 * (i + 1);

                // Adjustment starts from the stored code, then makes three corrections, each
                // adding the remaining voltage error divided by the nominal gain; for example, a
                // reading of 0.48 V at a target of 0.5 V adds about 33 codes.
                dac.ApplySetting(dacCal[i]);
                for (int step = 0; step < 3; step++)
                    dac.ApplySetting(dac.SettingValue + (target - abus.MakeMeas()) / NominalGain_VPerLsb);

                // Measuring again after the last correction makes the logged and checked voltage
                // belong to the code that is stored in the array.
                double volts = abus.MakeMeas();
                dacCal[i] = dac.SettingValue;

                // UpdateIndexedResult takes the upper limit before the lower, while CheckLimits
                // and ConditionResult take the lower first.
                UpdateIndexedResult("DacCal", i, volts, "V", target + Tolerance_V, target - Tolerance_V);
                UpdateStatus(MiscUtils.CheckLimits(volts, target - Tolerance_V, target + Tolerance_V));
                TestCondition = new ConditionResult("DacCal[" + i + "]", volts, target - Tolerance_V, target + Tolerance_V, true);

                // The prompt is answered in the first check; an abort answered there shows in the second.
                if (AbortRequested || (TestCondition.AbortFlag && AbortRequested))
                    return PrimaryOutcome.SequenceAbort;

                // i-- cancels the loop's i++, so the same point is adjusted again, starting from
                // the code just written into dacCal[i]; progress and logging are skipped for the
                // repeated pass.
                if (TestCondition.RepeatCondition)
                {
                    i--;
                    continue;
                }

                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Minimal, String.Format("DacCal[{0}] = {1} gives {2} V", i, dacCal[i], volts));
                IncrementProgress();
            }

            return Status;
        }
    }

    /// <summary>
    /// Reads the output level at each frequency of FlatnessCal and stores its correction.
    /// </summary>
    [CalTestAlgorithm(2, "Power flatness")]
    public class PowerFlatness : ExampleOperation
    {
        /// <summary>
        /// One FlatnessCal entry per frequency by position, so the array needs at least four
        /// entries or the indexed write throws.
        /// </summary>
        private static readonly double[] Frequencies_MHz = { 10, 100, 1000, 3000 };

        public PowerFlatness(IContainer container)
            : base(container)
        {
            LevelLimit_dB = 0.5;
        }

        /// <summary>
        /// The largest level error from 0 dBm that passes; the flag of this name sets it.
        /// </summary>
        public double LevelLimit_dB { get; set; }

        [Resource("PowerSensor")]
        public IPowerSensor PowerSensor
        {
            get { return (IPowerSensor)Submodule("PowerSensor"); }
        }

        public override PrimaryOutcome UserRun(object[] passParameters)
        {
            List<double> flatnessCal = GetCalArrayForReadWrite("FlatnessCal");
            PowerMeterMeas level = new PowerMeterMeas(PowerSensor, "Level", 0, false, 0);

            SetProgressBarTotalSteps(Frequencies_MHz.Length);
            Status = PrimaryOutcome.Pass;

            for (int i = 0; i < Frequencies_MHz.Length; i++)
            {
                // An abort stops before the next frequency; corrections already written into the
                // list stay there.
                if (AbortRequested)
                    return PrimaryOutcome.SequenceAbort;

                double level_dBm = level.MakeMeas(Frequencies_MHz[i]);
                // The correction is the level's offset from 0 dBm with the sign reversed: a
                // reading of -0.3 dBm stores +0.3.
                flatnessCal[i] = -level_dBm;

                // The level passes within ±LevelLimit_dB of 0 dBm; with the default 0.5, a reading
                // of -0.348 dBm passes.
                UpdateFrequencyIndexedResult("FlatnessCal", Frequencies_MHz[i], level_dBm, "dBm", LevelLimit_dB, -LevelLimit_dB);
                UpdateStatus(MiscUtils.CheckLimits(level_dBm, -LevelLimit_dB, LevelLimit_dB));
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Minimal, String.Format("{0} MHz: {1:f3} dBm", Frequencies_MHz[i], level_dBm));
                IncrementProgress();
            }

            return Status;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            SimulatedSource source = new SimulatedSource();
            // DacCal is seeded with four starting codes and FlatnessCal with four zeros, one for
            // each of PowerFlatness's frequencies.
            source.SetAbusResponse("ABUS_OUT", "DAC", 0.000598, 0.012);
            source.WriteCalArray("DacCal", new List<double> { 800, 1600, 2400, 3200 });
            source.WriteCalArray("FlatnessCal", new List<double> { 0, 0, 0, 0 });
            // The sensor's level function gives -0.1 dBm at 10 MHz, -0.2 at 100, -0.3 at 1000 and
            // about -0.348 at 3000.
            SimulatedPowerSensor powerSensor = new SimulatedPowerSensor("N8481A", frequency_MHz => -0.1 * Math.Log10(frequency_MHz));

            ExampleCalModule module = new ExampleCalModule(source, powerSensor);
            // FlagConfigurationService throws ArgumentException for any argument that has no '='
            // after at least one character.
            module.Add(new FlagConfigurationService(args));
            // Prompts are answered by typing a button's number; when standard input ends, the
            // first button is taken.
            module.Add(new PromptSequenceService(Console.In, Console.Out));
            module.Add(new TextLoggingService(Console.Out));
            module.Add(new TextStatusService(Console.Out));
            module.Add(new DutInfoService("SIM000001", "SIM-SOURCE"));
            module.OperationStarted += id => Console.WriteLine("Operation {0} started", id);
            module.OperationComplete += id => Console.WriteLine("Operation {0} complete", id);

            module.StartSequence();

            // The IDs come from the CalTestAlgorithm attributes of this assembly's non-abstract
            // classes that FilterOperations does not exclude, so here they can only be 1 and 2.
            foreach (int id in module.GetOperationsIDs())
            {
                Console.WriteLine("Operation {0} devices: {1}", id, String.Join(", ", module.GetOperationDevices(id)));
                Console.WriteLine("Operation {0} status: {1}", id, module.Perform(id, new object[0]));
            }

            // Printing the arrays after the operations shows the adjusted codes and the stored
            // corrections.
            foreach (string array in new[] { "DacCal", "FlatnessCal" })
                Console.WriteLine("{0}: {1}", array, String.Join(" ", source.GetCalArray(array)));

            // The exit code is 0 whatever statuses the operations returned.
            module.Dispose();
            return 0;
        }
    }
}
