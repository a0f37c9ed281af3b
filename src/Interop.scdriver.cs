/*
 * Binds managed code to a native C++ database driver, the C runtime and a few Windows functions
 * through P/Invoke, and wraps those bindings in helpers that manage native object lifetimes. Each
 * native object lives behind a caller-provided slot whose first pointer-sized word holds its
 * address. A Create helper allocates the size the class reports, stores the address in the slot
 * and then runs the native constructor; the matching Destroy or Delete helper runs a bound
 * destructor and releases the block, with delete for commands and recordsets and OperatorDelete
 * for the others. Other slots hold GCHandle values for managed commands or callbacks, so
 * native-side structures can refer back to them until the handle is freed. Server errors travel
 * through a byte buffer that is cleared, registered with the native side and checked afterward by
 * ThrowIfServerError.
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
    /// Every static below carries FixedAddressValueType, so its storage keeps one address for its
    /// whole lifetime and a native pointer to it stays valid; of these, the methods here write only
    /// moduleConstantA, moduleConstantB, positiveInfinity, infinityCopy, initializedFlag,
    /// uninitializedFlag and initFlag.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer1;
    [FixedAddressValueType]
    internal static int moduleConstantA;
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer2;
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer3;
    [FixedAddressValueType]
    internal static int moduleConstantB;
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer4;
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer5;
    [FixedAddressValueType]
    internal static int moduleCounter;
    [FixedAddressValueType]
    internal static int uninitializedFlag;
    [FixedAddressValueType]
    internal static double positiveInfinity;
    [FixedAddressValueType]
    internal static double infinityCopy;
    [FixedAddressValueType]
    internal static bool initFlag;
    [FixedAddressValueType]
    internal static int initializedFlag;
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    [FixedAddressValueType]
    internal static uint moduleCounterUnsigned;
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer6;


    /// <summary>
    /// The driver bindings that use ThisCall take the native object as their first argument, p0.
    /// CreateCommand always passes a raw address here, not a slot, and the memory must be
    /// uninitialized and at least CCommand_GetSize bytes long.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "??0CCommand@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_ctor(void* p0);


    /// <summary>
    /// Runs the destructor only and releases no memory; DestroyCommand frees the block right after
    /// this call.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "??1CCommand@scdriver@@UAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_dtor(void* p0);


    /// <summary>
    /// Arguments are the command object, a native connection object and a null-terminated text
    /// buffer; the text has to stay valid for the duration of the call.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?PrepareText@CCommand@scdriver@@QAEXPAVCConnection@2@PBD@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_PrepareText(void* p0, void* p1, sbyte* p2);


    [DllImport("scdriver.dll", EntryPoint = "?PrepareProcedure@CCommand@scdriver@@QAEXPAVCConnection@2@PBD@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_PrepareProcedure(void* p0, void* p1, sbyte* p2);


    /// <summary>
    /// This overload supplies a value buffer p4 together with its byte count size, while the
    /// overload below declares a parameter with only a name, direction and data type.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?AddParameter@CCommand@scdriver@@QAEXPBDW4DBPARAMETER_DIRECTION@2@W4DATA_TYPE@2@PAXH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_AddParameter(void* p0, sbyte* p1, scdriverNative.DBPARAMETER_DIRECTION p2, scdriverNative.DATA_TYPE p3, void* p4, int size);


    [DllImport("scdriver.dll", EntryPoint = "?AddParameter@CCommand@scdriver@@QAEXPBDW4DBPARAMETER_DIRECTION@2@W4DATA_TYPE@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_AddParameter(void* p0, sbyte* p1, scdriverNative.DBPARAMETER_DIRECTION p2, scdriverNative.DATA_TYPE p3);


    /// <summary>
    /// The sbyte result carries a native bool, so callers treat any nonzero value as success; p2
    /// receives the data type and p3/p4 describe the buffer that receives the value.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?GetParameter@CCommand@scdriver@@QAE_NPBDPAW4DATA_TYPE@2@PAXH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CCommand_GetParameter(void* p0, sbyte* p1, scdriverNative.DATA_TYPE* p2, void* p3, int p4);


    /// <summary>
    /// p1 is a native recordset object that the command fills, so it must already be built with
    /// CRecordset_ctor, for example through CreateRecordset and then dereferencing its slot.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Open@CCommand@scdriver@@QAEXPAVCRecordset@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_Open(void* p0, void* p1);


    /// <summary>
    /// get_class_size is a static export with no object argument, which is why it is bound with
    /// StdCall and no parameters; the Create helpers use its result as the allocation size.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CCommand@scdriver@@SAHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CCommand_GetSize();


    /// <summary>
    /// Receives the address of the error buffer set up by InitializeExceptionNode; only the pointer
    /// crosses over, so that buffer must outlive the registration.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?SetExceptionHandler@@YGXPAD@Z", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void SetExceptionHandler(sbyte* p0);


    [DllImport("scdriver.dll", EntryPoint = "??0CRecordset@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CRecordset@scdriver@@SAHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CRecordset_GetSize();


    /// <summary>
    /// Cancel and GetCompletionStatus take the native connection itself, not a slot.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Cancel@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_Cancel(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?GetCompletionStatus@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_GetCompletionStatus(void* p0);


    /// <summary>
    /// The delegate is marshaled to a native function pointer, and the native side can call it only
    /// while the delegate remains reachable; a GCHandle such as the one CreateCallbackRoot
    /// allocates keeps it alive. p3 is passed through untouched.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?SetConnectionStateCallback@CConnection@scdriver@@QAEXW4CONNECTION_EVENT@2@P6GXPAV12@PAX@Z2@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_SetConnectionStateCallback(void* p0, scdriverNative.CONNECTION_EVENT p1, scdriverNative.CONNECTION_STATE_CALLBACK p2, void* p3);


    /// <summary>
    /// Takes the same CONNECTION_EVENT value that was passed to SetConnectionStateCallback.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?ResetConnectionStateCallback@CConnection@scdriver@@QAEXW4CONNECTION_EVENT@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_ResetConnectionStateCallback(void* p0, scdriverNative.CONNECTION_EVENT p1);


    [DllImport("scdriver.dll", EntryPoint = "??0CBulkImportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkImportFile_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CBulkImportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkImportFile_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CBulkImportFile@scdriver@@QAEHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CBulkImportFile_GetSize();


    /// <summary>
    /// Besides the import object and a native connection, it takes three null-terminated strings
    /// and a BULK_TRANSFER_CALLBACK delegate, which must also stay reachable while the native side
    /// can still call it.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Import@CBulkImportFile@scdriver@@QAEXPAVCConnection@2@PBD11P6GXABH2@Z@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkImportFile_Import(void* p0, void* p1, sbyte* p2, sbyte* p3, sbyte* p4, scdriverNative.BULK_TRANSFER_CALLBACK p5);


    [DllImport("scdriver.dll", EntryPoint = "??0CBulkExportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkExportFile_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CBulkExportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkExportFile_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CBulkExportFile@scdriver@@QAEHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CBulkExportFile_GetSize();


    /// <summary>
    /// Same argument shape as CBulkImportFile_Import: three strings plus a transfer callback.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Export@CBulkExportFile@scdriver@@QAEXPAVCConnection@2@PBD11P6GXABH2@Z@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkExportFile_Export(void* p0, void* p1, sbyte* p2, sbyte* p3, sbyte* p4, scdriverNative.BULK_TRANSFER_CALLBACK p5);


    [DllImport("scdriver.dll", EntryPoint = "??0CConnection@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CConnection@scdriver@@UAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_dtor(void* p0);


    /// <summary>
    /// The text and the two integers are passed through unchanged; their meaning is defined only on
    /// the native side.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Connect@CConnection@scdriver@@QAEXPBDHJ@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_Connect(void* p0, sbyte* p1, int p2, int p3);


    [DllImport("scdriver.dll", EntryPoint = "?Close@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_Close(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?BeginTransaction@CConnection@scdriver@@QAEXW4TRAN_ISOLATION_LEVEL@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_BeginTransaction(void* p0, scdriverNative.TRAN_ISOLATION_LEVEL p1);


    /// <summary>
    /// p2 and p3 are a byte buffer and its length, handed to the native side together.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Execute@CConnection@scdriver@@QAEXPBDPAEH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_Execute(void* p0, sbyte* p1, byte* p2, int p3);


    /// <summary>
    /// p1 is input text, and p2 is a caller-owned char buffer whose capacity is passed in p3.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?ShowDQL@CConnection@scdriver@@QAEXPBDPADH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_ShowDQL(void* p0, sbyte* p1, sbyte* p2, int p3);


    [DllImport("scdriver.dll", EntryPoint = "?SetLanguage@CConnection@scdriver@@QAEXW4CONNECTION_LANG@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_SetLanguage(void* p0, scdriverNative.CONNECTION_LANG p1);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CConnection@scdriver@@SAHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CConnection_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "??1CRecordset@scdriver@@UAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Next@CRecordset@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_Next(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?GetFieldCount@CRecordset@scdriver@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe int CRecordset_GetFieldCount(void* p0);


    /// <summary>
    /// Returns a raw pointer into native data, so the managed FIELD_INFO layout must match the
    /// native struct byte for byte.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?GetFieldInfo@CRecordset@scdriver@@QAEPAUFIELD_INFO@2@H@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe FIELD_INFO* CRecordset_GetFieldInfo(void* p0, int p1);


    /// <summary>
    /// Like the other native bools, this comes back as an sbyte; IsRecordsetEOF converts it to a
    /// bool by testing for nonzero.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?IsEOF@CRecordset@scdriver@@QAE_NXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CRecordset_IsEOF(void* p0);


    /// <summary>
    /// All five outputs are written through pointers; the three flags are native bools returned as
    /// sbytes.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?GetSchemaInfo@CRecordset@scdriver@@QAEXPAHPA_KPA_N22@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_GetSchemaInfo(void* p0, int* p1, long* p2, sbyte* p3, sbyte* p4, sbyte* p5);


    /// <summary>
    /// Unlike the recordset calls, the field stream bindings take the typed stream pointer itself,
    /// so GetFieldSize and IsFieldNull pass it through without reading a slot.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?GetFieldSize@CFieldStream@scdriver@@QBEHXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe int CFieldStream_GetFieldSize(scdriverNative.CFieldStream* p0);


    [DllImport("scdriver.dll", EntryPoint = "?IsNull@CFieldStream@scdriver@@QAE_NXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CFieldStream_IsNull(scdriverNative.CFieldStream* p0);


    /// <summary>
    /// size is in/out: the caller passes the capacity of data and reads the resulting size back
    /// through the same int.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?ReadField@CFieldStream@scdriver@@QAE_NPAXPAH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CFieldStream_ReadField(scdriverNative.CFieldStream* p0, void* data, int* size);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CEmbeddedDB@scdriver@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern int CEmbeddedDB_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "??0CEmbeddedDB@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Create@CEmbeddedDB@scdriver@@QAEXPBD0@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Create(void* p0, sbyte* p1, sbyte* p2);


    /// <summary>
    /// The four integer arguments are forwarded as given; nothing here checks their ranges.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?OpenShared@CEmbeddedDB@scdriver@@QAEXPBD0HHHH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_OpenShared(void* p0, sbyte* p1, sbyte* p2, int p3, int p4, int p5, int p6);


    [DllImport("scdriver.dll", EntryPoint = "?Close@CEmbeddedDB@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Close(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Shutdown@CEmbeddedDB@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Shutdown(void* p0);


    /// <summary>
    /// Attaches the embedded database to an already-constructed native connection object.
    /// </summary>
    [DllImport("scdriver.dll", EntryPoint = "?Connect@CEmbeddedDB@scdriver@@QAEXPAVCConnection@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Connect(void* p0, void* p1);


    [DllImport("scdriver.dll", EntryPoint = "?AbortTransaction@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_AbortTransaction(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?CommitTransaction@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CConnection_CommitTransaction(void* p0);


    /// <summary>
    /// The C runtime lock pair is keyed by an index; every _lock needs a matching _unlock with the
    /// same value.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _unlock(int _File);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _lock(int _File);


    /// <summary>
    /// Binds the runtime's global operator new by its decorated name; CreateConnection,
    /// CreateBulkImport, CreateBulkExport and CreateEmbeddedDB allocate through it.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??2@YAPAXI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* OperatorNew(uint p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int strcpy_s(sbyte* p0, uint p1, sbyte* p2);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* malloc(uint p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);


    [DllImport("USER32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PostMessageA(HWND__* p0, uint p1, uint p2, int p3);


    /// <summary>
    /// The global operator delete; blocks from OperatorNew are released here, never through free.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPAX@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void OperatorDelete(void* p0);


    /// <summary>
    /// The activation context calls work as a trio: ActivateActCtx writes a cookie through p1,
    /// DeactivateActCtx takes flags and that cookie, and ReleaseActCtx drops the context handle.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ReleaseActCtx(void* p0);


    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DeactivateActCtx(uint p0, uint p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int clock();


    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ActivateActCtx(void* p0, uint* p1);


    [DllImport("msvcm80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?ThrowModuleLoadException@<CrtImplementationDetails>@@YAXP$AAVString@System@@P$AAVException@3@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0, System.Exception p1);


    [DllImport("msvcm80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?ThrowModuleLoadException@<CrtImplementationDetails>@@YAXP$AAVString@System@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0);


    [DllImport("msvcm80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?DoDllLanguageSupportValidation@<CrtImplementationDetails>@@YAXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DoDllLanguageSupportValidation();


    [DllImport("msvcm80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?ThrowNestedModuleLoadException@<CrtImplementationDetails>@@YAXP$AAVException@System@@0@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowNestedModuleLoadException(System.Exception p0, System.Exception p1);


    /// <summary>
    /// Registers a managed EventHandler through the runtime's module support library, which invokes
    /// it when the module is torn down.
    /// </summary>
    [DllImport("msvcm80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?RegisterModuleUninitializer@<CrtImplementationDetails>@@YAXP$AAVEventHandler@System@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer(System.EventHandler p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?terminate@@YAXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();


    /// <summary>
    /// Calls the installed new handler with the requested size; a nonzero result is the handler's
    /// signal that the allocation may be retried.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _callnewh(uint p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint strlen(sbyte* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int strcmp(sbyte* p0, sbyte* p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* __unDNameHelper(sbyte* p0, sbyte* p1, int p2, ushort p3);


    /// <summary>
    /// Called only through _invoke_watson_if_error, which passes the expression, function, file and
    /// line strings through unchanged.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _invoke_watson(char* p0, char* p1, char* p2, uint p3, uint p4);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_inconsistency@@YAXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _inconsistency();


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _IsExceptionObjectToBeDestroyed(void* p0);


    /// <summary>
    /// _ValidateRead and _ValidateWrite check a pointer and a byte count and report the result as
    /// an int.
    /// </summary>
    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_ValidateRead@@YAHPBXI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _ValidateRead(void* p0, uint p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_ValidateWrite@@YAHPAXI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _ValidateWrite(void* p0, uint p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memmove(void* p0, void* p1, uint p2);

    /// <summary>
    /// Each Unbox helper uses a direct unboxing cast, so the boxed type must match exactly: a boxed
    /// int passed to UnboxInt64 throws InvalidCastException, and a null value throws
    /// NullReferenceException.
    /// </summary>
    internal static short UnboxInt16(object value) {
        return (short)value;
    }

    internal static ushort UnboxUInt16(object value) {
        return (ushort)value;
    }

    internal static int UnboxInt32(object value) {
        return (int)value;
    }

    internal static uint UnboxUInt32(object value) {
        return (uint)value;
    }

    internal static long UnboxInt64(object value) {
        return (long)value;
    }

    internal static ulong UnboxUInt64(object value) {
        return (ulong)value;
    }

    internal static double UnboxDouble(object value) {
        return (double)value;
    }

    internal static float UnboxSingle(object value) {
        return (float)value;
    }

    /// <summary>
    /// Stores a fixed value in moduleConstantA; no method in this class reads it back.
    /// </summary>
    internal static void InitializeModuleConstantA() {
        moduleConstantA = 32;
    }

    /// <summary>
    /// Allocates a normal GCHandle for the delegate and stores the handle's value in the root's
    /// first word, which keeps the delegate from being collected while the root holds it;
    /// GetCallback reads the delegate back from that word.
    /// </summary>
    internal static unsafe CallbackRoot* CreateCallbackRoot(CallbackRoot* root, scdriverNative.CONNECTION_STATE_CALLBACK callback) {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(callback);
        *(void**)root = intPtr.ToPointer();
        return root;
    }

    /// <summary>
    /// Copies one byte, the first char of _Right, into _Left.
    /// </summary>
    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right) {
        *_Left = *_Right;
    }

    /// <summary>
    /// Walks forward to the terminating zero and returns the distance from the start. For "abc" the
    /// pointer stops on the terminator after three steps, giving 3; for an empty string the first
    /// byte is already zero, so the loop is skipped and the result is 0.
    /// </summary>
    internal static unsafe uint StringLength(sbyte* _First) {
        sbyte* ptr = _First;
        if (*_First != 0)
        {
            do
            {
                ptr = ptr + 1;
            }
            while (*ptr != 0);
        }
        return (uint)(ptr - _First);
    }

    /// <summary>
    /// The destination capacity _Size_in_bytes and the copy count _Count go to memcpy_s, whose
    /// status is dropped; callers get the destination pointer back, not an error code.
    /// </summary>
    internal static unsafe sbyte* CopyChars(sbyte* _First1, uint _Size_in_bytes, sbyte* _First2, uint _Count) {
        memcpy_s(_First1, _Size_in_bytes, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// Differs from CopyChars only by using memmove_s, which gives correct results even when the
    /// source and destination ranges overlap.
    /// </summary>
    internal static unsafe sbyte* MoveChars(sbyte* _First1, uint _Size_in_bytes, sbyte* _First2, uint _Count) {
        memmove_s(_First1, _Size_in_bytes, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// Same call as CopyChars; only the parameter name of the capacity differs.
    /// </summary>
    internal static unsafe sbyte* CopyCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count) {
        memcpy_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// Same call as MoveChars, here under the Secure name.
    /// </summary>
    internal static unsafe sbyte* MoveCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count) {
        memmove_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    /// <summary>
    /// Zeroing the first byte makes the buffer an empty string, which ThrowIfServerError reads as
    /// no error; run this before RegisterExceptionHandler so a stale message is not reported.
    /// </summary>
    internal static unsafe scdriverNative._node_exception* InitializeExceptionNode(scdriverNative._node_exception* node) {
        *(sbyte*)node = 0;
        return node;
    }

    /// <summary>
    /// Passes the same buffer address to SetExceptionHandler, the buffer that ThrowIfServerError
    /// later inspects.
    /// </summary>
    internal static unsafe void RegisterExceptionHandler(scdriverNative._node_exception* node) {
        SetExceptionHandler((sbyte*)node);
    }

    /// <summary>
    /// Checks the first byte only; if it is nonzero, the whole buffer is read as an ANSI string up
    /// to its terminator and thrown as a ServerException, so a buffer holding "timeout" throws with
    /// that message. The buffer is not cleared, so a second call without InitializeExceptionNode
    /// throws again.
    /// </summary>
    internal static unsafe void ThrowIfServerError(scdriverNative._node_exception* node) {
        if (*(sbyte*)node != 0)
        {
            throw new Obbetec.Data.ObbetecClient.ServerException(Marshal.PtrToStringAnsi((IntPtr)node));
        }
    }

    internal static unsafe scdriverNative.CRecordset* CreateRecordset(scdriverNative.CRecordset* recordset) {
        new scdriverNative.Dependency();
        void* native = @new((uint)CRecordset_GetSize());
        *(void**)recordset = native;
        CRecordset_ctor(native);
        return recordset;
    }

    /// <summary>
    /// Same pattern as CreateRecordset, sized by CCommand_GetSize; DestroyCommand is the matching
    /// release.
    /// </summary>
    internal static unsafe scdriverNative.CCommand* CreateCommand(scdriverNative.CCommand* command) {
        new scdriverNative.Dependency();
        void* native = @new((uint)CCommand_GetSize());
        *(void**)command = native;
        CCommand_ctor(native);
        return command;
    }

    /// <summary>
    /// Runs the destructor and frees the block, but the slot still holds the old address afterward,
    /// so this must run at most once for each CreateCommand.
    /// </summary>
    internal static unsafe void DestroyCommand(scdriverNative.CCommand* command) {
        CCommand_dtor(*(void**)command);
        delete(*(void**)command);
    }

    internal static void InitializeModuleConstantB() {
        moduleConstantB = 32;
    }

    /// <summary>
    /// Stores a GCHandle to the command in the wrapper's first word; that handle must later be
    /// freed by DeleteConnectionWrapper or DestroyConnectionWrapper.
    /// </summary>
    internal static unsafe Obbetec.Data.ObbetecClient.ConnectionWrapper* CreateConnectionWrapper(Obbetec.Data.ObbetecClient.ConnectionWrapper* wrapper, Obbetec.Data.ObbetecClient.ObbetecCommand command) {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(command);
        *(void**)wrapper = intPtr.ToPointer();
        return wrapper;
    }

    /// <summary>
    /// Frees the handle and nulls the slot, then also releases the wrapper memory itself when bit 0
    /// of flags is set: flags 1 or 3 free it, while 0 or 2 leave it. The return value is the
    /// wrapper address either way. A second call finds a null slot, and converting a zero IntPtr to
    /// a GCHandle throws InvalidOperationException.
    /// </summary>
    internal static unsafe void* DeleteConnectionWrapper(Obbetec.Data.ObbetecClient.ConnectionWrapper* wrapper, uint flags) {
        IntPtr intPtr = new IntPtr(*(void**)wrapper);
        GCHandle handle = (GCHandle)intPtr;
        handle.Free();
        *(void**)wrapper = null;
        if ((flags & 1u) != 0u)
        {
            delete(wrapper);
        }
        return wrapper;
    }

    /// <summary>
    /// The same handle release as DeleteConnectionWrapper, without any flags check or memory
    /// release.
    /// </summary>
    internal static unsafe void DestroyConnectionWrapper(Obbetec.Data.ObbetecClient.ConnectionWrapper* wrapper) {
        IntPtr intPtr = new IntPtr(*(void**)wrapper);
        GCHandle handle = (GCHandle)intPtr;
        handle.Free();
        *(void**)wrapper = null;
    }

    /// <summary>
    /// Reads the handle from the root's first word and casts its target, which throws
    /// InvalidCastException if the handle holds anything other than a CONNECTION_STATE_CALLBACK.
    /// </summary>
    internal static unsafe scdriverNative.CONNECTION_STATE_CALLBACK GetCallback(CallbackRoot* root) {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle handle = (GCHandle)intPtr;
        return (scdriverNative.CONNECTION_STATE_CALLBACK)handle.Target;
    }

    /// <summary>
    /// Same GCHandle slot pattern as CreateConnectionWrapper; DestroyCommandRoot frees the handle
    /// and GetCommand reads it.
    /// </summary>
    internal static unsafe CommandRoot* CreateCommandRoot(CommandRoot* root, Obbetec.Data.ObbetecClient.ObbetecCommand command) {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(command);
        *(void**)root = intPtr.ToPointer();
        return root;
    }

    /// <summary>
    /// Nulls the slot after freeing, so a repeated call throws InvalidOperationException when it
    /// converts the zero value back to a GCHandle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void DestroyCommandRoot(CommandRoot* root)
    {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle handle = (GCHandle)intPtr;
        handle.Free();
        *(void**)root = null;
    }

    /// <summary>
    /// Valid only between CreateCommandRoot and DestroyCommandRoot; after destruction the slot is
    /// null and the GCHandle conversion throws.
    /// </summary>
    internal static unsafe Obbetec.Data.ObbetecClient.ObbetecCommand GetCommand(CommandRoot* root) {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle handle = (GCHandle)intPtr;
        return (Obbetec.Data.ObbetecClient.ObbetecCommand)handle.Target;
    }

    /// <summary>
    /// Unlike the recordset and command helpers, this one allocates with OperatorNew, so its blocks
    /// must go back through OperatorDelete, as DestroyConnection and DeleteConnection do.
    /// </summary>
    internal static unsafe scdriverNative.CConnection* CreateConnection(scdriverNative.CConnection* connection) {
        new scdriverNative.Dependency();
        void* native = OperatorNew((uint)CConnection_GetSize());
        *(void**)connection = native;
        CConnection_ctor(native);
        return connection;
    }

    /// <summary>
    /// Destructor first, then release; the slot keeps the old address afterward.
    /// </summary>
    internal static unsafe void DestroyConnection(scdriverNative.CConnection* connection) {
        CConnection_dtor(*(void**)connection);
        OperatorDelete(*(void**)connection);
    }

    /// <summary>
    /// Same construct-in-slot pattern as CreateConnection, sized by CBulkImportFile_GetSize and
    /// released by DestroyBulkImport.
    /// </summary>
    internal static unsafe scdriverNative.CBulkImportFile* CreateBulkImport(scdriverNative.CBulkImportFile* import) {
        new scdriverNative.Dependency();
        void* native = OperatorNew((uint)CBulkImportFile_GetSize());
        *(void**)import = native;
        CBulkImportFile_ctor(native);
        return import;
    }

    internal static unsafe void DestroyBulkImport(scdriverNative.CBulkImportFile* import) {
        CBulkImportFile_dtor(*(void**)import);
        OperatorDelete(*(void**)import);
    }

    /// <summary>
    /// The export counterpart of CreateBulkImport, sized by CBulkExportFile_GetSize and released by
    /// DestroyBulkExport.
    /// </summary>
    internal static unsafe scdriverNative.CBulkExportFile* CreateBulkExport(scdriverNative.CBulkExportFile* export) {
        new scdriverNative.Dependency();
        void* native = OperatorNew((uint)CBulkExportFile_GetSize());
        *(void**)export = native;
        CBulkExportFile_ctor(native);
        return export;
    }

    internal static unsafe void DestroyBulkExport(scdriverNative.CBulkExportFile* export) {
        CBulkExportFile_dtor(*(void**)export);
        OperatorDelete(*(void**)export);
    }

    /// <summary>
    /// Destroys the native connection and frees its block, then, when bit 0 of flags is set, also
    /// frees the slot with OperatorDelete. The slot therefore has to come from OperatorNew in that
    /// case; the returned address must not be used once it has been freed.
    /// </summary>
    internal static unsafe void* DeleteConnection(scdriverNative.CConnection* connection, uint flags) {
        CConnection_dtor(*(void**)connection);
        OperatorDelete(*(void**)connection);
        if ((flags & 1u) != 0u)
        {
            OperatorDelete(connection);
        }
        return connection;
    }

    internal static unsafe int GetFieldSize(scdriverNative.CFieldStream* stream) {
        return CFieldStream_GetFieldSize(stream);
    }

    /// <summary>
    /// The native bool arrives as an sbyte; any nonzero value counts as null.
    /// </summary>
    internal static unsafe bool IsFieldNull(scdriverNative.CFieldStream* stream) {
        return CFieldStream_IsNull(stream) != 0;
    }

    /// <summary>
    /// Releases with delete, which forwards to free, matching CreateRecordset's allocation path
    /// rather than OperatorNew.
    /// </summary>
    internal static unsafe void DestroyRecordset(scdriverNative.CRecordset* recordset) {
        CRecordset_dtor(*(void**)recordset);
        delete(*(void**)recordset);
    }

    internal static unsafe bool IsRecordsetEOF(scdriverNative.CRecordset* recordset) {
        return CRecordset_IsEOF(*(void**)recordset) != 0;
    }

    /// <summary>
    /// Forwards the five output pointers unchanged after reading the native recordset address from
    /// the slot.
    /// </summary>
    internal static unsafe void GetRecordsetSchemaInfo(scdriverNative.CRecordset* recordset, int* rows, long* affected_rows, sbyte* allow_add, sbyte* allow_edit, sbyte* allow_delete) {
        CRecordset_GetSchemaInfo(*(void**)recordset, rows, affected_rows, allow_add, allow_edit, allow_delete);
    }

    /// <summary>
    /// Like DeleteConnection, but both the native block and, when bit 0 of flags is set, the slot
    /// are released with delete instead of OperatorDelete.
    /// </summary>
    internal static unsafe void* DeleteRecordset(scdriverNative.CRecordset* recordset, uint flags) {
        CRecordset_dtor(*(void**)recordset);
        delete(*(void**)recordset);
        if ((flags & 1u) != 0u)
        {
            delete(recordset);
        }
        return recordset;
    }

    /// <summary>
    /// Allocates through OperatorNew and constructs in place; DestroyEmbeddedDB and
    /// DeleteEmbeddedDB release the block with OperatorDelete.
    /// </summary>
    internal static unsafe scdriverNative.CEmbeddedDB* CreateEmbeddedDB(scdriverNative.CEmbeddedDB* database) {
        new scdriverNative.Dependency();
        void* native = OperatorNew((uint)CEmbeddedDB_GetSize());
        *(void**)database = native;
        CEmbeddedDB_ctor(native);
        return database;
    }

    /// <summary>
    /// Releases only the memory of the native object; the slot keeps its old address afterward.
    /// </summary>
    internal static unsafe void DestroyEmbeddedDB(scdriverNative.CEmbeddedDB* database) {
        OperatorDelete(*(void**)database);
    }

    /// <summary>
    /// Frees the native block, and with bit 0 of flags set also frees the slot through
    /// OperatorDelete, then returns the slot address.
    /// </summary>
    internal static unsafe void* DeleteEmbeddedDB(scdriverNative.CEmbeddedDB* database, uint flags) {
        OperatorDelete(*(void**)database);
        if ((flags & 1u) != 0u)
        {
            OperatorDelete(database);
        }
        return database;
    }

    internal static void InitializePositiveInfinity() {
        positiveInfinity = double.PositiveInfinity;
    }

    /// <summary>
    /// Copies whatever positiveInfinity holds at the time of the call, so the copy is infinite only
    /// if InitializePositiveInfinity ran first; otherwise it stays at the default 0.0.
    /// </summary>
    internal static void InitializeInfinityCopy() {
        infinityCopy = positiveInfinity;
    }

    internal static void ResetInitializedFlag() {
        initializedFlag = 0;
    }

    internal static void ResetUninitializedFlag() {
        uninitializedFlag = 0;
    }

    internal static void ResetInitFlag() {
        initFlag = false;
    }

    /// <summary>
    /// Forwards to the C runtime free, so it suits blocks from malloc; blocks from OperatorNew go
    /// through OperatorDelete instead.
    /// </summary>
    internal static unsafe void delete(void* p) {
        free(p);
    }

    /// <summary>
    /// Acts only on a nonzero error code, such as a failure status from memcpy_s; a result of 0
    /// returns without calling _invoke_watson.
    /// </summary>
    internal static unsafe void _invoke_watson_if_error(int _ExpressionError, char* _Expression, char* _Function, char* _File, uint _Line, uint _Reserved) {
        if (_ExpressionError != 0)
        {
            _invoke_watson(_Expression, _Function, _File, _Line, _Reserved);
        }
    }

    /// <summary>
    /// Returns a fixed size, and the reliability contract declares that the call cannot corrupt
    /// state.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static int ___CxxQueryExceptionSize() {
        return 16;
    }

    internal static unsafe void OperatorDeleteWrapper(void* p) {
        OperatorDelete(p);
    }

    internal static unsafe void* OperatorNewWrapper(uint cb) {
        return @new(cb);
    }
}
