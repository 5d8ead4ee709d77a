/*
 * Supplies when the product was installed, as a nullable date.
 */
using System;

namespace MigrationTool.Providers
{
    public interface IInstallationTimestampProvider
    {
        DateTime? GetInstallationTimestamp();
    }
}
