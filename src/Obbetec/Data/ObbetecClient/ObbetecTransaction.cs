/*
 * Wraps one driver transaction. It keeps the connection and isolation level it was created with.
 * Commit and Rollback each send the matching call to that connection's native handle, checked
 * through a newly registered exception node.
 */
using System.Data;
using System.Data.Common;

namespace Obbetec.Data.ObbetecClient
{
    /// <summary>
    /// A transaction the connection began in the driver; Commit and Rollback end it there.
    /// </summary>
    public class ObbetecTransaction : DbTransaction
    {
        private ObbetecConnection connection;
        private IsolationLevel isolationLevel;

        internal ObbetecTransaction(ObbetecConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.isolationLevel = isolationLevel;
        }

        public new ObbetecConnection Connection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        /// <summary>
        /// Returns the same connection as the typed Connection property, so DbTransaction callers
        /// see it too.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        /// <summary>
        /// Neither method changes this object. The outcome, including a failure, comes only from
        /// the driver call and ThrowIfServerError.
        /// </summary>
        public override unsafe void Commit()
        {
            scdriverNative._node_exception node;
            ScdriverInterop.RegisterExceptionHandler(ScdriverInterop.InitializeExceptionNode(&node));
            ScdriverInterop.CConnection_CommitTransaction(*(void**)connection.sdkConnection);
            ScdriverInterop.ThrowIfServerError(&node);
        }

        public override unsafe void Rollback()
        {
            scdriverNative._node_exception node;
            ScdriverInterop.RegisterExceptionHandler(ScdriverInterop.InitializeExceptionNode(&node));
            ScdriverInterop.CConnection_AbortTransaction(*(void**)connection.sdkConnection);
            ScdriverInterop.ThrowIfServerError(&node);
        }
    }
}
