using System;
using System.Collections.Generic;
using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

namespace Agilent.CalTest.Common.Services
{
    /// <summary>
    /// A ResultsAdapter used for TMR Record results
    /// </summary>
    public class RecordResultsAdapter : TmrResultsAdapter
    {
        #region Constructors

        public RecordResultsAdapter(IStatusService status)
            : base(status)
        {
        }

        #endregion

        #region Fields

        private Boolean mTestPointStarted = false;
        private Double mDatum = 0;
        private Double mUpperLimit = Double.PositiveInfinity;
        private Double mLowerLimit = Double.NegativeInfinity;
        private String mDatumUnits = "";

        #endregion

        #region Methods

        public override void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath)
        {
            base.ResultsStarted(resultsManager, resultsFieldPath);

            // Each TestPoint starts with infinite limits, so a test point with no Limit field
            // always passes.
            if (resultsManager.CurrentField.IsKind("TestPoint"))
            {
                mTestPointStarted = true;

                // Reset the limits and datum
                mDatum = 0;
                mUpperLimit = Double.PositiveInfinity;
                mLowerLimit = Double.NegativeInfinity;
                mDatumUnits = "";
            }
        }

        public override void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
        {
            
            // The child enumerator is reset so the foreach loops below start from the first child.
            resultsField.ChildFields.Reset();

            //
            // To simulate the old behavior, the results are published when the closing TestPoint 
            // tag is read for a Record test.  We check for the end of the TestPoint tag since the
            // file format is always "open record/close test condition" as specified in the Cal Test
            // File Format Specification.
            //
            if (resultsField.IsTestPoint)
            {
                // Write Datum, Upper, Lower, Status as in CalTest C++ with key-value pairs of Datum data flags

                // Create conditions list for TestPoint
                Dictionary<string, ConditionStruct> conditions = new Dictionary<string,ConditionStruct>();
                
                foreach (ResultField field in resultsField.ChildFields)
	            {
                    if (field.Parametric == Parametric.Parameter)
                    {
                        // A repeated parameter name makes Dictionary.Add throw.
                        conditions.Add(field.Name, new ConditionStruct(field.Value, field.Units));                        
                    }
                    else // Field is a datum
                    {
                        // If there are several datum fields, the last one wins.
                        mDatum = Convert.ToDouble(field.Value);
                        mDatumUnits = field.Units;
                    }                  
	            }

                // Publish all the data so it shows up in the Log file
                mStatus.UpdateConditionStatus(Module, conditions, mDatum, mDatumUnits, 
                                              mUpperLimit, mLowerLimit,
                                              ( MiscUtils.CheckLimits(mDatum, mLowerLimit,mUpperLimit) ? CalTestStatusEnum.PASS : CalTestStatusEnum.FAIL ));

                // Limit fields that arrive after this point are ignored until the next TestPoint
                // starts.
                mTestPointStarted = false;
            }
            else if (resultsField.IsKind("Limit"))
            {
                // Get Limit values
                if (mTestPointStarted)
                {
                    foreach (ResultField field in resultsField.ChildFields)
                    {
                        // Any field whose name contains a capital "U" is taken as the upper limit,
                        // and every other field as the lower limit.
                        if (field.Name.Contains("U"))
                            mUpperLimit = Convert.ToDouble(field.Value);
                        else
                            mLowerLimit = Convert.ToDouble(field.Value);
                    }
                }
            }
            
            
        }

        #endregion
    }
}
