/*
 * Thrown when the stored migration version is not one this tool understands; MigratorTool.Start
 * catches it and logs it.
 */
using System;


namespace MigrationTool.Utils
{
    public class UnsupportedMigrationVersionException : Exception
    {
        public UnsupportedMigrationVersionException(string errorMessage) : base(errorMessage)
        { }
    }
}
