/*
 * Covers ObbetecConnection's parsing of connection strings, its open, close and reopen cycle
 * against the server, and the errors raised when it cannot connect. It also covers repeated
 * disposal of ObbetecEmbedded. The parsing tests work from the constructor alone, while the
 * lifecycle tests check State after each step.
 */
using System;
using System.Data;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class ConnectionTests
    {
        [Fact]
        public void ConnectionStringReadsKeysSynonymsAndDefaults()
        {
            // Whitespace around keys and values is ignored, and synonyms are accepted: Data Source
            // sets Host and Initial Catalog sets Database. Port and Instance are parsed as
            // numbers.
            ObbetecConnection named = new ObbetecConnection(" Data Source = db1 ; Port=1000; Initial Catalog=main; instance=2");
            Assert.Equal("db1", named.Host);
            Assert.Equal(1000, named.Port);
            Assert.Equal("main", named.Database);
            Assert.Equal(2, named.Instance);

            // Keys left out take DefaultPort and AutoInstance, and Database falls back to an empty
            // string.
            ObbetecConnection defaults = new ObbetecConnection("server=db2");
            Assert.Equal("db2", defaults.Host);
            Assert.Equal(ObbetecConnection.DefaultPort(), defaults.Port);
            Assert.Equal(ObbetecConnection.AutoInstance(), defaults.Instance);
            Assert.Equal(string.Empty, defaults.Database);

            // a new string starts again from the defaults
            defaults.ConnectionString = "host=db3";
            Assert.Equal("db3", defaults.Host);
        }

        [Fact]
        public void ConnectionStringRejectsUnknownKeysAndNonNumericPorts()
        {
            // Each of these throws InvalidConnectionString: an unknown key, a non-numeric port,
            // and text without a key=value pair.
            Assert.Throws<ObbetecConnection.InvalidConnectionString>(() => new ObbetecConnection("host=localhost;colour=blue"));
            Assert.Throws<ObbetecConnection.InvalidConnectionString>(() => new ObbetecConnection("host=localhost;port=abc"));
            Assert.Throws<ObbetecConnection.InvalidConnectionString>(() => new ObbetecConnection("abc"));
        }

        [Fact]
        public void ConnectionStringCannotChangeWhileOpen()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                // While the connection is open, the setter refuses a new string and Host keeps its
                // parsed value.
                Assert.Throws<InvalidOperationException>(() => connection.ConnectionString = "host=elsewhere");
                Assert.Equal("localhost", connection.Host);
            }
        }

        [Fact]
        public void OpenAndCloseReachTheServer()
        {
            // The test walks Open, Close, Open and Dispose, expecting the state after Dispose to
            // be Closed.
            ObbetecConnection connection = new ObbetecConnection("host=127.0.0.1");
            connection.Open();
            Assert.Equal(ConnectionState.Open, connection.State);
            ServerFixture.Execute(connection, "SELECT 1");
            connection.Close();
            Assert.Equal(ConnectionState.Closed, connection.State);
            // a closed connection opens again
            connection.Open();
            Assert.Equal(ConnectionState.Open, connection.State);
            // disposing an open connection closes it
            connection.Dispose();
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void OpenWithoutHostFails()
        {
            ObbetecConnection connection = new ObbetecConnection("database=main");
            // Without a host, Open throws and the state stays Closed.
            Assert.Throws<InvalidOperationException>(() => connection.Open());
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void OpenToAnotherPortRaisesServerErrorAndStaysClosed()
        {
            ObbetecConnection wrongPort = new ObbetecConnection("host=localhost;port=1001");
            // A port with nothing listening surfaces as ServerException naming host and port, and
            // the connection stays Closed.
            ServerException error = Assert.Throws<ServerException>(() => wrongPort.Open());
            Assert.Equal("Cannot connect to server localhost:1001", error.Message);
            Assert.Equal(ConnectionState.Closed, wrongPort.State);
        }

        [Fact]
        public void EmbeddedMakesHoldsAndFreesItsNativeObject()
        {
            ObbetecEmbedded embedded = new ObbetecEmbedded();
            embedded.MaxConnections = 3;
            Assert.Equal(3, embedded.MaxConnections);
            // The second Dispose on an already freed object is expected not to throw.
            embedded.Dispose();
            embedded.Dispose();
        }
    }
}
