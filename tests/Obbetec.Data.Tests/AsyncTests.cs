/*
 * Checks the asynchronous query path: BeginExecuteReader returns while the batch still runs, the
 * connection reports Executing meanwhile, and the reader or error is read from the command once it
 * is done. Each test first waits in WaitUntilOpen, so ActiveReader and AsyncErrorMessage are only
 * checked after the batch has ended. Cancellation is tested by calling Cancel repeatedly while the
 * state stays Executing.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Threading;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class AsyncTests
    {
        /// <summary>
        /// Polls every 10 ms until the state is Open or 30 seconds pass. The assertion after the
        /// loop turns a timeout into a test failure rather than a hang.
        /// </summary>
        private static void WaitUntilOpen(ObbetecConnection connection)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (connection.State != ConnectionState.Open && clock.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(10);
            Assert.Equal(ConnectionState.Open, connection.State);
        }

        [Fact]
        public void BeginExecuteReaderReturnsAtOnceAndReadsRowsWhenDone()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE queued(n INT)");
                ServerFixture.Execute(connection, "INSERT INTO queued VALUES(1), (2), (3)");
                ObbetecCommand command = new ObbetecCommand("SELECT n * @factor AS n FROM queued ORDER BY n", connection);
                command.Parameters.Add(new ObbetecParameter("factor", 10));
                // No rows exist yet when the reader is returned. The test expects the same object
                // to appear as ActiveReader, with an empty error, once the batch ends.
                ObbetecDataReader reader = command.BeginExecuteReader(7);
                WaitUntilOpen(connection);
                Assert.Same(reader, command.ActiveReader);
                Assert.Equal(string.Empty, command.AsyncErrorMessage);
                Assert.Equal("n", reader.GetName(0));
                Assert.True(reader.Read());
                // With factor 10 the ordered rows are 10, 20 and 30. The middle row is stepped
                // over unchecked.
                Assert.Equal(10, reader.GetInt32(0));
                Assert.True(reader.Read());
                Assert.True(reader.Read());
                Assert.Equal(30, reader.GetInt32(0));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void FailedAsynchronousQueryLeavesItsError()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecCommand command = new ObbetecCommand("SELECT * FROM no_such_table", connection);
                command.BeginExecuteReader(7);
                WaitUntilOpen(connection);
                // A failing batch does not throw from BeginExecuteReader. The server's message is
                // left in AsyncErrorMessage instead.
                Assert.Contains("no such table", command.AsyncErrorMessage);
            }
        }

        [Fact]
        public void CancelStopsARunningQuery()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecCommand command = new ObbetecCommand(
                    "WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 500000000) SELECT count(*) FROM c", connection);
                Stopwatch clock = Stopwatch.StartNew();
                command.BeginExecuteReader(7);
                // Executing right after the call shows the query was started without waiting for
                // it.
                Assert.Equal(ConnectionState.Executing, connection.State);
                // a cancel that comes before the batch starts is lost, so cancel until it ends
                while (connection.State == ConnectionState.Executing && clock.Elapsed < TimeSpan.FromSeconds(20))
                {
                    Thread.Sleep(50);
                    command.Cancel();
                }
                WaitUntilOpen(connection);
                Assert.Equal("interrupted", command.AsyncErrorMessage);
                // Ending within 20 seconds shows the count was stopped before reaching 500000000.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20));
            }
        }
    }
}
