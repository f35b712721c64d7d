/*
 * Entry point that passes the command-line arguments straight to fmMain.ApplicationStart.
 */
using System;
using System.Windows.Forms;

namespace ValleLin
{
    public class Programm
    {
        /// <summary>
        /// Windows Forms requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ValleLinLib.fmMain.ApplicationStart(args);
        }
    }
}
