using System;

internal partial class ScdriverInterop {
    // C++ operator new.
    internal static unsafe void* @new(uint size) {
        return malloc(size);
    }

    // FIELD_INFO's copy constructor: the record is copied whole.
    internal static unsafe void CopyFieldInfo(FIELD_INFO* target, FIELD_INFO* source) {
        Buffer.MemoryCopy(source, target, sizeof(FIELD_INFO), sizeof(FIELD_INFO));
    }

    // CFieldStream's destructor: the stream's storage belongs to its recordset, so nothing is
    // freed here.
    internal static unsafe void DestroyFieldStream(scdriverNative.CFieldStream* stream) {
    }

    internal static unsafe void IScdriverConnection_Open(scdriverNative.CConnection* connection, sbyte* host, int port, int instance) {
        scdriverNative._node_exception node;
        RegisterExceptionHandler(InitializeExceptionNode(&node));
        CConnection_Connect(*(void**)connection, host, port, instance);
        ThrowIfServerError(&node);
    }

    internal static unsafe void IScdriverConnection_Close(scdriverNative.CConnection* connection) {
        scdriverNative._node_exception node;
        RegisterExceptionHandler(InitializeExceptionNode(&node));
        CConnection_Close(*(void**)connection);
        ThrowIfServerError(&node);
    }

    internal static unsafe void IScdriverConnection_Cancel(scdriverNative.CConnection* connection) {
        scdriverNative._node_exception node;
        RegisterExceptionHandler(InitializeExceptionNode(&node));
        CConnection_Cancel(*(void**)connection);
        ThrowIfServerError(&node);
    }

    // Reports the error, if any, of the connection's last asynchronous batch.
    internal static unsafe void QueryDone(scdriverNative.CConnection* connection) {
        scdriverNative._node_exception node;
        RegisterExceptionHandler(InitializeExceptionNode(&node));
        CConnection_GetCompletionStatus(*(void**)connection);
        ThrowIfServerError(&node);
    }
}
