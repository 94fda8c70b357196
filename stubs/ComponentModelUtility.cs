// Replacement of the test developer's utility classes (Agilent.TMDeveloper.ComponentModel.Utility)
// that src/ was written against and that are not available here: the devices a module declares, and
// the result field locators. Only the members src/ uses, written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
    /// <summary>
    /// Declares the property it stands on as a device the module needs, under its acquisition name.
    /// EnabledProperty, when set, names a bool property of the module that enables the device.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResourceAttribute : Attribute
    {
        public ResourceAttribute(string acquisitionName)
        {
            AcquisitionName = acquisitionName;
        }

        public string AcquisitionName { get; private set; }

        public string EnabledProperty { get; set; }
    }

    public class ResourceDescriptor
    {
        private ResourceAttribute mResource;

        internal ResourceDescriptor(ResourceAttribute resource)
        {
            mResource = resource;
        }

        public string AcquisitionName
        {
            get { return mResource.AcquisitionName; }
        }

        /// <summary>
        /// True unless the module's enabling property reads false.
        /// </summary>
        public bool IsEnabled(object component)
        {
            if (mResource.EnabledProperty == null)
                return true;

            return (bool)component.GetType().GetProperty(mResource.EnabledProperty).GetValue(component, null);
        }
    }

    public static class ResourceAnalyzer
    {
        /// <summary>
        /// The devices declared on the component's properties.
        /// </summary>
        public static List<ResourceDescriptor> GetResources(object component)
        {
            List<ResourceDescriptor> resources = new List<ResourceDescriptor>();

            foreach (PropertyInfo property in component.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ResourceAttribute resource = property.GetCustomAttribute<ResourceAttribute>();

                if (resource != null)
                    resources.Add(new ResourceDescriptor(resource));
            }

            return resources;
        }
    }

    /// <summary>
    /// Result field locators: absolute ones start with the separator below LocatorRoot; an index
    /// is appended to its field in brackets, e.g. "/Results/A/B[3]".
    /// </summary>
    public static class LocatorManipulator
    {
        public const char LocatorSeparator = '/';

        public static readonly string LocatorRoot = "/Results";

        public static string CombineLocators(string first, string second)
        {
            return first.TrimEnd(LocatorSeparator) + LocatorSeparator + second.TrimStart(LocatorSeparator);
        }

        public static string CombineIndex(string locator, string index)
        {
            return locator.TrimEnd(LocatorSeparator) + "[" + index + "]";
        }

        public static bool IsRelativeLocator(string locator)
        {
            return !locator.StartsWith(LocatorSeparator.ToString());
        }

        /// <summary>
        /// The last field of the locator.
        /// </summary>
        public static string GetFinalValue(string locator)
        {
            string trimmed = locator.TrimEnd(LocatorSeparator);

            return trimmed.Substring(trimmed.LastIndexOf(LocatorSeparator) + 1);
        }

        /// <summary>
        /// The locator without its last index, or else without its last field; empty when nothing is left.
        /// </summary>
        public static string RemoveLast(string locator)
        {
            string trimmed = locator.TrimEnd(LocatorSeparator);

            if (trimmed.EndsWith("]") && trimmed.LastIndexOf('[') > trimmed.LastIndexOf(LocatorSeparator))
                return trimmed.Substring(0, trimmed.LastIndexOf('['));

            int last = trimmed.LastIndexOf(LocatorSeparator);

            return last > 0 ? trimmed.Substring(0, last) : String.Empty;
        }
    }
}
