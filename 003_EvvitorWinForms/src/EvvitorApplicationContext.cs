/*
 * Runs the startup sequence that shows the splash window first and the main window after it. The
 * splash form starts as the context's main form. Once the splash is shown, the real MainForm is
 * created disabled and shown, and its Ready event closes the splash. Closing the splash hands the
 * context's MainForm role to the real window and enables it, so the application ends only when
 * that window closes.
 */
using System;
using System.Windows.Forms;

namespace Evvitor.WinForms
{
    class EvvitorApplicationContext : ApplicationContext
    {
        SplashForm splashForm;
        MainForm mainForm;

        /// <summary>
        /// On Tick it closes whichever form is the context's MainForm at that moment; the
        /// constructor sets the interval to 2000 ms.
        /// </summary>
        Timer splashTimer = new Timer();

        public EvvitorApplicationContext(SplashForm splashForm) : base(splashForm)
        {
            this.splashForm = splashForm;
            this.splashForm.Shown += SplashForm_Shown;

            this.splashTimer = new Timer();
            this.splashTimer.Tick += new EventHandler(this.SplashTimeUp);
            splashTimer.Interval = 2000;
        }

        private void SplashForm_Shown(object sender, EventArgs e)
        {
            this.mainForm = new MainForm();
            this.mainForm.Enabled = false;

            this.mainForm.Shown += MainForm_Shown;
            this.mainForm.Ready += MainForm_Ready;

            mainForm.Show();
        }

        private void MainForm_Ready(object sender, EventArgs e)
        {
            if (this.splashForm != null)
            {
                this.splashForm.Close();
            }
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
        }

        private void SplashTimeUp(Object sender, EventArgs e)
        {
            this.splashTimer.Enabled = false;
            this.splashTimer.Dispose();

            this.MainForm.Close();
        }

        protected override void OnMainFormClosed(object sender, EventArgs e)
        {
            // Skipping the base method here keeps the message loop running when the splash closes;
            // base.OnMainFormClosed ends the loop when the real window closes.
            if (sender is SplashForm)
            {
                MainForm = this.mainForm;
                MainForm.Enabled = true;
            }
            else if (sender is MainForm)
            {
                base.OnMainFormClosed(sender, e);
            }
        }

        public int SecondsSplashShown
        {
            set
            {
                // Converts seconds to milliseconds, so 3 gives 3000.
                this.splashTimer.Interval = value * 1000;
            }
        }
    }
}
