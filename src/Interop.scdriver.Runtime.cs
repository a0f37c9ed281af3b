/*
 * Supplies pinned static storage, Windows and C runtime imports, and helpers that read and write
 * raw memory at fixed byte offsets. Character records keep a length at offset 20 and a capacity at
 * offset 24; a capacity of 16 or more means offset 4 holds a heap pointer, otherwise the text sits
 * inline there, and the text-returning helpers each repeat that test. Module load and unload keep
 * failure messages in GCHandle roots, so ConstructStringRoot must run before SetStringRoot or
 * GetStringRoot, and DestroyStringRoot runs last. Demangled type names are cached per type and
 * chained from a root node under lock 14, and ___CxxDetectRethrow and
 * ___CxxRegisterExceptionObject raise and lower one per-thread counter.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class ScdriverInterop {
    /// <summary>
    /// FixedAddressValueType keeps each of these static value-type fields at one address for the
    /// app domain's lifetime, so native code can hold raw pointers to them.
    /// </summary>
    [FixedAddressValueType]
    internal static an anData1;
    [FixedAddressValueType]
    internal static a.ao aoData1;
    [FixedAddressValueType]
    internal static a.ao aoData2;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator1;
    [FixedAddressValueType]
    internal static a.ao aoData3;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor1;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor1;
    [FixedAddressValueType]
    internal static an anData2;
    [FixedAddressValueType]
    internal static aq aqData1;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor2;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor3;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor2;
    [FixedAddressValueType]
    internal static at atData1;
    [FixedAddressValueType]
    internal static aq aqData2;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor3;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator2;
    [FixedAddressValueType]
    internal static ay ayData1;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator3;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator4;
    [FixedAddressValueType]
    internal static bs bsData1;
    [FixedAddressValueType]
    internal static _s__CatchableType catchableType1;
    [FixedAddressValueType]
    internal static _s__ThrowInfo throwInfo1;
    [FixedAddressValueType]
    internal static bt btData1;
    [FixedAddressValueType]
    internal static bt btData2;
    [FixedAddressValueType]
    internal static a.ao aoData4;
    [FixedAddressValueType]
    internal static _s__ThrowInfo throwInfo2;
    [FixedAddressValueType]
    internal static bu buData1;
    [FixedAddressValueType]
    internal static a.ao aoData5;
    [FixedAddressValueType]
    internal static bv bvData1;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor4;
    [FixedAddressValueType]
    internal static _s__ThrowInfo throwInfo3;
    [FixedAddressValueType]
    internal static bs bsData2;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor5;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator5;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor4;
    [FixedAddressValueType]
    internal static bw bwData1;
    [FixedAddressValueType]
    internal static bs bsData3;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor5;
    [FixedAddressValueType]
    internal static bv bvData2;
    [FixedAddressValueType]
    internal static aq aqData3;
    [FixedAddressValueType]
    internal static a.ao aoData6;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor6;
    [FixedAddressValueType]
    internal static bv bvData3;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor7;
    [FixedAddressValueType]
    internal static a.ao aoData7;
    [FixedAddressValueType]
    internal static a.ao aoData8;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor8;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor9;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator6;
    [FixedAddressValueType]
    internal static bv bvData4;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator7;
    [FixedAddressValueType]
    internal static _s__CatchableType catchableType2;
    [FixedAddressValueType]
    internal static _s__CatchableType catchableType3;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator8;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor6;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor10;
    [FixedAddressValueType]
    internal static bv bvData5;
    [FixedAddressValueType]
    internal static at atData2;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor7;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator9;
    [FixedAddressValueType]
    internal static bx bxData1;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor8;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator10;
    [FixedAddressValueType]
    internal static bv bvData6;
    [FixedAddressValueType]
    internal static _s__CatchableType catchableType4;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator11;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor9;
    [FixedAddressValueType]
    internal static a.ao aoData9;
    [FixedAddressValueType]
    internal static _s__ThrowInfo throwInfo4;
    [FixedAddressValueType]
    internal static bv bvData7;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator12;
    [FixedAddressValueType]
    internal static a.ao aoData10;
    [FixedAddressValueType]
    internal static aq aqData4;
    [FixedAddressValueType]
    internal static _s__CatchableType catchableType5;
    [FixedAddressValueType]
    internal static _s__CatchableType catchableType6;
    [FixedAddressValueType]
    internal static bw bwData2;
    [FixedAddressValueType]
    internal static ce ceData1;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor10;
    [FixedAddressValueType]
    internal static bt btData3;
    [FixedAddressValueType]
    internal static cf cfData1;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor11;
    [FixedAddressValueType]
    internal static a.ao aoData11;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor11;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor12;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor12;
    [FixedAddressValueType]
    internal static a.ao aoData12;
    /// <summary>
    /// The four progress states are set back to NotStarted by ResetInitStateA through
    /// ResetInitStateD.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress.State initStateD;
    [FixedAddressValueType]
    internal static b.Progress.State initStateB;
    [FixedAddressValueType]
    internal static b.Progress.State initStateA;
    [FixedAddressValueType]
    internal static b.Progress.State initStateC;
    [FixedAddressValueType]
    internal static b.fv handleHolder;
    [FixedAddressValueType]
    internal static std.bad_alloc badAllocInstance;
    [FixedAddressValueType]
    internal static ay ayData2;
    [FixedAddressValueType]
    internal static _s__RTTICompleteObjectLocator completeObjectLocator13;
    [FixedAddressValueType]
    internal static a.ap apData1;
    [FixedAddressValueType]
    internal static _s__RTTIClassHierarchyDescriptor classHierarchyDescriptor13;
    [FixedAddressValueType]
    internal static fx fxData1;
    [FixedAddressValueType]
    internal static _s__RTTIBaseClassDescriptor2 baseClassDescriptor13;
    /// <summary>
    /// A node of this type heads the cached-name list: its link lives at offset 4, where
    /// GetDemangledTypeName pushes new entries and where cleanup starts walking.
    /// </summary>
    [FixedAddressValueType]
    internal static __type_info_node __type_info_root_node;


    /// <summary>
    /// Each import below skips the runtime's unmanaged-code security stack walk and records the
    /// native last-error value after the call.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);


    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateActCtxW(tagACTCTXW* p0);


    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* __AdjustPointer(void* p0, PMD* p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _tiddata* _getptd();


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe FrameInfo* _CreateFrameInfo(FrameInfo* p0, void* p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _FindAndUnlinkFrame(FrameInfo* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Both registration entry points forward unchanged to _atexit_m_appdomain and return its
    /// result.
    /// </summary>
    internal static unsafe int _atexit_m(delegate*<void> _Function) {
        return _atexit_m_appdomain(_Function);
    }

    internal static unsafe int atexit(delegate*<void> _Function) {
        return _atexit_m_appdomain(_Function);
    }

    [SpecialName]
    internal static unsafe std.al* AssignAllocator(std.al* target, std.al* source) {
        return target;
    }

    /// <summary>
    /// The message record sits 12 bytes into the error object; with a capacity of 15 its text is
    /// read inline at offset 4, with 16 or more the pointer stored there is followed.
    /// </summary>
    internal static unsafe sbyte* LogicErrorWhat(std.logic_error* error)
    {
        std.bo* message = (std.bo*)((byte*)error + 12);
        sbyte* text;
        if (16u <= (uint)(*(int*)((byte*)message + 24)))
        {
            text = *(sbyte**)((byte*)message + 4);
        }
        else
        {
            text = (sbyte*)((byte*)message + 4);
        }
        return text;
    }

    /// <summary>
    /// Same lookup as LogicErrorWhat, applied at the same offsets.
    /// </summary>
    internal static unsafe sbyte* RuntimeErrorWhat(std.runtime_error* error)
    {
        std.bo* message = (std.bo*)((byte*)error + 12);
        sbyte* text;
        if (16u <= (uint)(*(int*)((byte*)message + 24)))
        {
            text = *(sbyte**)((byte*)message + 4);
        }
        else
        {
            text = (sbyte*)((byte*)message + 4);
        }
        return text;
    }

    /// <summary>
    /// Puts the record into the empty inline state, with capacity 15, length 0 and a zero first
    /// character, so every field is set before ta receives _Right with position 0 and count
    /// uint.MaxValue.
    /// </summary>
    [SpecialName]
    internal static unsafe std.bo* ConstructString(std.bo* str, std.bo* _Right)
    {
        *(int*)((byte*)str + 24) = 15;
        *(int*)((byte*)str + 20) = 0;
        *((sbyte*)str + 4) = 0;
        ta(str, _Right, 0u, uint.MaxValue);
        return str;
    }

    /// <summary>
    /// Same empty setup, then the length is found by scanning to the terminating zero: for "abc"
    /// the pointer advances three times, giving 3; an empty input skips the loop and gives 0.
    /// </summary>
    internal static unsafe std.bo* ConstructString(std.bo* str, sbyte* _Ptr)
    {
        *(int*)((byte*)str + 24) = 15;
        *(int*)((byte*)str + 20) = 0;
        *((sbyte*)str + 4) = 0;
        sbyte* ptr = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                ptr = ptr + 1;
            }
            while (*ptr != 0);
        }
        uint length = (uint)(int)(ptr - _Ptr);
        ta(str, _Ptr, length);
        return str;
    }

    /// <summary>
    /// A heap buffer is freed only when the capacity is 16 or more; resetting to the empty inline
    /// state afterwards means a second call sees capacity 15 and frees nothing.
    /// </summary>
    internal static unsafe void DestroyString(std.bo* str)
    {
        if (16u <= (uint)(*(int*)((byte*)str + 24)))
        {
            delete(*(void**)((byte*)str + 4));
        }
        *(int*)((byte*)str + 24) = 15;
        *(int*)((byte*)str + 20) = 0;
        *((sbyte*)str + 4) = 0;
    }

    /// <summary>
    /// StringData and StringPointer below apply the same capacity test and return the same pointer.
    /// </summary>
    internal static unsafe sbyte* StringCStr(std.bo* str)
    {
        sbyte* text;
        if (16u <= (uint)(*(int*)((byte*)str + 24)))
        {
            text = *(sbyte**)((byte*)str + 4);
        }
        else
        {
            text = (sbyte*)((byte*)str + 4);
        }
        return text;
    }

    /// <summary>
    /// Measures _Ptr the same way as ConstructString but does not reset str, which must already
    /// hold a valid record.
    /// </summary>
    internal static unsafe std.bo* AssignString(std.bo* str, sbyte* _Ptr)
    {
        sbyte* ptr = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                ptr = ptr + 1;
            }
            while (*ptr != 0);
        }
        uint length = (uint)(int)(ptr - _Ptr);
        return ta(str, _Ptr, length);
    }

    /// <summary>
    /// With _Built false the fields are only reset and nothing is freed. The terminator lands at
    /// offset 4 plus _Newsize, so _Newsize must stay at most 15 to fit the 16-byte inline area;
    /// with 5 the zero goes to offset 9.
    /// </summary>
    internal static unsafe void TidyString(std.bo* str, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
    {
        if (_Built)
        {
            if (16u <= (uint)(*(int*)((byte*)str + 24)))
            {
                std.bo* buffer = (std.bo*)((byte*)str + 4);
                // The heap pointer is read before memcpy_s overwrites its slot at offset 4 with
                // the first _Newsize characters; in the other order the block could no longer be
                // found to delete.
                sbyte* data = *(sbyte**)buffer;
                if (0u < _Newsize)
                {
                    memcpy_s(buffer, 16u, data, _Newsize);
                }
                delete(data);
            }
        }
        *(int*)((byte*)str + 24) = 15;
        *(int*)((byte*)str + 20) = (int)_Newsize;
        *((sbyte*)str + 4 + _Newsize) = 0;
    }

    internal static unsafe sbyte* StringData(std.bo* str)
    {
        sbyte* text;
        if (16u <= (uint)(*(int*)((byte*)str + 24)))
        {
            text = *(sbyte**)((byte*)str + 4);
        }
        else
        {
            text = (sbyte*)((byte*)str + 4);
        }
        return text;
    }

    internal static unsafe std.br* ConstructStringValue(std.br* value, std.bp* _Al)
    {
        return value;
    }

    internal static unsafe std.bp* ConstructAllocator(std.bp* allocator)
    {
        return allocator;
    }

    [SpecialName]
    internal static unsafe std.bp* ConstructAllocator(std.bp* allocator, std.bp* source)
    {
        return allocator;
    }

    /// <summary>
    /// Offset 20 holds the character count without the terminator.
    /// </summary>
    internal static unsafe uint StringSize(std.bo* str)
    {
        return (uint)(*(int*)((byte*)str + 20));
    }

    /// <summary>
    /// Returns true exactly when _Newsize is above zero; sizes above 4294967294, the same bound
    /// StringMaxSize reports, go to se first.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GrowString(std.bo* str, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
    {
        if (4294967294u < _Newsize)
        {
            se();
        }
        int result;
        // Three cases, checked in order: a request larger than the capacity goes to tl with the
        // current length; a trimming request under 16 moves the text inline; otherwise a zero size
        // goes to th.
        if ((uint)(*(int*)((byte*)str + 24)) < _Newsize)
        {
            tl(str, _Newsize, (uint)(*(int*)((byte*)str + 20)));
        }
        else if (_Trim && _Newsize < 16u)
        {
            // Keeps the shorter of the two lengths: a 20-character heap record trimmed to 10 keeps
            // 10 characters inline, one of 4 trimmed to 10 keeps 4. A zero size with _Trim true
            // takes this branch too, since 0 is under 16, so th is reached only when _Trim is
            // false.
            uint length;
            uint size = (uint)(*(int*)((byte*)str + 20));
            if (_Newsize < size)
            {
                length = _Newsize;
            }
            else
            {
                length = size;
            }
            TidyString(str, true, length);
        }
        else if (_Newsize == 0u)
        {
            th(str, 0u);
        }
        if (0u < _Newsize)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }

    internal static unsafe sbyte* StringPointer(std.bo* str)
    {
        sbyte* text;
        if (16u <= (uint)(*(int*)((byte*)str + 24)))
        {
            text = *(sbyte**)((byte*)str + 4);
        }
        else
        {
            text = (sbyte*)((byte*)str + 4);
        }
        return text;
    }

    /// <summary>
    /// The count argument is ignored; the block is released with delete.
    /// </summary>
    internal static unsafe void DeallocateChars(std.bp* allocator, sbyte* _Ptr, uint __unnamed001) {
        delete(_Ptr);
    }

    /// <summary>
    /// One below uint.MaxValue, matching the guard in GrowString.
    /// </summary>
    internal static unsafe uint StringMaxSize(std.bo* str) {
        return 4294967294u;
    }

    /// <summary>
    /// True when _Ptr lies in [start, start + length), compared as unsigned addresses: for inline
    /// text of length 3 at offset 4, offsets 4 to 6 count and offset 7, the terminator, does not.
    /// Spare capacity past the length is outside too.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInsideString(std.bo* str, sbyte* _Ptr)
    {
        std.bo* buffer;
        sbyte* start;
        sbyte* data;
        uint capacity = (uint)(*(int*)((byte*)str + 24));
        if (16u <= capacity)
        {
            buffer = (std.bo*)((byte*)str + 4);
            start = *(sbyte**)buffer;
        }
        else
        {
            buffer = (std.bo*)((byte*)str + 4);
            start = (sbyte*)buffer;
        }
        if ((nuint)(nint)_Ptr >= (nuint)(nint)start)
        {
            if (16u <= capacity)
            {
                data = *(sbyte**)buffer;
            }
            else
            {
                data = (sbyte*)buffer;
            }
            if ((nuint)(*(int*)((byte*)str + 20) + (nint)data) > (nuint)(nint)_Ptr)
            {
                return true;
            }
        }
        return false;
    }

    internal static unsafe uint AllocatorMaxSize(std.bp* allocator) {
        return 4294967295u;
    }

    internal static std._Secure_char_traits_tag SecureCharTraitsTag() {
        std._Secure_char_traits_tag tag = default(std._Secure_char_traits_tag);
        return tag;
    }

    /// <summary>
    /// memcpy_s receives _Size as the destination bound, so a _Count larger than _Size is refused
    /// instead of written.
    /// </summary>
    internal static unsafe sbyte* CopyCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count, std._Secure_char_traits_tag __unnamed004) {
        memcpy_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// memmove_s, unlike memcpy_s, handles source and destination ranges that overlap.
    /// </summary>
    internal static unsafe sbyte* MoveCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count, std._Secure_char_traits_tag __unnamed004) {
        memmove_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    internal static void ResetInitStateA() {
        initStateA = b.Progress.State.NotStarted;
    }

    internal static void ResetInitStateB() {
        initStateB = b.Progress.State.NotStarted;
    }

    internal static void ResetInitStateC() {
        initStateC = b.Progress.State.NotStarted;
    }

    internal static void ResetInitStateD() {
        initStateD = b.Progress.State.NotStarted;
    }

    /// <summary>
    /// A handle slot of -1 marks the context as not created and a cookie of 0 as not activated; the
    /// string root at offset 8 is allocated now so failure messages can be stored later.
    /// </summary>
    internal static unsafe b.ActivationContext* ConstructActivationContext(b.ActivationContext* context) {
        *(int*)context = -1;
        *(int*)((byte*)context + 4) = 0;
        ConstructStringRoot((ft*)((byte*)context + 8));
        return context;
    }

    internal static unsafe void ActivateContext(b.ActivationContext* context) {
        uint handle = (uint)(*(int*)context);
        // 4294967295 is -1 read as unsigned, the not-created marker; activation writes its cookie
        // into offset 4.
        if (handle != 4294967295u)
        {
            ActivateActCtx((void*)handle, (uint*)((byte*)context + 4));
        }
    }

    internal static unsafe void DeactivateContext(b.ActivationContext* context) {
        if (*(int*)context != -1)
        {
            b.ActivationContext* ptr;
            uint cookie = (uint)(*(int*)((byte*)context + 4));
            if (cookie != 0u)
            {
                // The cookie is cleared before DeactivateActCtx runs, so a repeated call finds 0
                // and returns without deactivating twice, even when this attempt fails.
                uint activeCookie = cookie;
                *(int*)((byte*)context + 4) = 0;
                // A zero result is failure: the message goes into the root at offset 8 and is
                // thrown from there.
                if (DeactivateActCtx(0u, activeCookie) == 0)
                {
                    ptr = (b.ActivationContext*)((byte*)context + 8);
                    SetStringRoot((ft*)ptr, "The C++ module failed to Deactivate WinSXS Activation Context.\n");
                    ThrowModuleLoadException(GetStringRoot((ft*)ptr));
                }
            }
        }
    }

    /// <summary>
    /// Deactivation comes before ReleaseActCtx, and the handle is set back to -1 so later calls do
    /// nothing; the string root at offset 8 stays allocated.
    /// </summary>
    internal static unsafe void ReleaseContext(b.ActivationContext* context) {
        if (*(int*)context != -1)
        {
            DeactivateContext(context);
            ReleaseActCtx((void*)*(int*)context);
            *(int*)context = -1;
        }
    }

    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadHandler(b.LanguageSupport* support)
    {
        // The message is placed in the support's root before registration; OnDomainUnload is the
        // handler passed to RegisterModuleUninitializer.
        SetStringRoot((ft*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(OnDomainUnload));
    }

    internal static void InvokeAppExitCallback() {
        _app_exit_callback();
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnDomainUnload(object source, EventArgs arguments) {
        // Interlocked.Exchange sets uninitializedFlag to 1 and returns its old value, so the exit
        // callback runs at most once, even across threads, on the first call that finds
        // initializedFlag set; a call with initializedFlag still 0 leaves uninitializedFlag
        // untouched because && short-circuits.
        if (initializedFlag != 0 && Interlocked.Exchange(ref uninitializedFlag, 1) == 0)
        {
            _app_exit_callback();
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void CleanupAfterFailure(b.LanguageSupport* support, Exception innerException)
    {
        // If the exit callback throws, the original failure and the new exception go together to
        // ThrowNestedModuleLoadException; a throw of a non-Exception object arrives as
        // RuntimeWrappedException and is passed as null.
        try
        {
            InvokeAppExitCallback();
        }
        catch (RuntimeWrappedException)
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
        catch (Exception ex)
        {
            ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void InitializeLanguageSupport(b.LanguageSupport* support)
    {
        // The message is set before ajl runs so the catch blocks can read it back with
        // GetStringRoot; on failure cleanup runs first, then ThrowModuleLoadException receives the
        // message and the caught exception, or null for a non-Exception throw.
        try
        {
            SetStringRoot((ft*)support, "The C++ module failed to load.\n");
            ajl(support);
        }
        catch (RuntimeWrappedException)
        {
            CleanupAfterFailure(support, null);
            ThrowModuleLoadException(GetStringRoot((ft*)support), (Exception)null);
        }
        catch (Exception ex)
        {
            CleanupAfterFailure(support, ex);
            ThrowModuleLoadException(GetStringRoot((ft*)support), ex);
        }
    }

    internal static unsafe b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* support)
    {
        ConstructStringRoot((ft*)support);
        return support;
    }

    internal static unsafe void DestroyLanguageSupport(b.LanguageSupport* support) {
        DestroyStringRoot((ft*)support);
    }

    [DebuggerStepThrough]
    internal static unsafe ft* ConstructStringRoot(ft* root)
    {
        // A normal GCHandle with no target is allocated and its IntPtr stored in the first pointer
        // slot; SetStringRoot and GetStringRoot work only on a root built here.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = intPtr.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    internal static unsafe void DestroyStringRoot(ft* root)
    {
        // Frees the handle and nulls the slot; the root must not be read afterwards.
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(void**)root = null;
    }

    [DebuggerStepThrough]
    internal static unsafe ft* SetStringRoot(ft* root, string text)
    {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle gCHandle = (GCHandle)intPtr;
        // Replacing the target keeps the new string reachable through the handle and stops holding
        // the old one.
        gCHandle.Target = text;
        return root;
    }

    internal static unsafe string GetStringRoot(ft* root)
    {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (string)gCHandle.Target;
    }

    internal static unsafe void RegisterExitHandler() {
        // Hands the address of the static method akb to _atexit_m_appdomain.
        _atexit_m_appdomain(&akb);
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureInitialized()
    {
        // ajw runs only when ajx reports false, and the result is ajx asked again, so a failed ajw
        // shows up as false.
        if (!ajx())
        {
            ajw();
        }
        return ajx();
    }

    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        // When initialization succeeds, 128 bytes are allocated for 32 entries of 4 bytes each,
        // the pointer size this class's offsets assume; begin equal to end marks the list empty.
        // __clean_type_info_names is registered first, and 1 is returned either way.
        bool expected = true;
        if (EnsureInitialized() == expected)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)intPtr.ToPointer();
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
            _atexit_m_appdomain(&__clean_type_info_names);
        }
        return 1;
    }

    /// <summary>
    /// The handle slot is zeroed before akj runs, so GetHandleValue treats the holder as empty
    /// until a handle is stored there.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void ConstructHandleHolder(b.fv* holder, object value)
    {
        *(int*)holder = 0;
        akj(holder, value);
    }

    [DebuggerStepThrough]
    internal static unsafe ValueType GetHandleValue(b.fv* holder)
    {
        // A stored value of 0 means no handle and yields null; otherwise the value is turned back
        // into a GCHandle and returned boxed.
        uint handle = (uint)(*(int*)holder);
        if (handle != 0u)
        {
            IntPtr intPtr = new IntPtr(handle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    internal static unsafe type_info* AssignTypeInfo(type_info* target, type_info* rhs) {
        return target;
    }

    internal static unsafe sbyte* GetTypeName(type_info* type, __type_info_node* __ptype_info_node) {
        return GetDemangledTypeName(type, __ptype_info_node);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TypeInfoEquals(type_info* type, type_info* rhs)
    {
        int result;
        // Names are compared as zero-terminated text starting at offset 9, so two descriptors are
        // equal when their name bytes match, even at different addresses.
        if (strcmp((sbyte*)((byte*)rhs + 9), (sbyte*)((byte*)type + 9)) == 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return (byte)result != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TypeInfoNotEquals(type_info* type, type_info* rhs)
    {
        int result;
        // The inverse of TypeInfoEquals: 1 when strcmp reports any difference.
        if (strcmp((sbyte*)((byte*)rhs + 9), (sbyte*)((byte*)type + 9)) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }

    internal static unsafe int TypeInfoBefore(type_info* type, type_info* rhs)
    {
        int result;
        // Returns 1 when rhs's name sorts after this one's: with names "A" and "B", strcmp("B",
        // "A") is positive, so A is before B; equal names give 0.
        if (1 <= strcmp((sbyte*)((byte*)rhs + 9), (sbyte*)((byte*)type + 9)))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static unsafe sbyte* GetRawTypeName(type_info* type) {
        // Reads from offset 8, one byte before the name text that the comparisons and the
        // demangler use at offset 9.
        return (sbyte*)((byte*)type + 8);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe sbyte* GetDemangledTypeName(type_info* __unnamed000, __type_info_node* __ptype_info_node)
    {
        // Offset 4 caches the demangled name; 0 means not yet built, and a null demangler result
        // returns null without caching anything.
        if (*(int*)((byte*)__unnamed000 + 4) == 0)
        {
            uint length;
            void* demangled = __unDNameHelper(null, (sbyte*)((byte*)__unnamed000 + 9), 0, 0);
            if (demangled == null)
            {
                return null;
            }
            length = strlen((sbyte*)demangled);
            bool foundText = false;
            // Trailing spaces (character 32) are overwritten with zeros, and length ends as the
            // index of the last kept character. For "int " the loop zeros index 3 and stops at 't'
            // with length 2, so length + 2 = 4 bytes hold "int" and its terminator.
            while (length > 0u)
            {
                length = length - 1u;
                if (*((sbyte*)demangled + length) != 32)
                {
                    foundText = true;
                    break;
                }
                *((sbyte*)demangled + length) = 0;
            }
            // With no kept character, unchecked uint arithmetic turns 0 - 1 into uint.MaxValue,
            // and the later length + 2 wraps to 1, room for the empty string's terminator.
            if (!foundText)
            {
                length = length - 1u;
            }
            __type_info_node* node;
            void* name;
            bool locked = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // The lock is taken inside an empty try's finally block, where a thread abort
                // cannot interrupt it, and thread affinity ties the native lock to this OS thread
                // until the outer finally releases both.
                try
                {
                }
                finally
                {
                    Thread.BeginThreadAffinity();
                    _lock(14);
                    locked = true;
                }
                // Tested again under the lock because another thread may have filled the cache
                // between the first test and acquiring the lock.
                if (*(int*)((byte*)__unnamed000 + 4) == 0)
                {
                    node = (__type_info_node*)malloc(8u);
                    if (node != null)
                    {
                        // The name pointer is stored before its null test, so a failed malloc
                        // writes null and leaves the cache empty for a later call to retry.
                        name = malloc(length + 2u);
                        *(void**)((byte*)__unnamed000 + 4) = name;
                        if (name != null)
                        {
                            // After copying, the new node takes the cached pointer and is pushed
                            // at the front: its link gets the root's old link at offset 4, then
                            // the root points to it.
                            if (strcpy_s((sbyte*)name, length + 2u, (sbyte*)demangled) != 0)
                            {
                                _invoke_watson(null, null, null, 0u, 0u);
                            }
                            *(void**)node = *(void**)((byte*)__unnamed000 + 4);
                            *(void**)((byte*)node + 4) = *(void**)((byte*)__ptype_info_node + 4);
                            *(void**)((byte*)__ptype_info_node + 4) = node;
                        }
                        else
                        {
                            free(node);
                        }
                    }
                }
                // The demangler's buffer is freed on every path that reaches here, whether or not
                // a node was added.
                free(demangled);
            }
            finally
            {
                if (locked)
                {
                    _unlock(14);
                    Thread.EndThreadAffinity();
                }
            }
        }
        // May still be null if either allocation failed.
        return *(sbyte**)((byte*)__unnamed000 + 4);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void __clean_type_info_names_internal(__type_info_node* p_type_info_root_node)
    {
        __type_info_node* node;
        __type_info_node* next;
        bool locked = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Thread.BeginThreadAffinity();
                _lock(14);
                locked = true;
            }
            // Walks from the root's link at offset 4, reading each node's next link before freeing
            // its name and the node itself, all under the same lock as GetDemangledTypeName.
            node = *(__type_info_node**)((byte*)p_type_info_root_node + 4);
            next = null;
            while (node != null)
            {
                next = *(__type_info_node**)((byte*)node + 4);
                free(*(void**)node);
                free(node);
                node = next;
            }
        }
        finally
        {
            if (locked)
            {
                _unlock(14);
                Thread.EndThreadAffinity();
            }
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe int ___CxxRegisterExceptionObject(void* ppExcept, void* pStorage)
    {
        bool registered = false;
        if (ppExcept != null)
        {
            EHExceptionRecord* record;
            // Only a non-null record pointer is registered; otherwise pStorage's two saved slots
            // at offset 8 are set to -1.
            uint recordAddress = (uint)(*(int*)ppExcept);
            if (recordAddress != 0u)
            {
                record = *(EHExceptionRecord**)ppExcept;
                // When the code at offset 0 matches, offset 16 holds 3 and offset 28 holds 0, the
                // per-thread record at offset 136 is used instead; in effect the swap happens
                // exactly when offset 28 is 0, since that test also satisfies the OR.
                if (*(int*)record == -529697949 && *(int*)((byte*)record + 16) == 3)
                {
                    if (*(int*)((byte*)record + 20) == 26820608 || *(int*)((byte*)record + 28) == 0)
                    {
                        if (*(int*)((byte*)record + 28) == 0)
                        {
                            record = *(EHExceptionRecord**)((byte*)_getptd() + 136);
                        }
                    }
                }
                // The per-thread values at offsets 136 and 140 are saved into pStorage before the
                // chosen record replaces the one at 136.
                _CreateFrameInfo((FrameInfo*)pStorage, *(void**)((byte*)record + 24));
                *(int*)((byte*)pStorage + 8) = *(int*)((byte*)_getptd() + 136);
                *(int*)((byte*)pStorage + 8 + 4) = *(int*)((byte*)_getptd() + 140);
                *(EHExceptionRecord**)((byte*)_getptd() + 136) = record;
                registered = true;
            }
        }
        if (!registered)
        {
            *(int*)((byte*)pStorage + 8) = -1;
            *(int*)((byte*)pStorage + 8 + 4) = -1;
        }
        // The per-thread counter at offset 144 is lowered by one and held at 0, so 0 stays 0;
        // ___CxxDetectRethrow raises the same counter.
        int* counter = (int*)((byte*)_getptd() + 144);
        *counter = *counter + -1;
        if (*(int*)((byte*)_getptd() + 144) < 0)
        {
            *(int*)((byte*)_getptd() + 144) = 0;
        }
        return 1;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe int ___CxxDetectRethrow(void* ppExcept)
    {
        if (ppExcept == null)
        {
            return 0;
        }
        EHExceptionRecord* ptr = *(EHExceptionRecord**)ppExcept;
        // Applies the same record test as ___CxxRegisterExceptionObject; only a match with 0 at
        // offset 28 raises the counter at 144 and returns 1, every other case returns 0.
        if (*(int*)ptr == -529697949 && *(int*)((byte*)ptr + 16) == 3)
        {
            if (*(int*)((byte*)ptr + 20) == 26820608 || *(int*)((byte*)ptr + 28) == 0)
            {
                if (*(int*)((byte*)ptr + 28) == 0)
                {
                    int* counter = (int*)((byte*)_getptd() + 144);
                    *counter = *counter + 1;
                    return 1;
                }
            }
        }
        return 0;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // The module is found through the type b.ThisModule, so tokens resolve against the module
        // that defines it.
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The pointer's value is taken as a 32-bit metadata token, resolved to a method in that
        // module, and its native entry point returned as a callable pointer.
        RuntimeMethodHandle methodHandle = GetThisModuleHandle().ResolveMethodHandle((int)methodToken);
        IntPtr functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
