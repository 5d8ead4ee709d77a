using System;
using System.Globalization;
using Microsoft.Win32;

namespace ProductUpdater.Model
{
	public interface IRegistryHelper
	{
		(bool, DateTime) ReadDateTime(RegistryKey registryKey, string path, string keyName, CultureInfo cultureInfo);

		void WriteDateTime(DateTime value, string path, string keyName, CultureInfo cultureInfo);

		string ReadString(RegistryKey registryKey, string path, string keyName);
	}
}
