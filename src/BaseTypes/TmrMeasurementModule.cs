using System;
using System.Collections.Generic;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.ModuleCommon;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Gondor.Base;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.CalTest.Common.BaseTypes
{
    /// <summary>
    /// Base class for CalTest measurement modules
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public abstract class TmrMeasurementModule : MeasurementModule
    {
        private IProgressBarInfo mProgressBarInfo;
        private CalTestAlgorithmAttribute mCalTestAttribute;
        private PrimaryOutcome mStatus;
        private ConditionResult mTestCondition;

        private Dictionary<string, List<double>> mOriginalCalArrays = new Dictionary<string, List<double>>();
        private Dictionary<string, List<double>> mModifiedCalArrays = new Dictionary<string, List<double>>();
        private List<string> mAlreadyCommittedArrays = new List<string>();
        protected bool mHasAborted = false;
        private IGrapher mGraphingService = null;
        private bool mReturnImmediatelyUponFailure = false;
        private bool mIsHouseStdConnectedToSA = true;
        private bool mRestoreOriginalDataOnAbortOrFail = true;

        public TmrMeasurementModule(System.ComponentModel.IContainer container)
            : base(container)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            // Set Operation Name and OperationNumber from CalTestAlgorithm Attribute
            object[] customAttributes = this.GetType().GetCustomAttributes(typeof(CalTestAlgorithmAttribute), true);
            if (customAttributes.Length > 0)
            {
                // Should only have one
                CalTestAlgorithmAttribute algAttr = (CalTestAlgorithmAttribute)customAttributes[0];
                mCalTestAttribute = algAttr;
            }
        }

        /// <summary>
        /// Constructor for object initializer syntax
        /// </summary>
        public TmrMeasurementModule()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Main classes must overide this method to place thier 
        /// execution code
        /// </summary>
        /// <returns></returns>
        public abstract PrimaryOutcome UserRun(object[] passParameters);

        /// <summary>
        /// Writes the cal array to the DUT.
        /// </summary>
        protected abstract void WriteCalArray(string calArrayName, List<double> array);

        /// <summary>
        /// Reads the cal array from the DUT.
        /// </summary>
        protected abstract List<double> GetCalArray(string calArrayName);

        /// <summary>
        /// Sets the size of the cal array in the DUT.
        /// </summary>
        protected abstract void SetCalArraySize(string calArrayName, int size);

        /// <summary>
        /// Gets the size of the cal array in the DUT.
        /// </summary>
        protected abstract int GetCalArraySize(string calArrayName);

        /// <summary>
        /// Stores the cal arrays in persistent memory.
        /// </summary>
        protected abstract void PersistCalArrays();

        /// <summary>
        /// Causes the cal arrays to be reflected in the instrument.
        /// </summary>
        protected abstract void ApplyCalArrays();

        public PrimaryOutcome Run(object[] passParameters)
        {
            TransitionTo(TmComponentState.Running);

            return UserRun(passParameters);
        }


        protected IProgressBarInfo ProgressBarInfo
        {
            get
            {
                // The service is looked up once and cached. If the lookup returns null, the next
                // line throws NullReferenceException.
                if (mProgressBarInfo == null)
                {
                    IRunInfoService service
                            = (IRunInfoService)GetService(typeof(IRunInfoService));
                    mProgressBarInfo = service.ProgressBarInfo;
                }

                return mProgressBarInfo;
            }
        }


        protected IResultsService ResultsService
        {
            get
            {
                // Not cached: the service is looked up again on every access, including several
                // times within one published point.
                return (IResultsService)GetService(typeof(IResultsService));
            }
        }


        public IGrapher GraphingService
        {
            get
            {
                if (mGraphingService == null)
                {
                    mGraphingService = (IGrapher)GetService(typeof(IGrapher));
                    // When no IGrapher is registered, a stub that does nothing is used, so callers
                    // can graph without checking for null.
                    if (mGraphingService == null)
                        mGraphingService = new DoNothingGraphingService();
                }

                return mGraphingService;
            }
        }

        #region Public properties

        /// <summary>
        /// A name string to uniquely identified this adjustment.
        /// </summary>
        /// <remarks>
        /// This property is expected by the calling harness.
        /// </remarks>
        [System.ComponentModel.Browsable(false)]
        public string OperationName
        {
            get { return mCalTestAttribute.OperationName; }
        }

        /// <summary>
        /// A number to uniquely identified this adjustment.
        /// </summary>
        /// <remarks>
        /// This property is expected by the calling harness.
        /// </remarks>
        [System.ComponentModel.Browsable(false)]
        public virtual int OperationNumber
        {
            get { return mCalTestAttribute.OperationNumber; }
        }

        /// <summary>
        /// If the adjustment fails or encounters an error, then this exception
        /// can be filled with details pertaining to the cause for the 
        /// failure/error.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [Obsolete("Being replaced with use of the 'TestCondition' class")]
        public Exception Error
        {
            get { return mError; }
            protected set { mError = value; }
        }

        System.Exception mError = null;

        /// <summary>
        /// Use this property to determine the status of the measurement module. 
        /// </summary>
        /// <remarks>
        /// This property is expected by the calling harness.
        /// </remarks>
        [System.ComponentModel.Browsable(false)]
        public PrimaryOutcome Status
        {
            get
            {
                return mStatus;
            }
            set
            {
                mStatus = value;
            }
        }

        /// <summary>
        /// Condition applies to pass and failing
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ConditionResult TestCondition
        {
            get { return mTestCondition; }
            set { mTestCondition = value; }
        }

        /// <summary>
        /// The caller should set this true if UserRun is to return as soon as it
        /// has a failure.  The More expansive return is a list of failure messages.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool ReturnImmediatelyUponFailure
        {
            get { return mReturnImmediatelyUponFailure; }
            set { mReturnImmediatelyUponFailure = value; }
        }

        /// <summary>
        /// for a low-voltage, high accuracy standard, there can
        /// sometimes be an issue with the current required to drive
        /// a coax connection to the inputs of the SA.  This property
        /// tells whether the house standards are going to be
        /// connected to the SA by coax.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsHouseStdConnectedToSA
        {
            get
            {
                return mIsHouseStdConnectedToSA;
            }
            set
            {
                mIsHouseStdConnectedToSA = value;
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Use this property to determine if an abort was requested
        /// </summary>
        protected bool AbortRequested
        {
            // Once an abort is seen the result sticks: every later read returns true and sets the
            // status back to Aborted, without asking the pause service again.
            get
            {
                if (!mHasAborted)
                {
                    try
                    {
                        // An abort shows up as an exception from PauseService.Check. Any exception
                        // is taken as an abort.
                        PauseService.Check(this);
                        return false;
                    }
                    catch
                    {
                        mHasAborted = true;
                        // Setting the status to Aborted means ShouldCalArraysBeStored sends
                        // cleanup down the restore path.
                        mStatus = PrimaryOutcome.Aborted;
                        return true;
                    }
                }
                else
                {
                    mStatus = PrimaryOutcome.Aborted;
                    return true;
                }
            }
        }

        #endregion

        /// <summary>
        /// During cleanup the framework writes the cal arrays if a pass occured
        /// otherwise the cal arrays are not written.  Then after the cal arrays are
        /// written, the instruments are populated.
        /// </summary>
        protected override void UserCleanup()
        {
            // Order matters. The arrays are written to the DUT first, then persisted, then
            // applied, so the persisted and applied state matches what was just written.
            bool shouldCalArraysBeStored = ShouldCalArraysBeStored();

            if (shouldCalArraysBeStored)
            {
                CommitModifiedArraysToDut();
            }
            else
            {
                // Only arrays in the original cache are rewritten. Arrays removed by
                // CommitModifiedArrayToDut or by clearing the cache keep whatever was last written
                // to them.
                CommitOriginalArraysToDut();
            }

            PersistCalArrays();

            ApplyCalArrays();
            
            // Clears the sticky abort and the array caches so that a later run of this module
            // polls the pause service again and starts from the arrays as they are now.
            mHasAborted = false;
            mOriginalCalArrays.Clear();
            mModifiedCalArrays.Clear();
            mAlreadyCommittedArrays.Clear();
            
            base.UserCleanup();
        }

        /// <summary>
        /// Determines whether the modified cal arrays are written at cleanup
        /// or the original cal arrays are restored instead.
        /// </summary>
        protected virtual bool ShouldCalArraysBeStored()
        {
            // Any status other than Pass or Warn (Fail, Aborted or anything else) still stores the
            // modified arrays when RestoreOriginalDataOnAbortOrFail is false.
            bool shouldCalArraysBeStored = true;

            switch (Status)
            {
                case PrimaryOutcome.Pass: // There may be special passes
                case PrimaryOutcome.Warn:
                    shouldCalArraysBeStored = true;
                    break;
                default:
                    if (RestoreOriginalDataOnAbortOrFail)
                    {
                        LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.All, "*******    Writing original arrays because the adjustment failed.  *******");
                        shouldCalArraysBeStored = false;
                    }
                    break;
            }

            return shouldCalArraysBeStored;
        }

        // Non-static implementation of methods in the ICalArrayAccessService
        #region Methods used for non-static implementation of methods in the ICalArrayAccessService

        protected void UpdateFrequencyIndexedResult(string arrayName, double frequency_MHz, double value, string valueUnits)
        {
            // Default limits of +infinity and -infinity put no bound on the value.
            UpdateFrequencyIndexedResult(arrayName, frequency_MHz, value, valueUnits, Double.PositiveInfinity, Double.NegativeInfinity);
        }

        protected void UpdateIndexedResult(string arrayName, int calArrayIndex, double value, string valueUnits)
        {
            UpdateIndexedResult(arrayName, calArrayIndex, value, valueUnits,Double.PositiveInfinity,Double.NegativeInfinity);
        }

        protected virtual void UpdateIndexedResult(string arrayName, int calArrayIndex, double value, string valueUnits, double uL, double lL)
        {
              ResultsService.Open(this, "CalPoint", "TestPoint");

              //results
              ResultsService.AddValue(this, "ArrayName", arrayName, new PropertyKindAttribute(PropertyKinds.ContextInformation));
              ResultsService.AddValue(this, "Index", calArrayIndex, new PropertyKindAttribute(PropertyKinds.ContextInformation));
              ResultsService.AddValue(this, "Datum", value, new PropertyKindAttribute(PropertyKinds.Measured), new UnitsAttribute(valueUnits));

              //Limits
              ResultsService.Open(this, "Limit", "Limit");
              ResultsService.AddValue(this, "UL", uL, valueUnits);
              ResultsService.AddValue(this, "LL", lL, valueUnits);

              ResultsService.Publish(this);
              // The second Publish is needed for the upper and lower limits to appear when the
              // test runs through a "run" operation.
              ResultsService.Publish(this); // I don't know why, but without this 2nd call you don't see the Uppper and lower limit values when the test is run via a "run" operation.
        }

        protected virtual void UpdateFrequencyIndexedResult(string arrayName, double frequency_MHz, double value, string valueUnits, double uL, double lL)
        {
              ResultsService.Open(this, "CalPoint", "TestPoint");

              //Results
              ResultsService.AddValue(this, "ArrayName", arrayName, new PropertyKindAttribute(PropertyKinds.ContextInformation));
              ResultsService.AddValue(this, "Frequency", frequency_MHz, new PropertyKindAttribute(PropertyKinds.ContextInformation), new UnitsAttribute("MHz"));
              ResultsService.AddValue(this, "Datum", value, new PropertyKindAttribute(PropertyKinds.Measured), new UnitsAttribute(valueUnits));

              //Limits
              ResultsService.Open(this, "Limit", "Limit");
              ResultsService.AddValue(this, "UL", uL, valueUnits);
              ResultsService.AddValue(this, "LL", lL, valueUnits);

          
              ResultsService.Publish(this);
              ResultsService.Publish(this); //see comment in the overloaded version of this method
        }

        protected virtual void UpdateTestResult(string condition, double value, string valueUnits, double uL, double lL)
        {
            //Regex to split out the condition and its units.  this is the form: xxxxxxx(units)
            string regularExp = @"(\(.*\)\Z)";

            ResultsService.Open(this, "TestPoint", "TestPoint");

          
            //Results...For each condition field parse the field and units
              string[] condList = condition.Split(';'); 

              for (int i = 0; i < condList.Length; i++)
              {
                  System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(condList[i], regularExp);

                  if (m.Success) //ex xxxxxxxx(units)
                  {
                      string key = condList[i].Substring(0, m.Index);
                      // Drops the first and last characters, which are the parentheses, leaving
                      // only the units text.
                      string units = m.Value.Substring(1, m.Value.Length - 2); //take the ()'s out.
                      ResultsService.AddValue(this, "CondField" + i, key, new PropertyKindAttribute(PropertyKinds.ContextInformation), new UnitsAttribute(units));

                  }
                  else //ex xxxxx
                  {
                      ResultsService.AddValue(this, "CondField" + i, condList[i], new PropertyKindAttribute(PropertyKinds.ContextInformation));
                  }

              }

              //Now the datum...
              ResultsService.AddValue(this, "Datum", value,new PropertyKindAttribute(PropertyKinds.Measured), new UnitsAttribute(valueUnits));

              //Limits
              ResultsService.Open(this, "Limit", "Limit");
              ResultsService.AddValue(this, "UL", uL, valueUnits);
              ResultsService.AddValue(this, "LL", lL, valueUnits);

              ResultsService.Publish(this);
              ResultsService.Publish(this); // see comment in the overloaded version of this method

        }

        protected void UpdateStatus(bool passStatus)
        {
            // Fail is sticky: once any step fails, a later passing step can't bring the status
            // back to Pass.
            if (passStatus && Status != PrimaryOutcome.Fail)
                Status = PrimaryOutcome.Pass;
            else
                Status = PrimaryOutcome.Fail;
        }

        protected void SetProgressBarTotalSteps(int numSteps)
        {
            SetProgressBarStepsForPercentage(numSteps, 100);
        }

        /// <summary>
        /// Set progreses bar with custom label. 
        /// </summary>
        /// <param name="numSteps"></param>
        /// <param name="status">custom status.</param>
        /// <param name="percentage"></param>
        protected void SetProgressBarStepsForPercentage(int numSteps, string status, int percentage)
        {
            // The percentage is capped at 100. Values below that are passed through unchanged.
            ProgressBarInfo.SetIncrements(numSteps, status, false, Math.Min(100, percentage));
        }

        /// <summary>
        /// Default progress bar status will be "Aligning"
        /// </summary>
        /// <param name="numSteps"></param>
        /// <param name="percentage"></param>
        protected void SetProgressBarStepsForPercentage(int numSteps, int percentage)
        {
            ProgressBarInfo.SetIncrements(numSteps, "Aligning", false, Math.Min(100, percentage));
        }

        /// <summary>
        /// increment progress bar.  don't forget to SetProgressBarTotalSteps... 
        /// method only increments 1 step.  
        /// </summary>
        protected void IncrementProgress()
        {
            ProgressBarInfo.Step();
        }

        /// <summary>
        /// update status line msg and increment progress bar at the same time.  
        /// don't forget to SetProgressBarTotalSteps...
        /// method only increments 1 step.
        /// </summary>
        protected void IncrementProgress(string msg)
        {
            ProgressBarInfo.Step(msg);
        }

        /// <summary>
        /// Logging fcn this module.  Most easily passed to driver UD P33xx
        /// </summary>
        /// <returns>Logging method</returns>
        public Action<string> GetLogger()
        {
            // The returned delegate logs every message at Minimal verbosity.
            return s => LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Minimal, s);
        }

        /// <summary>
        /// returns dut service if available
        /// </summary>
        /// <param name="dutInfo">out param to fill with dut service or null</param>
        /// <returns>true only if dut service was retrieved</returns>
        protected bool TryGetDUT(out IDUTInfoService dutInfo)
        {
            try
            {
                dutInfo = (IDUTInfoService)GetService(typeof(IDUTInfoService));
                return dutInfo != null;
            }
            catch
            {
                dutInfo = null;
                return false;

            }
        }

        /// <summary>
        /// returns serial number of pg, should not be null.
        /// </summary>
        /// <returns>serial number of pg</returns>
        public string DUTSerialNumber()
        {
            IDUTInfoService dutInfo;
            if (TryGetDUT(out dutInfo))
                return dutInfo.SerialNumber;
            else
                return "no dut";
        }

        /// <summary>
        /// returns model number of pg, or "no dut" if the dut service is not available.
        /// </summary>
        /// <returns></returns>
        public string DUTModel()
        {
            IDUTInfoService dutInfo;
            if (TryGetDUT(out dutInfo))
                return dutInfo.ModelNumber;
            else
                return "no dut";
        }

        #endregion // Methods used for non-static implement of methods in the ICalArrayAccessService

        #region Methods used for non-static implementation of ICalArrayAccessService

        /// <summary>
        /// Reads a cal array (while making a cache of the data in the array)
        /// Later writes the data in the cache (only if the cal test passes) to persistent memory
        /// </summary>
        /// <param name="calArrayName"></param>
        protected virtual List<double> GetCalArrayForReadWrite(string calArrayName)
        {
            // Each call re-reads the DUT. The first read of a name caches the returned list as the
            // working copy and a separate element copy as the original. Later reads replace only
            // the working copy, so the original stays the data seen at the first read.
            List<double> calData = GetCalArray(calArrayName);

            if (!mModifiedCalArrays.ContainsKey(calArrayName))
            {
                mModifiedCalArrays.Add(calArrayName, calData);

                // The copy must be a new list: the working list is handed back to the caller and
                // edited in place, and sharing it would make the restore write the edited values.
                List<double> calDataCopy = new List<double>(calData.ToArray());

                mOriginalCalArrays.Add(calArrayName, calDataCopy);

                // Re-opening an array that was already committed makes it pending again, so
                // cleanup writes it once more.
                if (mAlreadyCommittedArrays.Contains(calArrayName))
                    mAlreadyCommittedArrays.Remove(calArrayName);
            }
            else // if the array was already read, but the measurement driver then persisted it, this call should update the contents of modifed cal data.
            {
                // The original is left alone here, so a fail or abort still restores the data from
                // before the first read, not this re-read.
                mModifiedCalArrays[calArrayName] = calData;
            }

            return calData;
        }

        /// <summary>
        /// Reads the cal array.  No pre-caching is done for later writing to persisten memory.
        /// </summary>
        /// <param name="calArrayName"></param>
        /// <returns></returns>
        protected virtual List<double> GetCalArrayForRead(string calArrayName)
        {
            return GetCalArray(calArrayName);
        }

        /// <summary>
        /// Writes a cal array (that has been staged for writing (or, in other words, that has been modified))
        /// to the persistent memory.
        /// </summary>
        /// <param name="calArrayName"></param>
        protected virtual void WriteModifiedArrayToDut(string calArrayName)
        {
            if (mModifiedCalArrays.ContainsKey(calArrayName))
            {

                // The size is set only when it differs, so a longer or shorter list resizes the
                // DUT array before it is written.
                if (GetCalArraySize(calArrayName) != mModifiedCalArrays[calArrayName].Count)
                {
                    SetCalArraySize(calArrayName, mModifiedCalArrays[calArrayName].Count);
                }

                WriteCalArray(calArrayName, mModifiedCalArrays[calArrayName]);

                // Marking the array as committed stops CommitModifiedArraysToDut from writing it a
                // second time at cleanup. The caches are kept, so a later fail can still restore
                // the original.
                if (!mAlreadyCommittedArrays.Contains(calArrayName))
                    mAlreadyCommittedArrays.Add(calArrayName);
            }
            else
            {
                // Thrown for names never read through GetCalArrayForReadWrite, or for names
                // dropped from the cache by CommitModifiedArrayToDut or by clearing the cache.
                throw new Exception(String.Format("Can't write '{0}' array because it was not read with write permissions or has already been stored and needs to be re-opened.", calArrayName));
            }
        }

        #endregion

        // Methods to control behavior of arrays after test is completed.
        #region Methods to control behavior of arrays after test is completed
        /// <summary>
        /// Flag that determines whether the original arrays are restored
        /// in the event that the measuremnet module fails or aborts.
        /// </summary>
        public virtual bool RestoreOriginalDataOnAbortOrFail
        {
            get
            {
                return mRestoreOriginalDataOnAbortOrFail;
            }
            set
            {
                mRestoreOriginalDataOnAbortOrFail = value;
            }
        }

        /// <summary>
        /// Called when a measurement module is going to write the contents
        /// of the cached modified cal arrays to the persistent memory.
        /// </summary>
        protected virtual void CommitModifiedArraysToDut()
        {
            // Arrays already written by WriteModifiedArrayToDut or CommitModifiedArrayToDut are
            // skipped.
            foreach (string arrayName in mModifiedCalArrays.Keys)
            {
                if (!mAlreadyCommittedArrays.Contains(arrayName))
                {
                    if (GetCalArraySize(arrayName) != mModifiedCalArrays[arrayName].Count)
                    {
                        SetCalArraySize(arrayName, mModifiedCalArrays[arrayName].Count);
                    }

                    WriteCalArray(arrayName, mModifiedCalArrays[arrayName]);

                    mAlreadyCommittedArrays.Add(arrayName);
                }
            }
        }

        /// <summary>
        /// Called when a measuremnt module is not going (or is no longer going, because
        /// it previously staged them for writing) to write any of its changes to
        /// the persistent memory.
        /// </summary>
        protected virtual void CommitOriginalArraysToDut()
        {
            // Writes every cached original even if it was never changed or committed, which undoes
            // the earlier per-array writes.
            foreach (string arrayName in mOriginalCalArrays.Keys)
            {
                if (GetCalArraySize(arrayName) != mOriginalCalArrays[arrayName].Count)
                {
                    SetCalArraySize(arrayName, mOriginalCalArrays[arrayName].Count);
                }

                WriteCalArray(arrayName, mOriginalCalArrays[arrayName]);
            }
        }

        /// <summary>
        /// Writes (a single) modified cal array to persistent memory.  Only works 
        /// when the value of argument 'passStatus' is true.  
        /// </summary>
        /// <param name="passStatus"></param>
        /// <param name="calArrayName"></param>
        protected virtual void CommitModifiedArrayToDut(bool passStatus, string calArrayName)
        {
            if (passStatus)
            {
                if (mModifiedCalArrays.ContainsKey(calArrayName))
                {
                    if (GetCalArraySize(calArrayName) != mModifiedCalArrays[calArrayName].Count)
                    {
                        SetCalArraySize(calArrayName, mModifiedCalArrays[calArrayName].Count);
                    }

                    WriteCalArray(calArrayName, mModifiedCalArrays[calArrayName]);
                    // Both caches lose this entry, so a later fail or abort can't restore it. It
                    // can only be written again after another GetCalArrayForReadWrite call.
                    mModifiedCalArrays.Remove(calArrayName);
                    mOriginalCalArrays.Remove(calArrayName);

                    if (!mAlreadyCommittedArrays.Contains(calArrayName))
                        mAlreadyCommittedArrays.Add(calArrayName);
                }
                else
                {
                    throw new Exception(
                        String.Format(
            "Can't write '{0}' array because it was not read with write permissions or has already been stored and needs to be re-opened.", calArrayName));
                }
            }
            else
            {
                // No exception is thrown on a false passStatus. The caches stay, so cleanup still
                // decides between the modified and the original data.
                LoggingUtils.logErrorMessage("WriteModifiedArraysToDut", "Didn't write arrays because the adjustment will fail.");
            }
        }

        /// <summary>
        /// Call this method when the measurement module has previously staged
        /// some cal arrays for writing (and knows it no longer needs to write them, because
        /// it is going to accomplish the writings by its own method (writing them
        /// to the DUT by itself)).
        /// </summary>
        /// <param name="passStatus">Cached cal arrays will be cleared w/o ever writing them to the persistent memory only if this argument is 'true'</param>
        protected virtual void CommitPreviouslyWrittenArraysByClearingArrayCache(bool passStatus)
        {
            // After clearing, cleanup has nothing to commit or restore for these arrays. A false
            // passStatus keeps them, so a fail still restores the originals.
            if (passStatus)
            {
                mModifiedCalArrays.Clear();
                mOriginalCalArrays.Clear();
            }
        }

        #endregion Methods to control behavior of arrays after test is completed

        /// <summary>
        /// Call this method if your measurement module needs to sleep.  The method
        /// keeps checking whether the required sleep time has been reached and,
        /// on each repetition, whether an abort needs to occur.  In this way
        /// the measurement module will be more responsive to user input that requests
        /// an aboort.
        /// </summary>
        /// <param name="time_ms">Time to sleep.  Units are milliseconds.</param>
        /// <param name="abort"></param>
        protected void Sleep(int time_ms, out bool abort)
        {
            long startTick = System.DateTime.Now.Ticks;
            long currentTick = 0;

            try
            {
                abort = false;
                // This is a busy-wait that polls AbortRequested on every pass and returns early,
                // with abort set, when an abort is seen.
                while (currentTick < time_ms && !abort && !(abort = AbortRequested))
                {
                    // Elapsed ticks divided by the ticks per millisecond give elapsed milliseconds.
                    // A time_ms of 0 or less skips the loop.
                    currentTick = (System.DateTime.Now.Ticks - startTick) / TimeSpan.TicksPerMillisecond;
                }
            }

            catch
            {
                // An exception sets abort to true, as an abort seen through AbortRequested does.
                abort = true;
            }
        }
    }

    public class DoNothingGraphingService : IGrapher, IXYCurveProperties, IGraphHostProperites, IXYGraphProperties
    {

        #region IGrapher Members

        public void CloseGraphHoster(string graphHostName)
        {


        }

        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData)
        {

        }

        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData, bool yDataLimitViolation)
        {


        }

        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, bool suppressGraphUpdate, double xData, double yData)
        {


        }

        public void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, bool suppressGraphUpdate, double xData, double yData, bool yDataLimitViolation)
        {


        }

        public void CloseAllGraphs()
        {


        }

        public void CloseGraph(IXYGraphProperties graphProperties)
        {


        }

        public void CreateGraph(IXYGraphProperties graphProperties)
        {


        }

        public IXYCurveProperties GetCurveProperties()
        {

            // Returns itself for the curve, graph and host properties, so the values that come
            // back are this object's fixed defaults.
            return this;
        }

        public IGraphHostProperites GetGraphHostProperties()
        {

            return this;
        }

        public IXYGraphProperties GetGraphProperties()
        {

            return this;
        }

        public void PlotCurveOnGraph(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties)
        {


        }

        public void SaveAllGraphsToFiles(bool AddHyperlinkToLog)
        {


        }

        public void SaveGraphToFile(IXYGraphProperties graphProperties, bool AddHyperlinkToLog)
        {


        }

        public void SetGraphHostProperties(IGraphHostProperites graphHostProperties)
        {


        }
        #endregion

        public int GraphColumnsPerPage
        {
            get
                {
                return 1;
                }
            set
            {
                
            }
        }

        public int GraphRowsPerPage
        {
            get
            {
                return 1;
            }
            set
            {
                
            }
        }

        public string GraphStatus { get; set; }

        public string EnvConditions { get; set; }

        public bool GraphStatusVisible { get; set; }

        public bool AddTimestampFileNameSuffix
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public AxisType AxisType
        {
            get
            {
                return AxisType.Linear;
            }
            set
            {
                
            }
        }

        public AxisType YAxisType
        {
            get
            {
                return AxisType.Linear;
            }
            set
            {

            }
        }

        public AxisType XAxisType
        {
            get
            {
                return AxisType.Linear;
            }
            set
            {

            }
        }

        public string FileName
        {
            get
            {
                return "";
            }
            set
            {
                
            }
        }

        public string FolderPath
        {
            get
            {
                return "";
            }
            set
            {
                
            }
        }

        public GraphType GraphType
        {
            get
            {
                return GraphType.XYGraph;
            }
            set
            {
                
            }
        }

        public System.Drawing.Imaging.ImageFormat ImageFileFormat
        {
            get
            {
                return System.Drawing.Imaging.ImageFormat.Bmp;
            }
            set
            {
                
            }
        }

        public LedgendPosition LedgendPosition
        {
            get
            {
                return LedgendPosition.Bottom;
            }
            set
            {

            }
        }

        public string Name
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        public string Title
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        public string XAxisLabel
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        public double XAxisMax
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }

        public bool XAxisMaxAutoScale
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public double XAxisMin
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }

        public bool XAxisMinAutoScale
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public string YAxisLabel
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        public double YAxisMax
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }

        public bool YAxisMaxAutoScale
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public double YAxisMin
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }

        public bool YAxisMinAutoScale
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        #region IGraphHostProperites Members

        private string mNote;
        public string Note
        {
            get
            {
                return mNote;
            }
            set
            {
                mNote = value;
            }
        }

        private string mSubtitle;
        public string Subtitle
        {
            get
            {
                return mSubtitle;
            }
            set
            {
                mSubtitle = value;
            }
        }

        private bool mCurveColorAutoMode = false;
        public bool CurveColorAutoMode
        {
            get
            {
                return mCurveColorAutoMode;
            }
            set
            {
                // The setter always stores false, whatever value is passed.
                mCurveColorAutoMode = false;
            }
        }

        private bool mSymbolTypeAutoMode = false;
        public bool SymbolTypeAutoMode
        {
            get
            {
                return mSymbolTypeAutoMode;
            }
            set
            {

                mSymbolTypeAutoMode = value;
            }
        }

        public CurveColor FirstAutoColor
        {
            get
            {
                return CurveColor.Black;
            }
            set
            {
                
            }
        }

        public SymbolType FirstAutoSymbol
        {
            get
            {
                return SymbolType.Circle;
            }
            set
            {
                
            }
        }

        #endregion

        #region IXYCurveProperties Members

        public System.Drawing.Color Color
        {
            get
            {
                return System.Drawing.Color.Black;
            }
            set
            {
            }
        }

        public bool IsLineVisible
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        public string Label
        {
            get
            {
                return "";
            }
            set
            {
                
            }
        }

        public SymbolType SymbolType
        {
            get
            {
                return SymbolType.None;
            }
            set
            {
                
            }
        }

        public double[] XData
        {
            get
            {
                // A new array is returned on each read, so changes made through it are lost.
                return new double[] { 0 };
            }
            set
            {
                
            }
        }

        public double[] YData
        {
            get
            {
                return new double[] { 0 };
            }
            set
            {
                
            }
        }

        private System.Drawing.Color mYDataLimitViolationColor = System.Drawing.Color.Red;
        public System.Drawing.Color YDataLimitViolationColor
        {
            get
            {
                return mYDataLimitViolationColor;
            }
            set
            {
                mYDataLimitViolationColor = value;
            }
        }

        private bool[] mYDataLimitViolations = null;
        public bool[] YDataLimitViolations
        {
            get
            {
                return mYDataLimitViolations;
            }
            set
            {
                mYDataLimitViolations = value;
            }
        }

        public LineType LineType
        {
            get
            {
                return LineType.Dash;
            }
            set
            {
                
            }
        }

        #endregion

        #region IGraphHostProperites Members

        public string SaveGraphByName
        {
            get
            {
                return "";
            }
            set
            {
                
            }
        }

        public bool SaveGraph
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        public bool DynamicGraphPropertyUpdate
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        #endregion

        public bool LegendVisible
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public DateTime GraphDateTimeStamp
        {
            get
            {
                // Always returns the current time. The setter does nothing.
                return DateTime.Now;
            }
            set
            {

            }
        }
    }

}
namespace Agilent.CalTest.Common.CommonTypes
{
    using Agilent.Apa.MfgTools.MfgUtils;
    using Agilent.Etms.MeasurementDrivers.Interfaces;

