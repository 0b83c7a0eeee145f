using System;
using System.Windows.Forms;

namespace Evvitor.WinForms
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
#if NET
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashForm splashForm = new SplashForm();
            EvvitorApplicationContext applicationContext = new EvvitorApplicationContext(splashForm);
            Application.Run(applicationContext);
        }
    }
}
