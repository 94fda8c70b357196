// Replacement of the calibration module framework (Agilent.CalTest.ModuleCommon) that src/ was written
// against and that is not available here: the module base class that a test executive loads, and the
// service interfaces the executive hands to it. Only the members src/ uses, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Agilent.CalTest.ModuleCommon
{
    public delegate void OperationStateDelegate(int operationID);

    public enum CalTestStatusEnum
    {
        Pass,
        Fail,
        Abort,
        Cancel,
        Skip,
        PASS = Pass,
        FAIL = Fail
    }

    /// <summary>
    /// Marks a measurement module class as the operation of that number and name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CalTestAlgorithmAttribute : Attribute
    {
        public CalTestAlgorithmAttribute(int operationNumber, string operationName)
        {
            OperationNumber = operationNumber;
            OperationName = operationName;
        }

        public int OperationNumber { get; private set; }

        public string OperationName { get; private set; }
    }

    /// <summary>
    /// A calibration module: a container of the executive's services and of its operations. The
    /// operations are the classes of the derived module's assembly marked with
    /// CalTestAlgorithmAttribute.
    /// </summary>
    public abstract class CalTestModule : Container, IDisposable
    {
        public abstract event OperationStateDelegate OperationStarted;
        public abstract event OperationStateDelegate OperationComplete;

        public abstract Dictionary<string, List<string>> ExpectedFlagsAndValues { get; }

        public abstract CalTestStatusEnum Perform(int operationID, object[] vars);

        public abstract List<string> GetOperationDevices(int operationID);

        protected abstract bool FilterOperations(CalTestAlgorithmAttribute info, Type t);

        public virtual void StartSequence()
        {
        }

        public virtual List<int> GetOperationsIDs()
        {
            return new List<int>(Operations().Keys);
        }

        /// <summary>
        /// Creates a new instance of the operation, with this module as its container.
        /// </summary>
        public virtual object GetCalTestAlgorithm(int operationID)
        {
            Type type;
            if (!Operations().TryGetValue(operationID, out type))
                throw new ArgumentException(String.Format("No operation {0} in {1}.", operationID, GetType().Name));

            return Activator.CreateInstance(type, new object[] { this });
        }

        public new virtual void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// The first component of the asked type, so the services and modules added here find each other.
        /// </summary>
        protected override object GetService(Type service)
        {
            // Components itself asks for the filter service.
            if (service == typeof(ContainerFilterService))
                return base.GetService(service);

            foreach (IComponent component in Components)
            {
                if (service.IsInstanceOfType(component))
                    return component;
            }

            return base.GetService(service);
        }

        private Dictionary<int, Type> Operations()
        {
            Dictionary<int, Type> operations = new Dictionary<int, Type>();

            foreach (Type type in GetType().Assembly.GetTypes())
            {
                CalTestAlgorithmAttribute info = type.GetCustomAttribute<CalTestAlgorithmAttribute>();

                if (info != null && !type.IsAbstract && !FilterOperations(info, type))
                    operations[info.OperationNumber] = type;
            }

            return operations;
        }
    }

    /// <summary>
    /// The executive's flags, by name.
    /// </summary>
    public interface IConfigurationService
    {
        string[] FlagNames { get; }

        /// <summary>
        /// The flag's text, or null when it is not set.
        /// </summary>
        string GetFlag(string name);

        void GetFlag(string name, out object value);
    }

    public interface ISequenceService
    {
        bool AbortRequested { get; set; }

        void CheckOnFail(object module);

        void CheckOnError(object module, Exception error);

        /// <summary>
        /// Shows the text with up to five buttons (empty ones are not shown) and returns the
        /// number of the chosen button, from 1.
        /// </summary>
        int PopupDialogBox(string text, string button1, string button2, string button3, string button4, string button5);

        void SetPercentComplete(object requestor, short percent);
    }

    public interface ILoggingService
    {
        void WriteLog(string text);
    }

    public struct ConditionStruct
    {
        public ConditionStruct(object value, string units)
        {
            Value = value;
            Units = units;
        }

        public object Value;
        public string Units;
    }

    public interface IStatusService
    {
        void UpdateCalTestStatus(object module, CalTestStatusEnum status);

        void UpdateConditionStatus(object module, Dictionary<string, ConditionStruct> conditions, double datum, string units, double upper, double lower, CalTestStatusEnum status);
    }

    public interface IDUTInfoService
    {
        string SerialNumber { get; }

        string ModelNumber { get; }
    }
}
