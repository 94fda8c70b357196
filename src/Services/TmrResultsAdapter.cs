using Agilent.Apa.MfgTools.MfgUtils;
using Agilent.CalTest.Common.BaseTypes;
using Agilent.CalTest.Common.CommonTypes;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;

namespace Agilent.CalTest.Common.Services
{
    /// <summary>
    /// An abstract class that represents the TMR results of a TMR test
    /// </summary>
    public abstract class TmrResultsAdapter : ResultsAdapter
    {
        #region Constructors

        public TmrResultsAdapter(IStatusService status)
        {
            mStatus = status;
            mModule = null; 
        }

        #endregion

        #region Fields

        /// <summary>
        /// Derived adapters report results through this status service.
        /// </summary>
        protected IStatusService mStatus;

        #region Results Adapter

        // A reference to the current module requesting results
        private TmrMeasurementModule mModule;

        #endregion

        #endregion

        #region Properties

        public TmrMeasurementModule Module
        {
            get
            {
                return mModule;
            }
            set
            {
                mModule = value;
            }
        }

        #endregion
    }
}
