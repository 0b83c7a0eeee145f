using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Evvitor.Config
{
	static class Program
	{
		/// <summary>
		///  The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
#if NET
			Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new ConfigurationForm());
		}

		/// <summary>
		/// Starts a copy of this executable through the shell with the "runas" verb. It returns
		/// null when the start fails or the UAC prompt is declined.
		/// </summary>
		private static Process ElevateProcess()
		{
			Process currentProcess = Process.GetCurrentProcess();
			Process elevated = new Process();

			elevated.StartInfo = currentProcess.StartInfo; // some settings are copied, though it might be better to initialize Verb and FileName yourself
			elevated.StartInfo.FileName = currentProcess.MainModule.FileName;
			elevated.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(currentProcess.MainModule.FileName);
			// This assigns the StartInfo object back again. The FileName and WorkingDirectory set
			// above are on that same object.
			elevated.StartInfo = currentProcess.StartInfo;
			elevated.StartInfo.UseShellExecute = true;
			elevated.StartInfo.Verb = "runas"; // "runas" run elevated by default, if you replace it with "open" sample code will restart the process as regular user

			try
			{
				if (!elevated.Start())
				{
					return null;
				}
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Error 1223 means the user cancelled. Every other Win32 error is rethrown.
				if (ex.NativeErrorCode == 1223)
				{ // handle situation when UAC elevation prompt is rejected
					return null;
				}
				else
				{
					throw;
				}
			}
			return elevated;
		}
	}
}
