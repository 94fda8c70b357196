/*
 * Implements the pause check that runs between measurement steps. For a measurement-module caller
 * it hands failures and errors to the sequence service. When a test condition is ready for a
 * prompt, it reads the debug flags, decides pass or fail, and may show a paused-test dialog whose
 * choice is written back onto the condition. A requested abort makes the next check throw, and
 * only the single-argument Check is implemented while the other interface members throw
 * NotSupportedException.
 */
namespace Agilent.CalTest.Common.Services
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Text;
    using Agilent.Apa.MfgTools.MfgUtils;
    using Agilent.CalTest.Common.BaseTypes;
    using Agilent.CalTest.Common.CommonTypes;
    using Agilent.CalTest.ModuleCommon;
    using Agilent.TMDeveloper.ComponentModel.Utility;
    using Agilent.TMFramework.ComponentModel;

    /// <summary>
    /// Summary description for PauseService.
    /// </summary>
    [DesignerCategory("Code")]
    public class PauseService : Component, IPauseService
    {
        // module state in which no pause check is performed
        private const TmState SkippedCheckState = (TmState)800;

        /// <summary>
        /// Both services come from the constructor and are used only by Check: the sequence service
        /// for abort state, failure and error handling and the dialog, and the configuration
        /// service for the flag strings.
        /// </summary>
        private ISequenceService mSequence = null;
        private IConfigurationService mConfiguration = null;

        /// <summary>
        /// PauseService constructor.
        /// </summary>
        /// <param name="sequence">Sequence service used for prompts and abort handling</param>
        /// <param name="configuration">Configuration service used to read the debug flags</param>
        public PauseService(ISequenceService sequence, IConfigurationService configuration)
        {
            this.mSequence = sequence;
            this.mConfiguration = configuration;
        }

        #region IPauseService Members

        /// <summary>
        /// Not supported; only Check(object) performs a pause check.
        /// </summary>
        public void BreakCheck(object caller, bool breakNow)
        {
            throw new NotSupportedException();
        }

        public void Check(object caller)
        {
            // Any other caller type, and a module in SkippedCheckState, returns with nothing done.
            if( caller is Agilent.CalTest.Common.BaseTypes.TmrMeasurementModule )
            {
                TmrMeasurementModule caltestTmr = (TmrMeasurementModule)caller;
                
                if( caltestTmr.State != SkippedCheckState )
                {
                    // Once an abort has been requested, every later check on a non-skipped module
                    // throws instead of continuing; the Abort button branch below sets this state.
                    if( !this.mSequence.AbortRequested )
                    {
                        // Failure takes priority over an error, and both take priority over the
                        // prompt; only one of the three paths runs per call.
                        if( caltestTmr.Status == Agilent.TMFramework.ComponentModel.PrimaryOutcome.Fail )
                        {
                            this.mSequence.CheckOnFail( caltestTmr );
                        }
                        else if( caltestTmr.Error != null )
                        {
                            this.mSequence.CheckOnError( caltestTmr, caltestTmr.Error );
                        }
                        else if( caltestTmr.TestCondition != null &&
                            caltestTmr.TestCondition.ReadyForPrompt )
                        {
                            StringBuilder localBuilder;
                            DiagnosticFlagsEnum diagnosticFlag;

                            string caltestOperationName = caltestTmr.OperationName;

                            // All four condition flags are cleared before any early return, so
                            // ReadyForPrompt is consumed even when no dialog appears, and the same
                            // reading is not prompted for again unless the flag is set again.
                            caltestTmr.TestCondition.RepeatCondition = false;
                            caltestTmr.TestCondition.RepeatTest = false;
                            caltestTmr.TestCondition.AbortFlag = false;
                            caltestTmr.TestCondition.ReadyForPrompt = false;


                            // set flags to bypass debugging options if not specified      
                            string debugLevel = this.mConfiguration.GetFlag("Interactive Debug");
                            // A missing flag means no interactive debugging; a value that is
                            // neither an enum member name nor a number makes Enum.Parse throw.
                            if( debugLevel == null )
                            {
                                diagnosticFlag = DiagnosticFlagsEnum.Off;
                            }
                            else
                            {
                                diagnosticFlag = (DiagnosticFlagsEnum) Enum.Parse( typeof(DiagnosticFlagsEnum), debugLevel, true );
                            }

                            string doStopOnFail = this.mConfiguration.GetFlag("StopOnFail");
                            bool stopOnFail;
                            // A missing StopOnFail means false; Convert.ToBoolean accepts only
                            // True or False in any letter case and throws on other text.
                            if( doStopOnFail == null )
                            {
                                stopOnFail = false;
                            }
                            else
                            {
                                stopOnFail = Convert.ToBoolean( doStopOnFail );
                            }

                            bool passFail = true;
                            // The comparisons are negated so that a NaN datum, which fails both of
                            // them, counts as a fail; a datum equal to either limit passes.
                            if( !(caltestTmr.TestCondition.Datum >= caltestTmr.TestCondition.Lower) ||
                                !(caltestTmr.TestCondition.Datum <= caltestTmr.TestCondition.Upper) )
                            {
                                passFail = false;
                            }

                            // Check the individual debug button flags
                            if( diagnosticFlag <= DiagnosticFlagsEnum.Low && stopOnFail == false )
                            {
                                return;
                            }

                            // Check the helper debug button flags
                            if( diagnosticFlag <= DiagnosticFlagsEnum.Low && stopOnFail != false )
                            {
                                // If we have the 'stop on fail' button enabled exit
                                // early if we have a test that passes - handle the case 
                                // where we previously checked for a failure
                                if( passFail == true )
                                {   
                                    return;
                                }
                            }



                            localBuilder = new StringBuilder();

                            string formatString;
                            string valueOutString;

                            localBuilder.Append("Test is paused...\n");
                            localBuilder.Append("-------------------------------------\n");
                            localBuilder.Append(caltestTmr.OperationNumber.ToString("d"));
                            localBuilder.Append("  ");
                            localBuilder.Append(caltestOperationName);
                            localBuilder.Append("\n");
                            localBuilder.Append(caltestTmr.TestCondition.ConditionName);
                            localBuilder.Append("\n");

                            localBuilder.Append("-------------------------------------\n");

                            localBuilder.Append("Datum: ");

                            // Precision is tried from g6 down to g1 until the text fits in 12
                            // characters: an 11-wide left-aligned field plus a space. For example,
                            // -1234567.89 gives "-1.23457E+06 " (13 characters) at g6, then
                            // "-1.2346E+06 " (12) at g5, which stops the loop; 0.5 fits on the
                            // first pass after padding.
                            int formatLength = 6;

                            do
                            {
                                formatString = "{0,-11:g" + formatLength + "} ";
                                valueOutString = String.Format(formatString, caltestTmr.TestCondition.Datum);
                                formatLength--;
                            }   while ( valueOutString.Length > 12  &&  formatLength > 0 );

                            localBuilder.Append(valueOutString);
                            localBuilder.Append("\n");

                            //Format the limits to match the datum
                            localBuilder.Append("Lower Limit: ");
                            // The limits use a 9-wide field plus a space, so the same loop stops
                            // at 10 characters; the upper limit repeats it below.
                            formatLength = 6;
                            do
                            {
                                formatString = "{0,-9:g" + formatLength + "} ";
                                valueOutString = String.Format(formatString, caltestTmr.TestCondition.Lower);
                                formatLength--;
                            }   while ( valueOutString.Length > 10  &&  formatLength > 0 );

                            localBuilder.Append(valueOutString);
                            localBuilder.Append("\n");

                            localBuilder.Append("Upper Limit: ");
                            formatLength = 6;
                            do
                            {
                                formatString = "{0,-9:g" + formatLength + "} ";
                                valueOutString = String.Format(formatString, caltestTmr.TestCondition.Upper);
                                formatLength--;
                            }   while ( valueOutString.Length > 10  &&  formatLength > 0 );

                            localBuilder.Append(valueOutString);
                            localBuilder.Append("\n");


                            if (passFail)
                            {		
                                localBuilder.Append("Test Status:  PASS\n");
                            }
                            else
                            {
                                localBuilder.Append("Test Status:  FAIL\n");
                            }

                            // The buttons are passed in the order Cont, Repeat Cond, Repeat Test,
                            // Abort, plus an empty fifth label. Return values 2, 3 and 4 each set
                            // one flag, and any other value leaves all four flags false as cleared
                            // earlier.
                            switch(this.mSequence.PopupDialogBox(localBuilder.ToString(), "Cont", "Repeat Cond", "Repeat Test", "Abort", ""))
                            {
                                case 2:
                                    caltestTmr.TestCondition.RepeatCondition = true;
                                    break;
                                case 3:
                                    caltestTmr.TestCondition.RepeatTest = true;
                                    break;
                                case 4:
                                    // Setting AbortRequested on the sequence makes the next Check
                                    // on a non-skipped module throw at the abort branch.
                                    caltestTmr.TestCondition.AbortFlag = true;
                                    this.mSequence.AbortRequested = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // This is thrown before status, error or condition are examined, so
                        // nothing is handed on once an abort is set.
                        throw new Exception( "Abort requested by user." );
                    }
                }
            }
        }

        /// <summary>
        /// Not supported, like BreakCheck.
        /// </summary>
        public bool Check(object caller, PausePointKind pointKind, bool throwException)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported; no thread registration is kept by this service.
        /// </summary>
        public void RegisterThread(Thread thread)
        {
            throw new NotSupportedException();
        }

        #endregion



        #region Component Designer generated code
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
