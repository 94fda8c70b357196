/*
 * Runs measurement modules as numbered operations inside a larger test sequence. It caches one
 * measurement module per operation ID and copies each configuration flag onto the module property
 * of the same name through reflection. Perform drives each module through Assemble, results Open,
 * Setup and Run, then updates status, publishes, cleans up, clears and disposes the module. Around
 * each operation it raises OperationStarted and OperationComplete. The pause, run-info and
 * sub-module services are added to the container once, and for the length of each Perform a trace
 * listener sends Trace output to the logging service.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using eTM = Agilent.TMFramework.ComponentModel;
using Dev = Agilent.TMDeveloper.ComponentModel;
using Drivers = Agilent.CalTest.MeasurementDrivers;
using MfgDL = Agilent.Apa.MfgTools.MfgUtils.LoggingUtils;
using ASVerbosity = Agilent.Apa.MfgTools.MfgUtils.LogVerbosityEnum;

namespace Agilent.CalTest.Common.BaseTypes
{
    using CalTest = Agilent.CalTest.ModuleCommon;

    [DesignerCategory("Code")]
    public abstract class TmrCalTestModule : CalTest.CalTestModule
    {
        /// <summary>
        /// Perform raises both events directly around each operation; the On... helpers below raise
        /// them too.
        /// </summary>
        public override event CalTest.OperationStateDelegate OperationStarted;
        public override event CalTest.OperationStateDelegate OperationComplete;

#region Protected Members

        /// <summary>
        /// Each subclass supplies this service; AddTmrServicesToContainer adds it to the container
        /// together with the pause and run-info services.
        /// </summary>
        protected abstract Common.Services.SubModuleService SubModuleService { get; }

        /// <summary>
        /// Cached measurement modules, keyed by operation ID. Entries stay after Perform disposes a
        /// module, and GetCalTestAlgorithm replaces any entry whose state is Disposed.
        /// </summary>
        protected Dictionary<int, TmrMeasurementModule> mAlgorithms = new Dictionary<int, TmrMeasurementModule>();

        private CalTest.IConfigurationService mConfigurationService = null;
        private Common.Services.PauseService mPauseService = null;
        private Common.Services.RunInfoService mRunInfoService = null;
        private CalTest.ILoggingService mLoggingService = null;
        private TraceListener mLoggingListener = null;
        /// <summary>
        /// Set once the services have been added, so that Perform and StartSequence do not add them
        /// a second time.
        /// </summary>
        protected bool mTmrServicesAdded = false;
        /// <summary>
        /// Default adapter; the ResultsAdapters getter puts it back into the list on every access.
        /// </summary>
        private Common.Services.TmrResultsAdapter mResultsAdapter = null;
        private List<Common.Services.TmrResultsAdapter> mResultsAdapters = null;
        private Dev.IResultsService mResultsService = null;

        private Dictionary<string, List<string>> mExpectedFlagsAndValues = null;
        #endregion

        #region Protected Methods

        protected virtual void OnOperationStarted(int operationID)
        {
            // Copying to a local means that a handler removed between the null check and the call
            // cannot cause a null reference.
            CalTest.OperationStateDelegate temp = OperationStarted;

            if (temp != null)
            {
                temp(operationID);
            }
        }

        protected virtual void OnOperationComplete(int operationID)
        {
            CalTest.OperationStateDelegate temp = OperationComplete;

            if (temp != null)
            {
                temp(operationID);
            }
        }

        #endregion

        #region Protected Properties

        protected virtual CalTest.IConfigurationService ConfigurationService
        {
            get
            {
                // The service is looked up on first access and cached; if the lookup gives null,
                // it is tried again on the next access.
                if (mConfigurationService == null)
                    mConfigurationService = (CalTest.IConfigurationService)GetService(typeof(CalTest.IConfigurationService));

                return mConfigurationService;
            }
        }

        protected virtual Common.Services.PauseService PauseService
        {
            get
            {
                // Built from the sequence and configuration services found at the time of first
                // access; the same instance is later added to the container and disposed in
                // Dispose.
                if (mPauseService == null)
                    mPauseService = new Common.Services.PauseService((CalTest.ISequenceService)GetService(typeof(CalTest.ISequenceService)),
                                                                      (CalTest.IConfigurationService)GetService(typeof(CalTest.IConfigurationService)));

                return mPauseService;
            }
        }

        protected Common.Services.RunInfoService RunInfoService
        {
            get
            {
                if (mRunInfoService == null)
                    mRunInfoService = new Common.Services.RunInfoService((CalTest.ISequenceService)GetService(typeof(CalTest.ISequenceService)));

                return mRunInfoService;
            }
        }

        protected CalTest.ILoggingService LoggingService
        {
            get
            {
                if (mLoggingService == null)
                    mLoggingService = (CalTest.ILoggingService)GetService(typeof(CalTest.ILoggingService));

                return mLoggingService;
            }
        }

        protected virtual List<Common.Services.TmrResultsAdapter> ResultsAdapters
        {
            get
            {
                // On every access the default record adapter is put into the list if it is
                // missing. The Contains check keeps it to one entry, however many times the getter
                // runs.
                if (mResultsAdapters == null)
                    mResultsAdapters = new List<Common.Services.TmrResultsAdapter>();

                if (mResultsAdapter == null)
                    mResultsAdapter = new Common.Services.RecordResultsAdapter((CalTest.IStatusService)GetService(typeof(CalTest.IStatusService)));

                if (!mResultsAdapters.Contains(mResultsAdapter))
                    mResultsAdapters.Add(mResultsAdapter);

                return mResultsAdapters;
            }
        }

        protected virtual Dev.IResultsService ResultsService
        {
            get
            {
                // The manager is built on first access and gets each adapter once, checked by
                // IndexOf, before it is added to the container. Adapters added to ResultsAdapters
                // after this point are not copied into it.
                if (mResultsService == null)
                {
                    mResultsService = new Dev.Services.Runtime.ResultsManager();

                    foreach (Common.Services.TmrResultsAdapter adapter in ResultsAdapters)
                    {
                        if (((Dev.Services.Runtime.ResultsManager)mResultsService).Adapters.IndexOf(adapter) < 0)
                            ((Dev.Services.Runtime.ResultsManager)mResultsService).Adapters.Add(adapter);
                    }

                    Add((IComponent)mResultsService);
                }

                return mResultsService;
            }
        }

#endregion

        #region Public Properties

        public override Dictionary<string, List<string>> ExpectedFlagsAndValues
        {
            get
            {
                // Created empty on first access; callers fill it through the reference that is
                // returned.
                if (mExpectedFlagsAndValues == null)
                {
                    mExpectedFlagsAndValues = new Dictionary<string, List<string>>();
                }

                return mExpectedFlagsAndValues;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false whatever the attribute or type.
        /// </summary>
        protected override bool FilterOperations(CalTest.CalTestAlgorithmAttribute info, System.Type t)
        {
            return false;
        }

        public override object GetCalTestAlgorithm(int operationID)
        {
            // On the first call for an ID, the module comes from the base class. After Perform has
            // disposed it, the next call gets a fresh one, so a module is never reused once
            // disposed.
            if (!mAlgorithms.ContainsKey(operationID))
                mAlgorithms.Add(operationID, (TmrMeasurementModule)base.GetCalTestAlgorithm(operationID));
            else if (mAlgorithms[operationID].State == eTM.TmComponentState.Disposed)
                mAlgorithms[operationID] = (TmrMeasurementModule)base.GetCalTestAlgorithm(operationID);

            TmrMeasurementModule algorithm = mAlgorithms[operationID];

            // Flags are copied on every call, so a change in configuration reaches the cached
            // module the next time. For example, a flag "Count" with value "5" and an int property
            // Count would end up as 5.
            foreach (string flag in ConfigurationService.FlagNames)
            {
                // Any exception while finding, converting or setting one property is swallowed, so
                // the remaining flags are still applied. This covers, for example, a null flag
                // value failing at ToString or a failed parse.
                try
                {
                    PropertyInfo property = algorithm.GetType().GetProperty(flag);

                    if (property != null)
                    {
                        object objectFlag;
                        ConfigurationService.GetFlag(flag, out objectFlag);

                        //If the property is an enumeration, it is written as a fully qualified name, so we need to parse it back
                        //into an instance of the enumeration
                        if (typeof(System.Enum).IsAssignableFrom(property.PropertyType))
                        {
                            // Parse ignores case. This branch must come before the IConvertible
                            // one, because enum types also implement IConvertible and
                            // Convert.ChangeType cannot turn a string into an enum.
                            property.SetValue(algorithm, Enum.Parse(property.PropertyType, objectFlag.ToString(), true), null);
                        }
                        else if (typeof(IConvertible).IsAssignableFrom(property.PropertyType))
                        {
                            //Types which are IConvertible we don't need to do anything special for (type exists in .NET)
                            property.SetValue(algorithm, Convert.ChangeType(objectFlag.ToString(), property.PropertyType, CultureInfo.CurrentCulture), null);
                        }
                        else if (property.PropertyType.IsAssignableFrom(objectFlag.GetType()))
                        {
                            // Used when the flag object already has a type the property accepts;
                            // the object is set as it is, with no conversion.
                            property.SetValue(algorithm, objectFlag, null);
                        }
                        else
                        {
                            // The property keeps its current value; only an error message is
                            // logged.
                            MfgDL.logErrorMessage("GetOperationDevices", string.Format("{0} is of a type " +
                                "that can't be parsed from a string into an instance of that type", property.Name));
                        }
                    }

                    //If the readwrite property is the only constructor it will throw an exception, we catch the exception
                    //and don't need to do anything
                }
                catch { }
            }

            return algorithm;
        }

        public override List<string> GetOperationDevices(int operationID)
        {
            // Flags are copied onto the module before its resources are read, so whether each
            // resource is enabled is judged against the module as configured.
            TmrMeasurementModule algorithm = (TmrMeasurementModule)GetCalTestAlgorithm(operationID);
            List<Dev.Utility.ResourceDescriptor> resources = Dev.Utility.ResourceAnalyzer.GetResources(algorithm);
            List<String> algorithmDevices = new List<string>();

            foreach (Dev.Utility.ResourceDescriptor resource in resources)
            {
                if (resource.IsEnabled(algorithm))
                    algorithmDevices.Add(resource.AcquisitionName);
            }

            return algorithmDevices;
        }

        /// <summary>
        /// Overridding method to sort operations to run in the order exepcted.  This is to ensure cancellations
        /// don't occur (as an example) before measurements are even made.
        /// </summary>
        /// <returns>List of ints representing the operations in order.</returns>
        public override List<int> GetOperationsIDs()
        {
            // Sorts the base list in place, in ascending order: IDs 3, 1, 2 come back as 1, 2, 3.
            List<int> ops = base.GetOperationsIDs();
            ops.Sort();
            return ops;
        }

        public override CalTest.CalTestStatusEnum Perform(int operationID, object[] vars)
        {
            LoggingService.WriteLog(String.Format("Performing Operation {0}\n", operationID));

            // Stays Fail if anything throws before the inner try, because the outer catch does not
            // change it.
            CalTest.CalTestStatusEnum status = CalTest.CalTestStatusEnum.Fail;
            // These two flags record how far the run got, so the finally block publishes and
            // cleans up only what was actually started.
            bool measurementAssembled = false;
            bool runStarted = false;

            try
            {
                //Check for TMR Services every time we run since we are dependent upon the presence of the ConfigurationService
                //and the presence of one of them (the ConfigurationService) is not guaranteeed
                if (!mTmrServicesAdded)
                {
                    AddTmrServicesToContainer();
                }

                //The ILoggingService is added directly to the Container by the Designer so we don't need to initialize
                //it here.
                mLoggingListener = new Common.Services.LoggerTraceListener(LoggingService, ConfigurationService);
                Trace.Listeners.Add(mLoggingListener);

                // Fetching the module here also copies the current flags onto it.
                TmrMeasurementModule algorithm = (TmrMeasurementModule)GetCalTestAlgorithm(operationID);

                //Initialize progress bar info before running any operation
                RunInfoService.InitializeProgressBarInfo();

                // Each adapter is pointed at this module before results are opened for it.
                foreach (Common.Services.TmrResultsAdapter adapter in ResultsAdapters)
                {
                    adapter.Module = algorithm;
                }
                
                if (OperationStarted != null)
                    OperationStarted(operationID);

                try
                {
                    //Setup the Measurement Core
                    algorithm.Assemble();
                    // Set only after Assemble returns, so Cleanup is skipped if Assemble throws.
                    measurementAssembled = true;

                    //Write the Header to the mfg logfile
                    WriteLogfileHeader(algorithm);

                    //Open the ResultsService
                    ResultsService.Open(algorithm, algorithm.OperationName.Replace("/", "|"), "Measurement", null);
                    // Set only once Open has returned, so Publish never runs on results that were
                    // not opened. Open is given the operation name with each "/" replaced by "|",
                    // so "A/B" becomes "A|B".
                    runStarted = true;

                    algorithm.Setup();

                    //Run the measurement module
                    status = ConvertStatus(algorithm.Run(vars));
                }
                catch (Exception ex)
                {
                    // Any exception from Assemble through Run becomes Abort, and the module is
                    // marked SoftwareAbort; ConvertStatus maps that outcome to Abort as well.
                    String errm = String.Format(
                            "Operation {0} aborted. Exception Details:", operationID);

                    LogException(ex, errm);

                    status = CalTest.CalTestStatusEnum.Abort;
                    algorithm.Status = eTM.PrimaryOutcome.SoftwareAbort;
                }
                finally
                {
                    // The status update, publish, cleanup and Clear share one try, so a failure in
                    // any one of them skips the rest of that group but still lets the footer,
                    // Dispose and OperationComplete run.
                    try
                    {
                        ((CalTest.IStatusService)GetService(typeof(CalTest.IStatusService))).UpdateCalTestStatus(algorithm, status);

                        // Publish runs only if Open succeeded.
                        if (runStarted)
                            ResultsService.Publish(algorithm);

                        // Cleanup is skipped when Assemble failed or when the module is still in
                        // the Created state.
                        if (measurementAssembled && algorithm.State != eTM.TmComponentState.Created)
                            algorithm.Cleanup();

                        algorithm.Clear();
                    }
                    catch (Exception e)
                    {
                        // Logs the message chain, and the stack trace of the innermost exception.
                        RecursivelyLogInnerExceptions(e);
                    }

                    // The footer gets the final status, including Abort from the inner catch.
                    WriteLogfileFooter(algorithm, status);
                    // The module is disposed after each run; the cache entry is replaced on the
                    // next GetCalTestAlgorithm call.
                    algorithm.Dispose();

                    if (OperationComplete != null)
                        OperationComplete(operationID);
                }
            }
            catch (Exception ex)
            {
                // Reached when the service setup, the listener, fetching the module or anything in
                // the finally block above throws. It logs the error, and status keeps whatever
                // value it had reached by then.
                String errm = String.Format("Operation {0} could not be run. " +
                    "Exeption Details:", operationID);

                LogException(ex, errm);
            }
            finally
            {
                // Runs on every path, so the listener never outlives this operation.
                Trace.Listeners.Remove(mLoggingListener);
            }

            return status;
        }

        /// <summary>
        /// Writes the caller's heading first, then the chain of exception messages.
        /// </summary>
        protected static void LogException(Exception ex, String errm)
        {

            MfgDL.WriteTextBasedOnVerbosity(ASVerbosity.mltInfoExtreme, errm);
            RecursivelyLogInnerExceptions(ex);
        }

        /// <summary>
        /// Writes each message down the InnerException chain, with the stack trace of the innermost
        /// one only. For A wrapping B, the output is A's message, "Inner Exception:", B's message,
        /// then B's stack trace.
        /// </summary>
        protected static void RecursivelyLogInnerExceptions(Exception ex)
        {
            MfgDL.WriteTextBasedOnVerbosity(ASVerbosity.mltInfoExtreme, ex.Message);

            if (ex.InnerException != null)
            {
                MfgDL.WriteTextBasedOnVerbosity(ASVerbosity.mltInfoExtreme, "Inner Exception:");

                RecursivelyLogInnerExceptions(ex.InnerException);
            }
            else
            {
                MfgDL.WriteTextBasedOnVerbosity(ASVerbosity.mltInfoExtreme, ex.StackTrace);
            }
        }

        /// <summary>
        /// Undefined counts as Abort and Uncertain as Cancel; any outcome not listed becomes Fail.
        /// </summary>
        protected CalTest.CalTestStatusEnum ConvertStatus(eTM.PrimaryOutcome outcome)
        {
            CalTest.CalTestStatusEnum calTestStatus = CalTest.CalTestStatusEnum.Fail;

            switch (outcome)
            {
                case eTM.PrimaryOutcome.Undefined:
                case eTM.PrimaryOutcome.SequenceAbort:
                case eTM.PrimaryOutcome.SoftwareAbort:
                    {
                        calTestStatus = CalTest.CalTestStatusEnum.Abort;
                        break;
                    }
                case eTM.PrimaryOutcome.Fail:
                    {
                        calTestStatus = CalTest.CalTestStatusEnum.Fail;
                        break;
                    }
                case eTM.PrimaryOutcome.Cancel:
                case eTM.PrimaryOutcome.Uncertain:
                    {
                        calTestStatus = CalTest.CalTestStatusEnum.Cancel;
                        break;
                    }
                case eTM.PrimaryOutcome.Pass:
                    {
                        calTestStatus = CalTest.CalTestStatusEnum.Pass;
                        break;
                    }
                case eTM.PrimaryOutcome.Skip:
                    {
                        calTestStatus = CalTest.CalTestStatusEnum.Skip;
                        break;
                    }
                default:
                    {
                        calTestStatus = CalTest.CalTestStatusEnum.Fail;
                        break;
                    }
            }

            return calTestStatus;
        }

        /// <summary>
        /// Adds the pause, sub-module and run-info services once. The getters create the pause and
        /// run-info instances, which are then cached, so these are the same objects Dispose later
        /// releases.
        /// </summary>
        protected virtual void AddTmrServicesToContainer()
        {
            if (!mTmrServicesAdded)
            {
                Add(PauseService);
                Add(SubModuleService);
                Add(RunInfoService);

                mTmrServicesAdded = true;
            }
        }

        /// <summary>
        /// Runs base disposal first, then disposes every cached module. The pause and run-info
        /// services are disposed only if they were ever created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            
            foreach(TmrMeasurementModule algo in mAlgorithms.Values)
                algo.Dispose();

            if(mPauseService != null)
                mPauseService.Dispose();

            if(mRunInfoService != null)
                mRunInfoService.Dispose();
        }

        /// <summary>
        /// This implementation of logging is a stop gap and will be removed in the future.
        /// </summary>
        public virtual void WriteLogfileHeader(TmrMeasurementModule measurement)
        {
	    }

	    /// <summary>
        /// This implementation of logging is a stop gap and will be removed in the future.
        /// </summary>
	    public virtual void WriteLogfileFooter(TmrMeasurementModule measurement, CalTest.CalTestStatusEnum outcome)
        {
        }

        /// <summary>
        /// Makes sure the services are in the container when a sequence starts, and resets the
        /// current field path to the root for the new sequence.
        /// </summary>
        public override void StartSequence()
        {
            base.StartSequence();

            AddTmrServicesToContainer();

            RunInfoService.CurrentFieldPath = RunInfoService.RootFieldPath;
        }

        #endregion

    }
}
