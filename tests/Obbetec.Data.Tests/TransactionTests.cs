/*
 * Checks ObbetecTransaction on the ledger table. Rollback removes rows inserted since
 * BeginTransaction, and Commit keeps them and makes them visible to a second connection.
 * Committing twice raises ServerException, and beginning needs an open connection.
 */
using System;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class TransactionTests
    {
        /// <summary>
        /// count(*) comes back boxed as a long, so the cast throws if the scalar's type differs.
        /// </summary>
        private static long Count(ObbetecConnection connection)
        {
            return (long)new ObbetecCommand("SELECT count(*) FROM ledger", connection).ExecuteScalar();
        }

        [Fact]
        public void RollbackUndoesAndCommitKeeps()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE ledger(amount INT)");

                // Commands on the connection join the transaction without being handed it. The
                // count reads 1 before Rollback and 0 after.
                ObbetecTransaction rolledBack = connection.BeginTransaction();
                ServerFixture.Execute(connection, "INSERT INTO ledger VALUES(1)");
                Assert.Equal(1L, Count(connection));
                rolledBack.Rollback();
                Assert.Equal(0L, Count(connection));

                ObbetecTransaction committed = connection.BeginTransaction();
                ServerFixture.Execute(connection, "INSERT INTO ledger VALUES(2)");
                committed.Commit();
                Assert.Equal(1L, Count(connection));
                // A separate connection seeing one row shows the commit reached the server, not
                // only this session.
                using (ObbetecConnection other = ServerFixture.Open())
                    Assert.Equal(1L, Count(other));
            }
        }

        [Fact]
        public void CommitAfterTheTransactionEndedRaisesServerError()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecTransaction transaction = connection.BeginTransaction();
                transaction.Commit();
                Assert.Throws<ServerException>(() => transaction.Commit());
            }
        }

        [Fact]
        public void BeginNeedsAnOpenConnection()
        {
            Assert.Throws<InvalidOperationException>(() => new ObbetecConnection("host=localhost").BeginTransaction());
        }
    }
}
