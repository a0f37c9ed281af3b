using System;
using System.Runtime.InteropServices;

namespace Obbetec.Data.ObbetecClient
{
    /// <summary>
    /// A NUL-terminated Ansi copy of a string in unmanaged memory, for the driver; Dispose frees it.
    /// </summary>
    internal unsafe class AnsiString : IDisposable
    {
        private IntPtr buffer;

        public AnsiString(string value)
        {
            buffer = Marshal.StringToHGlobalAnsi(value);
        }

        public sbyte* Value
        {
            get { return (sbyte*)buffer; }
        }

        public void Dispose()
        {
            if (buffer != IntPtr.Zero)
                Marshal.FreeHGlobal(buffer);
            buffer = IntPtr.Zero;
        }
    }
}
