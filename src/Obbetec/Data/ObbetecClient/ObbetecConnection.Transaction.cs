/*
 * Begins a driver transaction at the given isolation level, but only on an open connection. A
 * driver error is thrown by ThrowIfServerError before any ObbetecTransaction is created.
 */
using System;
using System.Data;

namespace Obbetec.Data.ObbetecClient
{
    public partial class ObbetecConnection
    {
        private unsafe ObbetecTransaction CreateTransaction(IsolationLevel isolation)
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("Cannot begin a transaction, connection must be open.");
            scdriverNative._node_exception node;
            ScdriverInterop.RegisterExceptionHandler(ScdriverInterop.InitializeExceptionNode(&node));
            ScdriverInterop.CConnection_BeginTransaction(*(void**)sdkConnection, (scdriverNative.TRAN_ISOLATION_LEVEL)isolation);
            ScdriverInterop.ThrowIfServerError(&node);
            return new ObbetecTransaction(this, isolation);
        }
    }
}
