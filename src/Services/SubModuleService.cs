using System;
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel;

using System.Collections.Generic;

namespace Agilent.CalTest.Common.Services
{
	/// <summary>
    /// Summary description for SubModuleService.
	/// </summary>
	[DesignerCategory("Code")]
    public abstract class SubModuleService : Component, ISubmoduleService
	{
        protected IEquipmentService mEquipmentService;
        /// <summary>
        /// Lookups by type are left to derived classes. The three-argument typed overload passes
        /// throwException as false.
        /// </summary>
        public abstract object GetSubmodule(object requestor, string moduleName, Type type, bool throwException);

        /// <summary>
        /// SubModuleService constructor.
        /// </summary>
        /// <param name="eqService">The equipment service used by the module that is consuming this service</param>
        public SubModuleService(IEquipmentService eqService)
		{
            // The driver dictionary belongs to this service, and the drivers in it are disposed
            // along with it.
            mEquipmentService = eqService;
        }

        #region ISubmoduleService Members

        // This delegation pattern (here && UUTConnectionService::GetConnection) and its specific
        // ordering is somewhat confusing and needs some review.  All this was ported from DebugXMLSubmodules.

        public object GetSubmodule(string moduleName)
        {
            return GetSubmodule(null, moduleName);
        }

        /// <summary>
        /// Gets the ConfigurationService object associated with the ServiceObject once needed.
        /// </summary>
        protected IConfigurationService ConfigurationService
        {
            // The service is looked up on every access because Site is only available after the
            // component is sited. Using it earlier throws a null reference exception.
            get
            {
                // reference at declaration time is problematic as the ServiceProvider would not be setup
                return (IConfigurationService)((IServiceProvider)this.Site).GetService(typeof(IConfigurationService));
            }
        }

        #endregion

        protected Dictionary<string, object> mDriverDictionary = new Dictionary<string, object>();

        public object GetSubmodule(object requestor, string moduleName, Boolean throwException)
        {
            object driver = null;
            // An unknown name returns null when throwException is false.
            if (!mDriverDictionary.TryGetValue(moduleName, out driver))
            {
                if (throwException)
                {
                    throw new Exception(string.Format("SubModuleService could not find a match for {0}.", moduleName));
                }
            }
            return driver;
        }

        public object GetSubmodule(object requestor, string moduleName)
        {
            return GetSubmodule(requestor, moduleName, true);
        }

        public object GetSubmodule(object requestor, string moduleName, Type type)
        {
            return GetSubmodule(requestor, moduleName, type, false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Drivers are disposed after the base class is disposed, and only when disposing is
            // true: a finalizer must not touch other managed objects.
            if (disposing)
            {
                foreach (object driver in mDriverDictionary.Values)
                {
                    if (driver is IDisposable)
                    {
                        ((IDisposable)driver).Dispose();
                    }
                }
            }

        }

    }
}
