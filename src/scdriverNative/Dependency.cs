/*
 * Keeps a static native pointer, _DllPath, behind the DllPath property. It also declares
 * LoadLibraryA from kernel32.dll, whose path argument is marshaled as an ANSI string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace scdriverNative
{
    public class Dependency
    {
        public static unsafe void* _DllPath;

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        private static extern IntPtr LoadLibraryA([MarshalAs(UnmanagedType.LPStr)] string dllFilePath);

        public static unsafe void* DllPath
        {
            set 
            {
                _DllPath = value;
            }
            get 
            { 
                return _DllPath; 
            }
        }
    }
}
