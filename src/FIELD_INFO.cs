/*
 * Mirrors a fixed-size 172-byte native structure and hands its copying and destruction to native
 * interop routines.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using scdriverNative;

[StructLayout(LayoutKind.Sequential, Size = 172)]
[MiscellaneousBits(65)]
[NativeCppClass]
[DebugInfoInPDB]
[UnsafeValueType]
unsafe internal struct FIELD_INFO
{
    [SpecialName]
    public static unsafe void CopyConstruct(FIELD_INFO* target, FIELD_INFO* source) => ScdriverInterop.CopyFieldInfo(target, source);
    
    [SpecialName]
    public static unsafe void Destroy(FIELD_INFO* target) => ScdriverInterop.DestroyFieldStream((CFieldStream*)((nint)target + 136));
}
