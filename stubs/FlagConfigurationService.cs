// Stand-in for the test executive's configuration service (the executive is not here): the
// executive's flags, given as Name=Value texts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;

namespace Executive
{
    [DesignerCategory("Code")]
    public class FlagConfigurationService : Component, IConfigurationService
    {
        private Dictionary<string, string> mFlags = new Dictionary<string, string>();

        /// <param name="flags">Texts of the form Name=Value; the name may hold spaces.</param>
        public FlagConfigurationService(params string[] flags)
        {
            foreach (string flag in flags)
            {
                int equals = flag.IndexOf('=');
                if (equals < 1)
                    throw new ArgumentException(String.Format("'{0}' is not Name=Value.", flag));

                mFlags[flag.Substring(0, equals)] = flag.Substring(equals + 1);
            }
        }

        public string[] FlagNames
        {
            get { return new List<string>(mFlags.Keys).ToArray(); }
        }

        public string GetFlag(string name)
        {
            string value;
            mFlags.TryGetValue(name, out value);
            return value;
        }

        public void GetFlag(string name, out object value)
        {
            value = GetFlag(name);
        }
    }
}
