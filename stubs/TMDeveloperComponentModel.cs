// Replacement of the test developer's component model (Agilent.TMDeveloper.ComponentModel) that src/
// was written against and that is not available here: the measurement module life cycle and the
// service interfaces a module uses. Only the members src/ uses, written from its callers.
using System;
using System.ComponentModel;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel
{
    /// <summary>
    /// A measurement run by the executive: Assemble, Setup, Run (in the derived class), Cleanup,
    /// Clear, Dispose. It reaches the executive's services through its container.
    /// </summary>
    public abstract class MeasurementModule : Component
    {
        private const TmState Assembled = (TmState)100;
        private const TmState SetUp = (TmState)200;
        // No pause check is made in this state, so cleanup runs through to the end after an abort.
        private const TmState CleaningUp = (TmState)800;
        private const TmState CleanedUp = (TmState)850;
        private const TmState Cleared = (TmState)900;

        private TmState mState = TmComponentState.Created;

        protected MeasurementModule()
        {
        }

        protected MeasurementModule(IContainer container)
        {
            container.Add(this);
        }

        public TmState State
        {
            get { return mState; }
        }

        protected void TransitionTo(TmState state)
        {
            mState = state;
        }

        protected IPauseService PauseService
        {
            get { return (IPauseService)GetService(typeof(IPauseService)); }
        }

        public void Assemble()
        {
            TransitionTo(Assembled);
        }

        public void Setup()
        {
            TransitionTo(SetUp);
        }

        public void Cleanup()
        {
            TransitionTo(CleaningUp);
            UserCleanup();
            TransitionTo(CleanedUp);
        }

        public void Clear()
        {
            TransitionTo(Cleared);
        }

        protected virtual void UserCleanup()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            TransitionTo(TmComponentState.Disposed);
        }
    }

    public enum PropertyKinds
    {
        ContextInformation,
        Measured
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PropertyKindAttribute : Attribute
    {
        public PropertyKindAttribute(PropertyKinds kind)
        {
            Kind = kind;
        }

        public PropertyKinds Kind { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class UnitsAttribute : Attribute
    {
        public UnitsAttribute(string units)
        {
            Units = units;
        }

        public string Units { get; private set; }
    }

    /// <summary>
    /// Results are written as nested fields: Open starts one, AddValue adds a value to it, Publish closes it.
    /// </summary>
    public interface IResultsService
    {
        void Open(object requestor, string name, string kind, params Attribute[] attributes);

        void AddValue(object requestor, string name, object value, params Attribute[] attributes);

        void AddValue(object requestor, string name, object value, string units);

        void Publish(object requestor);
    }

    public enum ProgressClear
    {
    }

    public interface IProgressBarInfo
    {
        void SetIncrements(int absoluteSize, string statusString, bool autoTimer, int relativeSize);

        void Step();

        void Step(string statusString);
    }

    /// <summary>
    /// The run's progress and the path of the result field being written.
    /// </summary>
    public interface IRunInfoService
    {
        IProgressBarInfo ProgressBarInfo { get; }

        string CurrentFieldPath { get; }

        string Push(string value);

        string Pop();
    }

    /// <summary>
    /// Hands a module its instrument drivers by name.
    /// </summary>
    public interface ISubmoduleService
    {
        object GetSubmodule(object requestor, string moduleName);
    }

    public interface IEquipmentService
    {
    }
}
