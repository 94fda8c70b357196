/*
 * Test support that hosts a calibration module on text-based services and a simulated source, and
 * records what reaches that source. Harness.Run passes a script as the only pass parameter to
 * Perform; TestOperation.UserRun casts the first pass parameter back to that delegate and calls it
 * with the operation, and the script then uses the protected members that TestOperation
 * re-exposes. Harness registers its SimulatedSource as "Source" in its submodule service, and
 * TestOperation looks up a submodule by that name and sends all cal array storage there.
 * LogCapture adds a listener to the shared trace listeners for as long as it lives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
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

// Trace listeners are process-wide, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The simulated source, with every latch write and SCPI command it receives in order.
    /// </summary>
    public class RecordingSource : ISourceAdjustment
    {
        public readonly SimulatedSource Device = new SimulatedSource();
        /// <summary>
        /// Latch writes are kept as "name=value" and SCPI commands as sent, in call order; reads
        /// are passed on but not recorded.
        /// </summary>
        public readonly List<string> Writes = new List<string>();

        public void WriteLatch(string name, string value) { Writes.Add(name + "=" + value); Device.WriteLatch(name, value); }
        public void WriteLatch(string name, double value) { Writes.Add(name + "=" + value); Device.WriteLatch(name, value); }
        public double ReadLatch(string name) => Device.ReadLatch(name);
        public double ReadAbus(string name, int averages, double period_ms, double delay_ms) => Device.ReadAbus(name, averages, period_ms, delay_ms);
        public void WriteDevice(string command) { Writes.Add(command); Device.WriteDevice(command); }
        public string ReadDevice() => Device.ReadDevice();
    }

    /// <summary>
    /// Collects what LoggingUtils writes while it lives, through the program's trace listener.
    /// </summary>
    public sealed class LogCapture : IDisposable
    {
        private readonly StringWriter mText = new StringWriter();
        private readonly LoggerTraceListener mListener;

        /// <summary>
        /// The flags go to the listener's flag configuration. Trace.Listeners is shared by the
        /// whole process, so every trace made while the capture is attached reaches mText.
        /// </summary>
        public LogCapture(params string[] flags)
        {
            mListener = new LoggerTraceListener(new TextLoggingService(mText), new FlagConfigurationService(flags));
            Trace.Listeners.Add(mListener);
        }

        public override string ToString() => mText.ToString();

        /// <summary>
        /// Only this listener is removed, and the text stays readable through ToString after
        /// disposal.
        /// </summary>
        public void Dispose() => Trace.Listeners.Remove(mListener);
    }

    public class TestSubModuleService : SubModuleService
    {
        /// <summary>
        /// The base gets null, and then its driver dictionary is replaced with the given
        /// name-to-object map.
        /// </summary>
        public TestSubModuleService(Dictionary<string, object> drivers)
            : base(null)
        {
            mDriverDictionary = drivers;
        }

        /// <summary>
        /// The requested type is ignored and lookup goes by name only.
        /// </summary>
        public override object GetSubmodule(object requestor, string moduleName, Type type, bool throwException)
            => GetSubmodule(requestor, moduleName, throwException);
    }

    /// <summary>
    /// A calibration module with the executive's stand-in services added, as an executive runs it.
    /// The DUT's cal array "Cal" starts as 1, 2, 3.
    /// </summary>
    public class Harness : TmrCalTestModule
    {
        public readonly SimulatedSource Source = new SimulatedSource();
        public readonly StringWriter Output = new StringWriter();
        public readonly PromptSequenceService Sequence;
        private readonly TestSubModuleService mSubModules;

        /// <summary>
        /// Input feeds the prompt sequence, while prompts, log and status text all go to the one
        /// Output writer, so a test sees them together in the order they were written. The cal
        /// array is seeded before StartSequence is called.
        /// </summary>
        public Harness(string input, params string[] flags)
        {
            mSubModules = new TestSubModuleService(new Dictionary<string, object> { { "Source", Source } });
            Sequence = new PromptSequenceService(new StringReader(input), Output);
            Add(new FlagConfigurationService(flags));
            Add(Sequence);
            Add(new TextLoggingService(Output));
            Add(new TextStatusService(Output));
            Source.WriteCalArray("Cal", new List<double> { 1, 2, 3 });
            StartSequence();
        }

        /// <summary>
        /// Stands in for the module's submodule service with one that serves Source under "Source".
        /// </summary>
        protected override SubModuleService SubModuleService => mSubModules;

        public new RunInfoService RunInfoService => base.RunInfoService;

        public CalTestStatusEnum Run(Func<TestOperation, PrimaryOutcome> script) => Perform(1, new object[] { script });

        /// <summary>
        /// Read from the simulated source on each access.
        /// </summary>
        public List<double> Cal => Source.GetCalArray("Cal");
    }

    [CalTestAlgorithm(5, "Test/Other")]
    public class OtherOperation : TestOperation
    {
        public OtherOperation(IContainer container) : base(container) { }
    }

    /// <summary>
    /// Runs the script handed to Perform, and opens its protected members to it.
    /// </summary>
    [CalTestAlgorithm(1, "Test/Operation")]
    public class TestOperation : TmrMeasurementModule
    {
        /// <summary>
        /// Count calls to PersistCalArrays and ApplyCalArrays, so a test can check how often each
        /// step ran.
        /// </summary>
        public int Persisted, Applied;

        public TestOperation(IContainer container) : base(container) { }

        [Resource("Source")]
        public SimulatedSource Source => (SimulatedSource)((ISubmoduleService)GetService(typeof(ISubmoduleService))).GetSubmodule(this, "Source");

        [Resource("Analyzer", EnabledProperty = "UseAnalyzer")]
        public object Analyzer => null;

        public bool UseAnalyzer { get; set; }
        public DiagnosticFlagsEnum Level { get; set; }
        public double Limit { get; set; }

        /// <summary>
        /// The first pass parameter must be the script delegate from Harness.Run; any other type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public override PrimaryOutcome UserRun(object[] passParameters) => ((Func<TestOperation, PrimaryOutcome>)passParameters[0])(this);

        /// <summary>
        /// Cal array reads, writes, sizing, persist and apply all forward to the Source submodule.
        /// </summary>
        protected override void WriteCalArray(string calArrayName, List<double> array) => Source.WriteCalArray(calArrayName, array);
        protected override List<double> GetCalArray(string calArrayName) => Source.GetCalArray(calArrayName);
        protected override void SetCalArraySize(string calArrayName, int size) => Source.SetCalArraySize(calArrayName, size);
        protected override int GetCalArraySize(string calArrayName) => Source.GetCalArraySize(calArrayName);
        protected override void PersistCalArrays() { Persisted++; Source.PersistCalArrays(); }
        protected override void ApplyCalArrays() { Applied++; Source.ApplyCalArrays(); }

        /// <summary>
        /// Each new member makes a protected base member public and forwards straight to the base,
        /// so scripts can call them.
        /// </summary>
        public new List<double> GetCalArrayForReadWrite(string name) => base.GetCalArrayForReadWrite(name);
        public new void WriteModifiedArrayToDut(string name) => base.WriteModifiedArrayToDut(name);
        public new void CommitModifiedArrayToDut(bool pass, string name) => base.CommitModifiedArrayToDut(pass, name);
        public new void CommitPreviouslyWrittenArraysByClearingArrayCache(bool pass) => base.CommitPreviouslyWrittenArraysByClearingArrayCache(pass);
        public new void UpdateTestResult(string condition, double value, string units, double uL, double lL) => base.UpdateTestResult(condition, value, units, uL, lL);
        public new void UpdateIndexedResult(string name, int index, double value, string units, double uL, double lL) => base.UpdateIndexedResult(name, index, value, units, uL, lL);
        public new void UpdateFrequencyIndexedResult(string name, double frequency, double value, string units) => base.UpdateFrequencyIndexedResult(name, frequency, value, units);
        public new void UpdateStatus(bool pass) => base.UpdateStatus(pass);
        public new IResultsService ResultsService => base.ResultsService;
        public new bool AbortRequested => base.AbortRequested;
        public new void Sleep(int time_ms, out bool abort) => base.Sleep(time_ms, out abort);
        public new void SetProgressBarStepsForPercentage(int steps, int percentage) => base.SetProgressBarStepsForPercentage(steps, percentage);
        public new void IncrementProgress() => base.IncrementProgress();
        /// <summary>
        /// Sets the inherited Error property directly.
        /// </summary>
        public void SetError(Exception error) => Error = error;
    }
}
