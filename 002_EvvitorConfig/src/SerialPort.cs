/*
 * Lists serial ports by reading the SERIALCOMM device map: each value name there is replaced in
 * place by its string data, and a missing key gives an empty array.
 */
using Microsoft.Win32;
using System;

namespace Evvitor.Config
{
    static class SerialPort
    {
		/// <summary>
		/// Query Windows registry, return list of all Serial Port
		/// </summary>
		public static string[] GetPortNames()
		{
			using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
			{
				if (registryKey == null)
				{
					return Array.Empty<string>();
				}
				string[] portNames = registryKey.GetValueNames();
				for (int i = 0; i < portNames.Length; i++)
				{
					portNames[i] = (string)registryKey.GetValue(portNames[i]);
				}
				return portNames;
			}
		}
	}
}
