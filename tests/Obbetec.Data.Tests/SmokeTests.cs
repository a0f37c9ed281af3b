using System.Data;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class SmokeTests
    {
        [Fact]
        public void Smoke()
        {
            using (ObbetecConnection c = ServerFixture.Open())
            {
                Assert.Equal(ConnectionState.Open, c.State);
                ServerFixture.Execute(c, "CREATE TABLE s(id INTEGER PRIMARY KEY, n TEXT)");
                Assert.Equal(2, ServerFixture.Execute(c, "INSERT INTO s(n) VALUES('a'),('b')"));
                var cmd = new ObbetecCommand("SELECT count(*) FROM s", c);
                Assert.Equal(2L, cmd.ExecuteScalar());
            }
        }
    }
}
