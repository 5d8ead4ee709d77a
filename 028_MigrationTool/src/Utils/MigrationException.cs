/*
 * Thrown by Migrator when the migration API answers with a non-ok status; the message is the
 * server's error text.
 */
using System;


namespace MigrationTool.Utils
{
    public class MigrationException : Exception
    {
        public MigrationException(string errorMessage) : base(errorMessage)
        { }
    }
}
