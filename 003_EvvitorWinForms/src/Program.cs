using System;
using System.Windows.Forms;

namespace Evvitor.WinForms
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashForm splashForm = new SplashForm();
            EvvitorApplicationContext applicationContext = new EvvitorApplicationContext(splashForm);
            Application.Run(applicationContext);
        }
    }
}