    /// <summary>
    /// Reads a named analog-bus value from the instrument, using the averages, period and delay
    /// given at construction.
    /// </summary>
    public class AbusMeas : Meas
    {
        public AbusMeas(ISourceAdjustment instrument, string measName, double meas, int measDelay_ms, int measPeriod_ms, int measNumAverages) :
            base(measName, meas, measDelay_ms, measNumAverages)
        {
            mInstrument = instrument;
            mMeasPeriod_ms = measPeriod_ms;
        }

        public AbusMeas(AbusMeas origAbusMeas) :
            base(origAbusMeas.MeasName, origAbusMeas.MeasValue, origAbusMeas.MeasDelay_ms, origAbusMeas.MeasNumAverages)
        {
            // The copy shares the same instrument reference as the source object.
            this.mInstrument = origAbusMeas.mInstrument;
            this.mMeasPeriod_ms = origAbusMeas.mMeasPeriod_ms;
        }

        public override bool SetupMeas()
        {
            // Always returns false and does no setup.
            return false;
        }

        public override double MakeMeas()
        {
            // The read result is also stored in MeasValue, so a later read of MeasValue sees the
            // latest measurement.
            double retVal = mInstrument.ReadAbus(MeasName, MeasNumAverages, MeasPeriodMsec, MeasDelay_ms);

            //MeasValue-ABUS measured data
            MeasValue = retVal;

            return retVal; 
        }

        /// <summary>
        /// Does nothing here. A subclass may override it.
        /// </summary>
        public virtual void calAbus(int numAverages, int period)
        {
        }

        public virtual void zeroAbus()
        {
        }

        public virtual int MeasPeriodMsec
        {
            get
            {
                return mMeasPeriod_ms;
            }
            set
            {
                mMeasPeriod_ms = value;
            }
        }

        private ISourceAdjustment mInstrument;
        private int mMeasPeriod_ms;
    }
}
