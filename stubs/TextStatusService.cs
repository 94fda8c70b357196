// Stand-in for the test executive's status service (the executive is not here): it writes each
// operation's status and each test point to a TextWriter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Agilent.CalTest.ModuleCommon;

namespace Executive
{
    [DesignerCategory("Code")]
    public class TextStatusService : Component, IStatusService
    {
        private TextWriter mOutput;

        public TextStatusService(TextWriter output)
        {
            mOutput = output;
        }

        public void UpdateCalTestStatus(object module, CalTestStatusEnum status)
        {
            mOutput.WriteLine("{0}: {1}", module.GetType().Name, status);
        }

        public void UpdateConditionStatus(object module, Dictionary<string, ConditionStruct> conditions, double datum, string units, double upper, double lower, CalTestStatusEnum status)
        {
            List<string> texts = new List<string>();
            foreach (KeyValuePair<string, ConditionStruct> condition in conditions)
                texts.Add(String.Format("{0}={1} {2}", condition.Key, condition.Value.Value, condition.Value.Units).Trim());

            mOutput.WriteLine("  {0}: {1:g6} {2} [{3:g6}, {4:g6}] {5}", String.Join(" ", texts), datum, units, lower, upper, status == CalTestStatusEnum.PASS ? "PASS" : "FAIL");
        }
    }
}
