using System;
using System.Runtime.InteropServices;

namespace scdriverNative
{
    // Managed cells of the driver's objects: each is one pointer-sized slot holding the native
    // object's address, read and written as *(void**)cell.
    internal struct CConnection { private IntPtr native; }
    internal struct CCommand { private IntPtr native; }
    public struct CRecordset { private IntPtr native; }
    internal struct CEmbeddedDB { private IntPtr native; }
    internal struct CBulkImportFile { private IntPtr native; }
    internal struct CBulkExportFile { private IntPtr native; }

    /// <summary>
    /// A recordset field's value stream, reached inside FIELD_INFO at offset 136; its layout is
    /// the driver's own.
    /// </summary>
    internal struct CFieldStream { }

    /// <summary>
    /// The buffer a failing native call writes its NUL-terminated message into, once registered
    /// for the calling thread with SetExceptionHandler.
    /// </summary>
    internal unsafe struct _node_exception
    {
        private fixed sbyte message[512];
    }
}
