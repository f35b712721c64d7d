using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    public partial class ExtendedDateTimePicker : System.Windows.Forms.DateTimePicker
    {
        /// <summary>
        /// Valid only while the calendar is dropped down, which is why the day state is built from
        /// OnDropDown and not when dates are assigned.
        /// </summary>
        private const uint DTM_GETMONTHCAL = 0x1008;
        /// <summary>
        /// MCS_DAYSTATE must be set through this message first, or the calendar ignores
        /// MCM_SETDAYSTATE and no day is bolded.
        /// </summary>
        private const uint DTM_SETMCSTYLE = 0x100B;
        private const uint DTM_GETMCSTYLE = 0x100C;
        /// <summary>
        /// Same value as DTM_GETMONTHCAL, but sent to the month calendar window, not the picker, so
        /// the two do not clash.
        /// </summary>
        private const uint MCM_SETDAYSTATE = 0x1008;

        // track what month we have bolded
        private DateTime CurrentShown = new DateTime();
        // track our dates
        private DateTime[] ArrayBolded = null;
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hwndPr, int nIndexPr);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hwndPr, int nIndexPr, int dwNewLongPr);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessage(HandleRef hwndPr, uint msgPr, IntPtr wParamPr, IntPtr lParamPr);
        /// <summary>
        /// The uint[] is passed as a pointer to its first element, one 32-bit day mask per month.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessage(HandleRef hwndPr, uint msgPr, int wParamPr, uint[] lParamPr);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessage(HandleRef hwndPr, uint msgPr, IntPtr wParamPr, ref MonthCalStyle lParamPr);
        // constructor
        public ExtendedDateTimePicker()
        {
            // initialize style
            MonthCalStyle mcsStyle;
            // get the current style
            mcsStyle = (MonthCalStyle)(int)
                SendMessage(new HandleRef(this, Handle), DTM_GETMCSTYLE, IntPtr.Zero, IntPtr.Zero);
            // add the day state style
            mcsStyle |= MonthCalStyle.MCS_DAYSTATE;
            // set style
            SendMessage(new HandleRef(this, Handle), DTM_SETMCSTYLE, (IntPtr)0, (IntPtr)(int)mcsStyle);

            // CurrentShown is updated by SetDayBoldCalendar, so this rebuilds only when the picked
            // value moves to another month or year.
            ValueChanged += delegate(object Parameter1, EventArgs Parameter2)
            {
                // if we have changed months, rebuild calendar
                if (CurrentShown.Month != this.Value.Month || CurrentShown.Year != this.Value.Year)
                {
                    // need to rebuild months
                    SetDayBoldCalendar();
                }
            };
        }
        /// <summary>
        /// Sets all dates (bolded)
        /// </summary>
        public DateTime[] BoldedDates
        {
            get { return ArrayBolded; }
            set
            {
                // Assigning dates does not repaint; they take effect at the next drop-down or
                // month change.
                ArrayBolded = value;
            }
        }

        /// <summary>
        /// On dropping down of calendar
        /// </summary>
        /// <param name="eventargs">The events arguments</param>
        protected override void OnDropDown(EventArgs eventargs)
        {
            // build calendar
            SetDayBoldCalendar();
            // call base
            base.OnDropDown(eventargs);
        }

        /// <summary>
        /// Builds the calendar with dates bolded
        /// </summary>
        private void SetDayBoldCalendar()
        {
            // get hwnd
            IntPtr hwnd;

            // track what we're showing
            this.CurrentShown = Value;

            // get the handle
            hwnd = SendMessage(new HandleRef(this, Handle), DTM_GETMONTHCAL, IntPtr.Zero, IntPtr.Zero);
            // build array
            uint[] arr = BuildArray();
            // Set bold state array 
            SendMessage(new HandleRef(this, hwnd), MCM_SETDAYSTATE, (int)arr.Length, arr);
        }

        /// <summary>
        /// Builds the UInt array for setting
        /// </summary>
        /// <returns>UInt[mc]</returns>
        private uint[] BuildArray()
        {
            // One mask per month the calendar can show, including the partial previous and next
            // months; only the middle one is filled.
            int c = 3; // as per MSDN
            uint[] Res;
            uint iMonthState1 = 0;

            // With no dates set, all three masks stay zero and nothing is bolded.
            if (BoldedDates != null)
            {
                foreach (DateTime date in BoldedDates)
                {
                    // make sure we are on the right month
                    if (date.Year == this.Value.Year && date.Month == this.Value.Month)
                    {
                        // set month, first item of array
                        iMonthState1 = SetDayBoldForMonth(date.Day, iMonthState1);
                    }
                }
            }
            // allocate array
            Res = new uint[c];
            // previous month
            Res[0] = 0;
            // set the actual bolded date
            Res[1] = iMonthState1;
            // next month
            Res[2] = 0;
            return Res;
        }

        /// <summary>
        /// Gets the int value for month and day
        /// </summary>
        /// <param name="iDay">The Day</param>
        /// <param name="iMonthState">The int value for the specific month, pass 0 is empty</param>
        /// <returns>the bolded date for month</returns>
        private uint SetDayBoldForMonth(int iDay, uint iMonthState)
        {
            // keep track of already bolded days
            if (iDay > 0 && iDay < 32)
            {
                // Day 1 sets bit 0 and day 31 sets bit 30 (0x40000000); the 1 to 31 check keeps
                // the shift inside 32 bits.
                iMonthState |= (uint)(1 << (iDay - 1));
            }
            // return month int
            return iMonthState;
        }
    }
}
