/*
 * Exercises the synchronous execute methods of ObbetecCommand on a live connection. It covers row
 * counts from ExecuteNonQuery, the first value or null from ExecuteScalar, bad SQL surfacing as
 * ServerException, and the checks made before anything is sent.
 */
using System;
using System.Data;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class CommandTests
    {
        [Fact]
        public void ExecuteNonQueryRunsDdlAndDmlAndCountsRows()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                // Creating a table counts as zero affected rows.
                Assert.Equal(0, ServerFixture.Execute(connection, "CREATE TABLE nonquery(id INTEGER PRIMARY KEY, name TEXT)"));
                Assert.Equal(3, ServerFixture.Execute(connection, "INSERT INTO nonquery(name) VALUES('a'), ('b'), ('c')"));
                // The three inserted rows get ids 1, 2 and 3, so id > 1 updates two of them.
                Assert.Equal(2, ServerFixture.Execute(connection, "UPDATE nonquery SET name = 'x' WHERE id > 1"));
                Assert.Equal(1, ServerFixture.Execute(connection, "DELETE FROM nonquery WHERE name = 'a'"));
                // The same DELETE again matches nothing and reports 0 rather than failing.
                Assert.Equal(0, ServerFixture.Execute(connection, "DELETE FROM nonquery WHERE name = 'a'"));
            }
        }

        [Fact]
        public void ExecuteScalarReturnsFirstColumnOfFirstRowOrNull()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE scalar(name TEXT)");
                ServerFixture.Execute(connection, "INSERT INTO scalar VALUES('first'), ('second')");
                Assert.Equal("first", new ObbetecCommand("SELECT name FROM scalar ORDER BY name", connection).ExecuteScalar());
                // WHERE 0 yields no rows, and ExecuteScalar then returns null instead of throwing.
                Assert.Null(new ObbetecCommand("SELECT name FROM scalar WHERE 0", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void BadSqlRaisesServerError()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerException error = Assert.Throws<ServerException>(() => new ObbetecCommand("SELEC 1", connection).ExecuteReader());
                Assert.Contains("syntax error", error.Message);
                // the connection stays usable
                Assert.Equal(1L, new ObbetecCommand("SELECT 1", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void ExecuteNeedsAnOpenConnectionAndText()
        {
            // A never-opened connection is refused with InvalidOperationException. So is empty
            // command text, even on an open connection.
            ObbetecConnection closed = new ObbetecConnection("host=localhost");
            Assert.Throws<InvalidOperationException>(() => new ObbetecCommand("SELECT 1", closed).ExecuteNonQuery());
            using (ObbetecConnection connection = ServerFixture.Open())
                Assert.Throws<InvalidOperationException>(() => new ObbetecCommand("", connection).ExecuteNonQuery());
        }
    }
}
