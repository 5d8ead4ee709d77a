/*
 * Maps the application environment to the migration API endpoint. The environment is read once in
 * the constructor and kept, so later registry changes do not affect GetApiUrl.
 */
using System;


namespace MigrationTool.Providers
{
    public class MigrationApiUrlProvider : IMigrationApiUrlProvider
    {
        private readonly Environment.ApplicationEnvironment _environmentType;


        public MigrationApiUrlProvider(Environment.IEnvironmentProvider environmentProvider)
        {
            _environmentType = environmentProvider.GetEnvironment();
        }

        public string GetApiUrl()
        {
            switch (_environmentType)
            {
                case Environment.ApplicationEnvironment.Production:
                    return "http://activation.dravoto.example/Migration/v1/index.php";
                case Environment.ApplicationEnvironment.Staging:
                    return "http://staging-activation.dravoto.example/Migration/v1/index.php";
                // Any other environment ends here, including a numeric value that Enum.TryParse
                // accepted. The resulting ArgumentOutOfRangeException is not one of the types
                // Migrator's exception filter catches.
                default:
                    throw new ArgumentOutOfRangeException($"Unsupported EnvironmentType: {_environmentType}");
            }
        }
    }
}
