// Replacement of the test developer's results runtime (Agilent.TMDeveloper.ComponentModel.Services.Runtime)
// that src/ was written against and that is not available here: a results service that keeps the
// open fields and hands each started and published field to its adapters. Only the members src/ uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Whether a value field is a parameter (a condition) or a measured datum.
    /// </summary>
    public enum Parametric
    {
        Parameter,
        Datum
    }

    /// <summary>
    /// The value fields of an open field.
    /// </summary>
    public class ResultFieldCollection : List<ResultField>
    {
        /// <summary>
        /// Each enumeration of a list starts from its first field, so there is nothing to rewind.
        /// </summary>
        public void Reset()
        {
        }
    }

    /// <summary>
    /// A field of the results: either an opened field of some kind holding value fields, or a value.
    /// </summary>
    public class ResultField
    {
        private string mKind;
        private ResultFieldCollection mChildFields = new ResultFieldCollection();

        public ResultField(string name, string kind)
        {
            Name = name;
            mKind = kind;
        }

        public ResultField(string name, object value, string units, Parametric parametric)
        {
            Name = name;
            Value = value;
            Units = units;
            Parametric = parametric;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public string Units { get; private set; }

        public Parametric Parametric { get; private set; }

        public ResultFieldCollection ChildFields
        {
            get { return mChildFields; }
        }

        public bool IsKind(string kind)
        {
            return mKind == kind;
        }

        public bool IsTestPoint
        {
            get { return IsKind("TestPoint"); }
        }
    }

    /// <summary>
    /// Receives each field the results manager starts and publishes.
    /// </summary>
    public abstract class ResultsAdapter
    {
        public virtual void ResultsStarted(ResultsManager resultsManager, string resultsFieldPath)
        {
        }

        public virtual void ResultsPublished(ResultsManager resultsManager, string resultsFieldPath, ResultField resultsField)
        {
        }
    }

    /// <summary>
    /// Keeps the open fields, the innermost being CurrentField. The field paths come from the
    /// container's IRunInfoService when there is one.
    /// </summary>
    [DesignerCategory("Code")]
    public class ResultsManager : Component, IResultsService
    {
        private List<ResultsAdapter> mAdapters = new List<ResultsAdapter>();
        private List<ResultField> mOpenFields = new List<ResultField>();

        public List<ResultsAdapter> Adapters
        {
            get { return mAdapters; }
        }

        public ResultField CurrentField
        {
            get { return mOpenFields.Count > 0 ? mOpenFields[mOpenFields.Count - 1] : null; }
        }

        public void Open(object requestor, string name, string kind, params Attribute[] attributes)
        {
            mOpenFields.Add(new ResultField(name, kind));
            IRunInfoService runInfo = RunInfo;
            string path = runInfo != null ? runInfo.Push(name) : FieldPath();

            foreach (ResultsAdapter adapter in mAdapters)
                adapter.ResultsStarted(this, path);
        }

        public void AddValue(object requestor, string name, object value, params Attribute[] attributes)
        {
            Parametric parametric = Parametric.Datum;
            string units = "";

            foreach (Attribute attribute in attributes ?? new Attribute[0])
            {
                if (attribute is PropertyKindAttribute && ((PropertyKindAttribute)attribute).Kind == PropertyKinds.ContextInformation)
                    parametric = Parametric.Parameter;
                else if (attribute is UnitsAttribute)
                    units = ((UnitsAttribute)attribute).Units;
            }

            CurrentField.ChildFields.Add(new ResultField(name, value, units, parametric));
        }

        public void AddValue(object requestor, string name, object value, string units)
        {
            AddValue(requestor, name, value, new UnitsAttribute(units));
        }

        /// <summary>
        /// Closes the current field and hands it to the adapters.
        /// </summary>
        public void Publish(object requestor)
        {
            ResultField field = CurrentField;
            IRunInfoService runInfo = RunInfo;
            string path = runInfo != null ? runInfo.CurrentFieldPath : FieldPath();

            if (runInfo != null)
                runInfo.Pop();

            mOpenFields.RemoveAt(mOpenFields.Count - 1);

            foreach (ResultsAdapter adapter in mAdapters)
                adapter.ResultsPublished(this, path, field);
        }

        private IRunInfoService RunInfo
        {
            get { return (IRunInfoService)GetService(typeof(IRunInfoService)); }
        }

        private string FieldPath()
        {
            return String.Join("/", mOpenFields.ConvertAll(f => f.Name));
        }
    }
}
