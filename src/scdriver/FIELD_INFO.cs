/*
 * Holds an opaque fixed-size record and copies it by handing both pointers to the interop layer.
 */
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.Xml.Schema;

namespace scdriver {
    [StructLayout(LayoutKind.Sequential, Size=172)]
    internal unsafe struct FIELD_INFO {
        public static void CopyConstruct(FIELD_INFO* c, FIELD_INFO* e) {
            // The pointer casts rely on this struct and the global type sharing one memory layout.
            ScdriverInterop.CopyFieldInfo((global::FIELD_INFO*)c, (global::FIELD_INFO*)e);
        }
    }
}
