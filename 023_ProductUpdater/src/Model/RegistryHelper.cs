/*
 * Reads typed values from any hive passed in but writes only to the current user hive, creating
 * the subkey if needed. A missing subkey reads as false, empty or a failed date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace ProductUpdater.Model
{
	class RegistryHelper : IRegistryHelper
	{
		private readonly List<string> _namesAllowToBeNull = new List<string>(){"TargetGroup"};

		public bool ReadBool(RegistryKey registryKey, string path, string keyName)
		{
			using (var registry = registryKey.OpenSubKey(path))
			{
				// Only the string "1" counts as true; a numeric 1 or a missing value gives false.
				return registry?.GetValue(keyName) as string == "1";
			}
		}

		public void WriteBool(bool value, string path, string keyName)
		{
			using (var registryKey = Registry.CurrentUser.CreateSubKey(path))
			{
				registryKey.SetValue(keyName, value ? "1" : "0");
			}
		}

		public (bool, DateTime) ReadDateTime(RegistryKey registryKey, string path, string keyName, CultureInfo cultureInfo)
		{
			using (var registry = registryKey.OpenSubKey(path))
			{
				if (registry == null) return (false, new DateTime());
				// A missing value passes null to TryParse, which fails, so callers get (false,
				// DateTime.MinValue) for a missing key or value alike.
				var isSuccess = DateTime.TryParse(registry.GetValue(keyName) as string, cultureInfo, DateTimeStyles.None,
					out var time);
				return (isSuccess, time);
			}			
		}

		public void WriteDateTime(DateTime value, string path, string keyName, CultureInfo cultureInfo)
		{
			using (var registryKey = Registry.CurrentUser.CreateSubKey(path))
			{
				registryKey.SetValue(keyName, value.ToString(cultureInfo));
			}
		}

		public string ReadString(RegistryKey registryKey, string path, string keyName)
		{
			using (var registry = registryKey.OpenSubKey(path))
			{
				if (registry == null) return string.Empty;
				try
				{
					var value = registry.GetValue(keyName);
					if (value != null)
						return value.ToString();
					// Only names in the allow list return empty directly; for others the exception
					// thrown next is caught below, so every failure still returns an empty string.
					if (_namesAllowToBeNull.Contains(keyName))
						return string.Empty;
					throw new ArgumentException(String.Format("{0} could not find in {1}", keyName, registry.Name));
				}
				catch (Exception)
				{
					return String.Empty;
				}
			}
		}

		public void WriteString(string value, string path, string keyName)
		{
			using (var registryKey = Registry.CurrentUser.CreateSubKey(path))
			{
				registryKey.SetValue(keyName, value);
			}
		}
	}
}
