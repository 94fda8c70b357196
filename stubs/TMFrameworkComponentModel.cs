// Replacement of the test executive framework's component model (Agilent.TMFramework.ComponentModel)
// that src/ was written against and that is not available here: only the members src/ uses.
namespace Agilent.TMFramework.ComponentModel
{
    public enum PrimaryOutcome
    {
        Undefined,
        SequenceAbort,
        SoftwareAbort,
        Fail,
        Cancel,
        Uncertain,
        Pass,
        Skip,
        Warn,
        Aborted
    }

    /// <summary>
    /// The life-cycle state of a measurement module; TmComponentState names the states.
    /// </summary>
    public enum TmState
    {
    }

    public static class TmComponentState
    {
        public const TmState Created = (TmState)0;
        public const TmState Running = (TmState)300;
        public const TmState Disposed = (TmState)1000;
    }

    public enum PausePointKind
    {
    }

    public interface IPauseService
    {
        /// <summary>
        /// Lets the executive pause the caller; throws when the run is to abort.
        /// </summary>
        void Check(object caller);
    }
}
