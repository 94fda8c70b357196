// Stand-in for the test executive's logging service (the executive is not here): it writes the log to a TextWriter.
using System.ComponentModel;
using System.IO;
using Agilent.CalTest.ModuleCommon;

namespace Executive
{
    [DesignerCategory("Code")]
    public class TextLoggingService : Component, ILoggingService
    {
        private TextWriter mOutput;

        public TextLoggingService(TextWriter output)
        {
            mOutput = output;
        }

        public void WriteLog(string text)
        {
            mOutput.Write(text);
        }
    }
}
