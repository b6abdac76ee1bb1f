/*
 * Closes a given form automatically after a delay. The constructor reads
 * AutoWindowCloseTimeInSeconds, starts a WinForms timer with that many seconds, and the first tick
 * stops the timer and closes the form.
 */
using System.Windows.Forms;
using System.Configuration;
using System.Globalization;
using System;

namespace DalvaRa
{
    public class FormCountDownTimer
    {        
        private Timer countDownTimer;
        private Form _openedForm;
        
        public FormCountDownTimer(Form openedForm)
        {
            _openedForm = openedForm;

            string autoWindowCloseTimeInSeconds = ConfigurationManager.AppSettings["AutoWindowCloseTimeInSeconds"];
            // The default is 30 seconds (30000 ms) when the setting is missing or empty. A
            // non-numeric value makes Int32.Parse throw out of the constructor.
            int timeInSeconds = 30;

            if (!string.IsNullOrEmpty(autoWindowCloseTimeInSeconds))
            {
                timeInSeconds = Int32.Parse(autoWindowCloseTimeInSeconds, CultureInfo.InvariantCulture);
            }

            countDownTimer = new Timer();
            countDownTimer.Interval = timeInSeconds * 1000;
            countDownTimer.Tick += new EventHandler(countDownTimer_Tick);
            countDownTimer.Start();
        }

        private void countDownTimer_Tick(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Timer ticked...");
            if (_openedForm != null)
            {
                countDownTimer.Stop();
                _openedForm.Close();

                System.Diagnostics.Debug.WriteLine("Timer ticked... Form Closed");
            }
        }
    }
}
