// Stand-in for the test executive's sequence service (the executive is not here): it keeps the abort
// flag, reports failures and progress to a TextWriter, and asks its prompts there, reading the chosen
// button's number from a TextReader.
using System;
using System.ComponentModel;
using System.IO;
using Agilent.CalTest.ModuleCommon;

namespace Executive
{
    [DesignerCategory("Code")]
    public class PromptSequenceService : Component, ISequenceService
    {
        private TextReader mInput;
        private TextWriter mOutput;

        public PromptSequenceService(TextReader input, TextWriter output)
        {
            mInput = input;
            mOutput = output;
        }

        public bool AbortRequested { get; set; }

        public void CheckOnFail(object module)
        {
            mOutput.WriteLine("{0} is failing.", module.GetType().Name);
        }

        public void CheckOnError(object module, Exception error)
        {
            mOutput.WriteLine("{0} has an error: {1}", module.GetType().Name, error.Message);
        }

        /// <summary>
        /// Asks until a shown button's number is given; at the end of the input the first button is taken.
        /// </summary>
        public int PopupDialogBox(string text, string button1, string button2, string button3, string button4, string button5)
        {
            string[] buttons = { button1, button2, button3, button4, button5 };
            mOutput.Write(text);

            while (true)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (!String.IsNullOrEmpty(buttons[i]))
                        mOutput.Write("{0}) {1}  ", i + 1, buttons[i]);
                }
                mOutput.Write("? ");

                string answer = mInput.ReadLine();
                mOutput.WriteLine();
                if (answer == null)
                    return 1;

                int chosen;
                if (Int32.TryParse(answer.Trim(), out chosen) && chosen >= 1 && chosen <= buttons.Length && !String.IsNullOrEmpty(buttons[chosen - 1]))
                    return chosen;
            }
        }

        public void SetPercentComplete(object requestor, short percent)
        {
            mOutput.WriteLine("Progress: {0}%", percent);
        }
    }
}
