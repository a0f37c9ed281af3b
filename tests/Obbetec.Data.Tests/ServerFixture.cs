using System;
using System.IO;
using Obbetec.Data.ObbetecClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obbetec.Data.Tests
{
    /// <summary>
    /// Points the stand-in server at a fresh data folder for the test run (SCDRIVER_DATA is
    /// process-wide, so the tests do not run in parallel).
    /// </summary>
    public class ServerFixture
    {
        public ServerFixture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "obbetec-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SCDRIVER_DATA", folder);
            Environment.SetEnvironmentVariable("SCDRIVER_PORT", null);
        }

        public static ObbetecConnection Open()
        {
            ObbetecConnection connection = new ObbetecConnection("host=localhost;database=main");
            connection.Open();
            return connection;
        }

        public static int Execute(ObbetecConnection connection, string sql)
        {
            using (ObbetecCommand command = new ObbetecCommand(sql, connection))
                return command.ExecuteNonQuery();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
