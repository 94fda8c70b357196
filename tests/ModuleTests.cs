/*
 * Runs a measurement module end to end through Harness, which hosts TestOperation over a simulated
 * source whose "Cal" array starts as 1, 2, 3 and collects status lines and test points in
 * module.Output. Each Run takes a script that plays the operation's body and returns its outcome;
 * the first Harness argument is the text that answers prompts, and the rest are "Name=value"
 * flags. The tests cover the operation life cycle and how outcomes map to statuses, how flags
 * reach an operation, what cleanup does with cal arrays, the interactive pause prompts, and the
 * run info, submodule, DUT info and logging services.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.Common.Services;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMFramework.ComponentModel;
using Executive;
using Xunit;

namespace Tests
{
    public class OperationTests
    {
        [Fact]
        public void PerformRunsTheOperationThroughItsLifeCycle()
        {
            Harness module = new Harness("");
            List<string> events = new List<string>();
            module.OperationStarted += id => events.Add("started " + id);
            module.OperationComplete += id => events.Add("complete " + id);
            TestOperation ran = null;

            // The script records the operation's State while it runs, which must be Running.
            Assert.Equal(CalTestStatusEnum.Pass, module.Run(op => { ran = op; events.Add(op.State.ToString()); return PrimaryOutcome.Pass; }));

            // TmState has no named members, so State.ToString() gives the number, 300; both events
            // carry the operation id 1.
            Assert.Equal(new[] { "started 1", ((int)TmComponentState.Running).ToString(), "complete 1" }, events);
            Assert.Equal("Performing Operation 1\nTestOperation: Pass\n", module.Output.ToString().Replace(Environment.NewLine, "\n"));
            // Cleanup persists and then applies the cal arrays, once each.
            Assert.Equal((1, 1), (ran.Persisted, ran.Applied));
            Assert.Equal(TmComponentState.Disposed, ran.State);
            // The instance that Perform ran is not the one GetCalTestAlgorithm hands out, and
            // after the run the field path is back at its root.
            Assert.NotSame(ran, module.GetCalTestAlgorithm(1));
            Assert.Equal(module.RunInfoService.RootFieldPath, module.RunInfoService.CurrentFieldPath);
        }

        [Fact]
        public void OperationsAreSortedAndTakeTheFlagsAndTheirEnabledDevices()
        {
            // "Unrelated" matches no operation setting and is ignored; "high" still parses to
            // DiagnosticFlagsEnum.High despite its case.
            Harness module = new Harness("", "Level=high", "Limit=2.5", "UseAnalyzer=True", "Unrelated=1");

            // IDs come back in ascending order.
            Assert.Equal(new[] { 1, 5 }, module.GetOperationsIDs());
            TestOperation op = (TestOperation)module.GetCalTestAlgorithm(1);
            Assert.Equal((DiagnosticFlagsEnum.High, 2.5, true), (op.Level, op.Limit, op.UseAnalyzer));
            // Asking again for the same id gives the same instance.
            Assert.Same(op, module.GetCalTestAlgorithm(1));
            // UseAnalyzer adds Analyzer to the operation's devices; the list is sorted here so its
            // order does not matter. Without the flag only Source is listed.
            Assert.Equal(new[] { "Analyzer", "Source" }, module.GetOperationDevices(1).OrderBy(d => d));
            Assert.Equal(new[] { "Source" }, new Harness("").GetOperationDevices(1));
        }

        [Theory]
        [InlineData(PrimaryOutcome.Pass, CalTestStatusEnum.Pass)]
        [InlineData(PrimaryOutcome.Fail, CalTestStatusEnum.Fail)]
        [InlineData(PrimaryOutcome.Undefined, CalTestStatusEnum.Abort)]
        [InlineData(PrimaryOutcome.Uncertain, CalTestStatusEnum.Cancel)]
        [InlineData(PrimaryOutcome.Skip, CalTestStatusEnum.Skip)]
        [InlineData(PrimaryOutcome.Warn, CalTestStatusEnum.Fail)]
        public void PerformTurnsTheOutcomeIntoAStatus(PrimaryOutcome outcome, CalTestStatusEnum status)
        {
            // Warn counts as Fail, Undefined as Abort and Uncertain as Cancel.
            Assert.Equal(status, new Harness("").Run(op => outcome));
        }

        [Fact]
        public void AnExceptionInTheOperationAbortsItAndStillCleansUpAndReports()
        {
            Harness module = new Harness("");
            bool completed = false;
            module.OperationComplete += id => completed = true;
            TestOperation ran = null;

            // The script sets cal[0] to 9 and then throws.
            Assert.Equal(CalTestStatusEnum.Abort, module.Run(op => { ran = op; op.GetCalArrayForReadWrite("Cal")[0] = 9; throw new InvalidOperationException("broken"); }));

            // The exception leaves the operation at SoftwareAbort, reported as Abort; cleanup
            // still restores the original 1, 2, 3 and OperationComplete is still raised.
            Assert.Equal(PrimaryOutcome.SoftwareAbort, ran.Status);
            Assert.Equal(new List<double> { 1, 2, 3 }, module.Cal);
            Assert.Contains("TestOperation: Abort", module.Output.ToString());
            Assert.True(completed);
        }

        [Fact]
        public void ATestPointReachesTheStatusServiceWithItsConditionsDatumAndLimits()
        {
            Harness module = new Harness("");

            CalTestStatusEnum status = module.Run(op =>
            {
                // The conditions are split at ';', and "Temp(C)" becomes the value Temp with units
                // C. The limits are passed upper then lower, so 12 against [0, 10] fails.
                op.UpdateTestResult("Temp(C);Mode", 12, "dBm", 10, 0);
                op.UpdateIndexedResult("Cal", 2, 5, "V", 10, 0);
                // Published straight through ResultsService with only a Measured datum: no
                // conditions, no units and no limits, which the status line shows as an empty
                // condition list, a double space and infinite bounds.
                op.ResultsService.Open(op, "Bare", "TestPoint");
                op.ResultsService.AddValue(op, "Datum", 1e9, new PropertyKindAttribute(PropertyKinds.Measured));
                op.ResultsService.Publish(op);
                // The frequency goes out as a condition in MHz, with no limits either.
                op.UpdateFrequencyIndexedResult("Cal", 100, 7, "dBm");
                // A false followed by true still leaves the status Fail.
                op.UpdateStatus(false);
                op.UpdateStatus(true);
                return op.Status;
            });

            // Built with the same format TextStatusService uses, because the text for infinity
            // depends on the current culture.
            string unbounded = String.Format("[{0:g6}, {1:g6}]", Double.NegativeInfinity, Double.PositiveInfinity);
            // Only test point lines are indented by two spaces; operation status lines are left
            // out.
            Assert.Equal(new[]
            {
                "  CondField0=Temp C CondField1=Mode: 12 dBm [0, 10] FAIL",
                "  ArrayName=Cal Index=2: 5 V [0, 10] PASS",
                "  : 1e+09  " + unbounded + " PASS",
                "  ArrayName=Cal Frequency=100 MHz: 7 dBm " + unbounded + " PASS",
            }, module.Output.ToString().Split(Environment.NewLine).Where(line => line.StartsWith("  ")));
            Assert.Equal(CalTestStatusEnum.Fail, status);
        }
    }

    public class CalArrayTests
    {
        [Theory]
        [InlineData(PrimaryOutcome.Pass, "True", 9)]
        [InlineData(PrimaryOutcome.Warn, "True", 9)]
        [InlineData(PrimaryOutcome.Fail, "True", 1)]
        [InlineData(PrimaryOutcome.Fail, "False", 9)]
        public void CleanupWritesTheModifiedArraysOnPassAndTheOriginalsOtherwise(PrimaryOutcome outcome, string restore, double first)
        {
            // RestoreOriginalDataOnAbortOrFail decides only what a failing run leaves: Pass and
            // Warn keep the 9 written into cal[0], Fail with the flag True goes back to 1, and
            // Fail with False keeps 9.
            Harness module = new Harness("", "RestoreOriginalDataOnAbortOrFail=" + restore);
            TestOperation ran = null;

            module.Run(op => { ran = op; op.GetCalArrayForReadWrite("Cal")[0] = 9; op.Status = outcome; return outcome; });

            Assert.Equal(new List<double> { first, 2, 3 }, module.Cal);
            // Persist and apply happen once whatever the outcome.
            Assert.Equal((1, 1), (ran.Persisted, ran.Applied));
        }

        [Fact]
        public void ArraysWrittenOrCommittedBeforeCleanupFollowTheirOwnRules()
        {
            Harness module = new Harness("");
            module.Source.WriteCalArray("Other", new List<double> { 5 });
            module.Source.WriteCalArray("Third", new List<double> { 7 });
            List<string> errors = new List<string>();

            module.Run(op =>
            {
                // An array never opened with GetCalArrayForReadWrite cannot be written; the
                // message is collected so the run goes on.
                try { op.WriteModifiedArrayToDut("Never read"); } catch (Exception e) { errors.Add(e.Message); }
                op.GetCalArrayForReadWrite("Cal").Add(4);
                // Writing reaches the DUT at once: the source shows the appended 4 before cleanup.
                op.WriteModifiedArrayToDut("Cal");
                errors.Add(String.Join(" ", op.Source.GetCalArray("Cal")));
                op.GetCalArrayForReadWrite("Other")[0] = 6;
                // Committed with false: after the failed run, Other is back at 5.
                op.CommitModifiedArrayToDut(false, "Other");
                op.GetCalArrayForReadWrite("Third")[0] = 8;
                // Committed with true: 8 stays although the run fails, and the array is closed, so
                // writing it again throws the same error as an array that was never read.
                op.CommitModifiedArrayToDut(true, "Third");
                try { op.WriteModifiedArrayToDut("Third"); } catch (Exception e) { errors.Add(e.Message); }
                // The Fail outcome also rolls back the written Cal, appended element included.
                op.Status = PrimaryOutcome.Fail;
                return op.Status;
            });

            Assert.Equal(new[]
            {
                "Can't write 'Never read' array because it was not read with write permissions or has already been stored and needs to be re-opened.",
                "1 2 3 4",
                "Can't write 'Third' array because it was not read with write permissions or has already been stored and needs to be re-opened.",
            }, errors);
            Assert.Equal(new List<double> { 1, 2, 3 }, module.Cal);
            Assert.Equal(5, module.Source.GetCalArray("Other")[0]);
            Assert.Equal(8, module.Source.GetCalArray("Third")[0]);
        }

        [Theory]
        [InlineData(true, 9)]
        [InlineData(false, 1)]
        public void ClearingTheArrayCacheKeepsWhatWasWrittenOnFail(bool pass, double first)
        {
            Harness module = new Harness("");

            module.Run(op =>
            {
                op.GetCalArrayForReadWrite("Cal")[0] = 9;
                op.WriteModifiedArrayToDut("Cal");
                // Clearing the cache with true lets the written 9 survive the failed run; with
                // false, cleanup restores 1.
                op.CommitPreviouslyWrittenArraysByClearingArrayCache(pass);
                op.Status = PrimaryOutcome.Fail;
                return op.Status;
            });

            Assert.Equal(new List<double> { first, 2, 3 }, module.Cal);
        }

        [Fact]
        public void ASecondRunOfTheSameModuleStartsFromTheArraysTheFirstLeft()
        {
            Harness module = new Harness("");
            // One operation object is reused for three runs, driven through Assemble, Run and
            // Cleanup by hand.
            TestOperation op = new TestOperation(module);
            List<double> seen = new List<double>();
            Func<TestOperation, PrimaryOutcome>[] scripts =
            {
                o => { o.GetCalArrayForReadWrite("Cal")[0] = 9; o.WriteModifiedArrayToDut("Cal"); return o.Status = PrimaryOutcome.Pass; },
                o => { o.GetCalArrayForReadWrite("Cal")[0] = 7; return o.Status = PrimaryOutcome.Pass; },
                o => { o.GetCalArrayForReadWrite("Cal")[0] = 5; return o.Status = PrimaryOutcome.Fail; },
            };

            foreach (Func<TestOperation, PrimaryOutcome> script in scripts)
            {
                op.Assemble();
                op.Run(new object[] { script });
                op.Cleanup();
                seen.Add(module.Cal[0]);
            }

            // Run 1 writes 9 and passes. Run 2 sets cal[0] to 7 without writing and passes, so
            // cleanup writes 7. Run 3 fails and restores 7, not 1: each run's originals are what
            // the previous run left.
            Assert.Equal(new List<double> { 9, 7, 7 }, seen);
        }
    }

    public class PauseTests
    {
        [Theory]
        [InlineData("Low", null, 5, false)]
        [InlineData("Medium", null, 5, true)]
        [InlineData(null, "True", 5, false)]
        [InlineData(null, "True", 50, true)]
        [InlineData(null, "True", Double.NaN, true)]
        public void PauseServicePromptsWhenTheFlagsAskForIt(string debug, string stopOnFail, double datum, bool prompted)
        {
            List<string> flags = new List<string>();
            if (debug != null) flags.Add("Interactive Debug=" + debug);
            if (stopOnFail != null) flags.Add("StopOnFail=" + stopOnFail);
            Harness module = new Harness("", flags.ToArray());
            bool stillReady = true;

            // Medium debug prompts even for datum 5 inside 0 to 10, and Low does not. StopOnFail
            // prompts only for a failing datum, and NaN counts as failing. ReadyForPrompt is false
            // once AbortRequested has been read, in every case.
            module.Run(op => { op.TestCondition = new ConditionResult("Point", datum, 0, 10, true); Assert.False(op.AbortRequested); stillReady = op.TestCondition.ReadyForPrompt; return PrimaryOutcome.Pass; });

            Assert.Equal(prompted, module.Output.ToString().Contains("Test is paused"));
            Assert.False(stillReady);
        }

        [Fact]
        public void PromptButtonsSetTheConditionsFlagsAndAnAbortSticks()
        {
            // The three lines answer the three prompts in turn: 2, 3, 4.
            Harness module = new Harness("2\n3\n4\n", "Interactive Debug=High");
            List<string> seen = new List<string>();

            CalTestStatusEnum status = module.Run(op =>
            {
                op.GetCalArrayForReadWrite("Cal")[0] = 9;
                for (int i = 0; i < 3; i++)
                {
                    // Datum 12 is above 10, so every point fails and High debug prompts for each.
                    op.TestCondition = new ConditionResult("Point " + i, 12, 0, 10, true);
                    bool abort = op.AbortRequested;
                    // Answer 2 sets RepeatCondition, 3 sets RepeatTest and 4 sets AbortFlag.
                    // AbortRequested is false on the point where the abort was answered and true
                    // on the next read, with the status Aborted.
                    seen.Add(String.Join(" ", abort, op.TestCondition.RepeatCondition, op.TestCondition.RepeatTest, op.TestCondition.AbortFlag));
                }
                seen.Add(String.Join(" ", op.AbortRequested, op.Status));
                // Clearing the sequence's abort does not clear it for the operation.
                module.Sequence.AbortRequested = false;
                seen.Add(op.AbortRequested.ToString());
                return PrimaryOutcome.SequenceAbort;
            });

            Assert.Equal(new[] { "False True False False", "False False True False", "False False False True", "True Aborted", "True" }, seen);
            // The prompt text shown for the last point, with its datum, limits and status.
            Assert.Contains("1  Test/Operation\nPoint 2\n-------------------------------------\nDatum: 12          \nLower Limit: 0         \nUpper Limit: 10        \nTest Status:  FAIL\n", module.Output.ToString());
            Assert.Equal(CalTestStatusEnum.Abort, status);
            // The aborted run restores the 9 written into cal[0].
            Assert.Equal(new List<double> { 1, 2, 3 }, module.Cal);
        }

        [Fact]
        public void SleepEndsEarlyOnAbort()
        {
            Harness module = new Harness("");
            long full = 0, aborted = 0;
            List<bool> aborts = new List<bool>();

            module.Run(op =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                bool abort;
                // A 50 ms sleep lasts at least 50 ms and reports no abort.
                op.Sleep(50, out abort);
                full = watch.ElapsedMilliseconds;
                aborts.Add(abort);
                // Once the sequence asks to abort, a 10 s sleep returns early with abort true; the
                // 5 s upper bounds leave room for slow machines.
                module.Sequence.AbortRequested = true;
                watch.Restart();
                op.Sleep(10000, out abort);
                aborted = watch.ElapsedMilliseconds;
                aborts.Add(abort);
                return op.Status;
            });

            Assert.InRange(full, 50, 5000);
            Assert.InRange(aborted, 0, 5000);
            Assert.Equal(new[] { false, true }, aborts);
        }

        [Fact]
        public void AModuleWithAnErrorGoesToCheckOnErrorAndAFailingOneToCheckOnFail()
        {
            Harness module = new Harness("", "Interactive Debug=High");

            module.Run(op =>
            {
                op.TestCondition = new ConditionResult("Point", 1, 0, 10, true);
                op.SetError(new Exception("bad"));
                Assert.False(op.AbortRequested);
                op.UpdateStatus(false);
                Assert.False(op.AbortRequested);
                return op.Status;
            });

            // Under High debug, SetError and UpdateStatus(false) each add a report line and leave
            // AbortRequested false; the output holds no prompt for the passing point.
            Assert.Equal("Performing Operation 1\nTestOperation has an error: bad\nTestOperation is failing.\nTestOperation: Fail\n", module.Output.ToString().Replace(Environment.NewLine, "\n"));
        }
    }

    public class ServiceTests
    {
        [Fact]
        public void ProgressReachesTheSequenceServiceCappedAt100()
        {
            Harness module = new Harness("");

            // Two steps make each increment 50%, and the third increment is capped at 100.
            module.Run(op => { op.SetProgressBarStepsForPercentage(2, 150); op.IncrementProgress(); op.IncrementProgress(); op.IncrementProgress(); return PrimaryOutcome.Pass; });

            // Only the lines from the progress report are compared.
            Assert.Equal(new[] { "Progress: 50%", "Progress: 100%", "Progress: 100%" }, module.Output.ToString().Split(Environment.NewLine).Where(line => line.StartsWith("Progress")));
        }

        [Fact]
        public void RunInfoServiceKeepsTheFieldPath()
        {
            // With no root set, paths start at "/Results".
            RunInfoService runInfo = new RunInfoService(null);

            Assert.Equal("/Results/A", runInfo.Push("A"));
            runInfo.Push("B");
            // With true, the pushed value becomes an index on the last element, and popping
            // removes just the index.
            Assert.Equal("/Results/A/B[3]", runInfo.Push("3", true));
            Assert.Equal("/Results/A/B", runInfo.Pop());
            // A relative root goes under /Results, and the pushed elements stay on top of it.
            runInfo.RootFieldPath = "Run";
            Assert.Equal("/Results/Run/A/B", runInfo.CurrentFieldPath);
            runInfo.Pop();
            runInfo.Pop();
            // Popping past the root stays at the root.
            Assert.Equal("/Results/Run", runInfo.Pop());
            // A relative path goes under the root; of an absolute one only the last element is
            // kept.
            runInfo.CurrentFieldPath = "X";
            Assert.Equal("/Results/Run/X", runInfo.CurrentFieldPath);
            runInfo.CurrentFieldPath = "/Elsewhere/Y";
            Assert.Equal("/Results/Run/Y", runInfo.CurrentFieldPath);
            // With false, a full path is taken as given.
            Assert.Equal("/Results/Run/Z", runInfo.Push("/Results/Run/Z", false));
            runInfo = new RunInfoService(null);
            runInfo.Push("A");
            runInfo.Pop();
            runInfo.RootFieldPath = "Run";
            // A root set after every push is popped gives just the root.
            Assert.Equal("/Results/Run", runInfo.CurrentFieldPath);
        }

        [Fact]
        public void ARootCanBeSetAfterStartSequence()
        {
            Harness module = new Harness("");

            // An absolute root is used as given.
            module.RunInfoService.RootFieldPath = "/Results/Station";
            Assert.Equal("/Results/Station", module.RunInfoService.CurrentFieldPath);
            module.RunInfoService.Push("A");
            module.RunInfoService.RootFieldPath = "/Results/Other";
            Assert.Equal("/Results/Other/A", module.RunInfoService.CurrentFieldPath);
            // StartSequence drops the pushed elements but keeps the root.
            module.StartSequence();
            Assert.Equal("/Results/Other", module.RunInfoService.CurrentFieldPath);
        }

        [Fact]
        public void SubModuleServiceFindsDriversByNameAndDisposesThem()
        {
            MemoryStream driver = new MemoryStream();
            TestSubModuleService service = new TestSubModuleService(new Dictionary<string, object> { { "Meter", driver } });

            Assert.Same(driver, service.GetSubmodule("Meter"));
            // An unknown name throws unless the last argument is false, which gives null.
            Assert.Equal("SubModuleService could not find a match for Nothing.", Assert.Throws<Exception>(() => service.GetSubmodule("Nothing")).Message);
            Assert.Null(service.GetSubmodule(null, "Nothing", false));
            service.Dispose();
            // Disposing the service disposes its drivers, and a disposed MemoryStream can no
            // longer read.
            Assert.False(driver.CanRead);
        }

        [Fact]
        public void DutInfoComesFromTheServiceOrIsNoDut()
        {
            Harness module = new Harness("");
            List<object> seen = new List<object>();

            // With no DutInfoService in the container, both values read "no dut", and the graphing
            // service falls back to DoNothingGraphingService.
            module.Run(op => { seen.Add(op.DUTSerialNumber() + " " + op.DUTModel()); seen.Add(op.GraphingService.GetType()); return PrimaryOutcome.Pass; });
            // Adding the service to the module's container lets the next run report its serial
            // number and model.
            module.Add(new DutInfoService("SN1", "M1"));
            module.Run(op => { seen.Add(op.DUTSerialNumber() + " " + op.DUTModel()); return PrimaryOutcome.Pass; });

            Assert.Equal(new object[] { "no dut no dut", typeof(DoNothingGraphingService), "SN1 M1" }, seen);
        }

        [Fact]
        public void ModuleLogsReachTheLoggingServiceWhilePerformRuns()
        {
            Harness module = new Harness("", "LogVerbosity=Minimal");

            // At Minimal, the operation's logger line shows but the LOW line does not, and an
            // error logged after the run never reaches this module's output.
            module.Run(op => { op.GetLogger()("minimal line"); LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.LOW, "low line"); return PrimaryOutcome.Pass; });
            LoggingUtils.logErrorMessage("After", "the run");

            Assert.Equal("Performing Operation 1\nminimal line\nTestOperation: Pass\n", module.Output.ToString().Replace(Environment.NewLine, "\n"));
        }
    }
}
