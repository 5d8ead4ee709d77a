using System;
using System.Globalization;
using ElnoRia;

namespace ProductUpdater.Model
{
	public interface IDravotoApplication
	{
		AppType AppType { get; }

		Version CurrentVersion { get; }

		CultureInfo CultureInfo { get; }
	}
}
