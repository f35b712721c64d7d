/*
 * Echoes each traced line to the console as ConsoleTraceListener does, then calls the supplied
 * prompt printer so the input prompt reappears after the output.
 */
using System;
using System.Diagnostics;

namespace VALSAFEN.SDK.ConsoleApp
{
    public class ConsoleTraceListenerWithPrompt : ConsoleTraceListener
    {
        private readonly Action _printPrompt;

        public ConsoleTraceListenerWithPrompt(Action printPrompt)
        {
            _printPrompt = printPrompt;
        }

        public override void WriteLine(string message)
        {
            base.WriteLine(message);
            _printPrompt();
        }
    }
}
