using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1 {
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
    internal static unsafe sbyte* textPointer1;
    [FixedAddressValueType]
    internal static at atData1;
    [FixedAddressValueType]
    internal static int moduleConstantA;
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
    internal static unsafe sbyte* textPointer2;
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
    internal static b.Progress.State initStateD;
    [FixedAddressValueType]
    internal static double infinityCopy;
    [FixedAddressValueType]
    internal static bool initFlag;
    [FixedAddressValueType]
    internal static b.Progress.State initStateB;
    [FixedAddressValueType]
    internal static int initializedFlag;
    [FixedAddressValueType]
    internal static b.Progress.State initStateA;
    [FixedAddressValueType]
    internal static b.Progress.State initStateC;
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static b.fv handleHolder;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    [FixedAddressValueType]
    internal static uint moduleCounterUnsigned;
    [FixedAddressValueType]
    internal static unsafe sbyte* textPointer6;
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
    [FixedAddressValueType]
    internal static __type_info_node __type_info_root_node;


    [DllImport("scdriver.dll", EntryPoint = "??0CCommand@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CCommand@scdriver@@UAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?PrepareText@CCommand@scdriver@@QAEXPAVCConnection@2@PBD@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_PrepareText(void* p0, void* p1, sbyte* p2);


    [DllImport("scdriver.dll", EntryPoint = "?PrepareProcedure@CCommand@scdriver@@QAEXPAVCConnection@2@PBD@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_PrepareProcedure(void* p0, void* p1, sbyte* p2);


    [DllImport("scdriver.dll", EntryPoint = "?AddParameter@CCommand@scdriver@@QAEXPBDW4DBPARAMETER_DIRECTION@2@W4DATA_TYPE@2@PAXH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_AddParameter(void* __unnamed000, sbyte* __unnamed001, scdriverNative.DBPARAMETER_DIRECTION __unnamed002, scdriverNative.DATA_TYPE __unnamed003, void* __unnamed004, int size);


    [DllImport("scdriver.dll", EntryPoint = "?AddParameter@CCommand@scdriver@@QAEXPBDW4DBPARAMETER_DIRECTION@2@W4DATA_TYPE@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_AddParameter(void* p0, sbyte* p1, scdriverNative.DBPARAMETER_DIRECTION p2, scdriverNative.DATA_TYPE p3);


    [DllImport("scdriver.dll", EntryPoint = "?GetParameter@CCommand@scdriver@@QAE_NPBDPAW4DATA_TYPE@2@PAXH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CCommand_GetParameter(void* p0, sbyte* p1, scdriverNative.DATA_TYPE* p2, void* p3, int p4);


    [DllImport("scdriver.dll", EntryPoint = "?Open@CCommand@scdriver@@QAEXPAVCRecordset@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CCommand_Open(void* p0, void* p1);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CCommand@scdriver@@SAHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CCommand_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "?SetExceptionHandler@@YGXPAD@Z", CallingConvention = CallingConvention.StdCall)]
    public static extern unsafe void SetExceptionHandler(sbyte* p0);


    [DllImport("scdriver.dll", EntryPoint = "??0CRecordset@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CRecordset@scdriver@@SAHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CRecordset_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "?Cancel@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _Cancel(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?GetCompletionStatus@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _GetCompletionStatus(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?SetConnectionStateCallback@CConnection@scdriver@@QAEXW4CONNECTION_EVENT@2@P6GXPAV12@PAX@Z2@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _SetConnectionStateCallback(void* p0, scdriverNative.CONNECTION_EVENT p1, scdriverNative.CONNECTION_STATE_CALLBACK p2, void* p3);


    [DllImport("scdriver.dll", EntryPoint = "?ResetConnectionStateCallback@CConnection@scdriver@@QAEXW4CONNECTION_EVENT@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _ResetConnectionStateCallback(void* p0, scdriverNative.CONNECTION_EVENT p1);


    [DllImport("scdriver.dll", EntryPoint = "??0CBulkImportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkImportFile_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CBulkImportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkImportFile_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CBulkImportFile@scdriver@@QAEHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CBulkImportFile_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "?Import@CBulkImportFile@scdriver@@QAEXPAVCConnection@2@PBD11P6GXABH2@Z@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkImportFile_Import(void* p0, void* p1, sbyte* p2, sbyte* p3, sbyte* p4, scdriverNative.BULK_TRANSFER_CALLBACK p5);


    [DllImport("scdriver.dll", EntryPoint = "??0CBulkExportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkExportFile_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CBulkExportFile@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkExportFile_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CBulkExportFile@scdriver@@QAEHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int CBulkExportFile_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "?Export@CBulkExportFile@scdriver@@QAEXPAVCConnection@2@PBD11P6GXABH2@Z@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CBulkExportFile_Export(void* p0, void* p1, sbyte* p2, sbyte* p3, sbyte* p4, scdriverNative.BULK_TRANSFER_CALLBACK p5);


    [DllImport("scdriver.dll", EntryPoint = "??0CConnection@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "??1CConnection@scdriver@@UAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Connect@CConnection@scdriver@@QAEXPBDHJ@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _Connect(void* p0, sbyte* p1, int p2, int p3);


    [DllImport("scdriver.dll", EntryPoint = "?Close@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _Close(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?BeginTransaction@CConnection@scdriver@@QAEXW4TRAN_ISOLATION_LEVEL@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _BeginTransaction(void* p0, scdriverNative.TRAN_ISOLATION_LEVEL p1);


    [DllImport("scdriver.dll", EntryPoint = "?Execute@CConnection@scdriver@@QAEXPBDPAEH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _Execute(void* p0, sbyte* p1, byte* p2, int p3);


    [DllImport("scdriver.dll", EntryPoint = "?ShowDQL@CConnection@scdriver@@QAEXPBDPADH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _ShowDQL(void* p0, sbyte* p1, sbyte* p2, int p3);


    [DllImport("scdriver.dll", EntryPoint = "?SetLanguage@CConnection@scdriver@@QAEXW4CONNECTION_LANG@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _SetLanguage(void* p0, scdriverNative.CONNECTION_LANG p1);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CConnection@scdriver@@SAHXZ", CallingConvention = CallingConvention.StdCall)]
    public static extern int _GetSize();


    [DllImport("scdriver.dll", EntryPoint = "??1CRecordset@scdriver@@UAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_dtor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Next@CRecordset@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_Next(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?GetFieldCount@CRecordset@scdriver@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe int CRecordset_GetFieldCount(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?GetFieldInfo@CRecordset@scdriver@@QAEPAUFIELD_INFO@2@H@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe scdriverNative.FIELD_INFO* CRecordset_GetFieldInfo(void* p0, int p1);


    [DllImport("scdriver.dll", EntryPoint = "?IsEOF@CRecordset@scdriver@@QAE_NXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CRecordset_IsEOF(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?GetSchemaInfo@CRecordset@scdriver@@QAEXPAHPA_KPA_N22@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CRecordset_GetSchemaInfo(void* p0, int* p1, long* p2, sbyte* p3, sbyte* p4, sbyte* p5);


    [DllImport("scdriver.dll", EntryPoint = "?GetFieldSize@CFieldStream@scdriver@@QBEHXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe int CFieldStream_GetFieldSize(scdriverNative.CFieldStream* p0);


    [DllImport("scdriver.dll", EntryPoint = "?IsNull@CFieldStream@scdriver@@QAE_NXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CFieldStream_IsNull(scdriverNative.CFieldStream* p0);


    [DllImport("scdriver.dll", EntryPoint = "?ReadField@CFieldStream@scdriver@@QAE_NPAXPAH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe sbyte CFieldStream_ReadField(scdriverNative.CFieldStream* p0, void* data, int* size);


    [DllImport("scdriver.dll", EntryPoint = "?get_class_size@CEmbeddedDB@scdriver@@QAEHXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern int CEmbeddedDB_GetSize();


    [DllImport("scdriver.dll", EntryPoint = "??0CEmbeddedDB@scdriver@@QAE@XZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_ctor(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Create@CEmbeddedDB@scdriver@@QAEXPBD0@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Create(void* p0, sbyte* p1, sbyte* p2);


    [DllImport("scdriver.dll", EntryPoint = "?OpenShared@CEmbeddedDB@scdriver@@QAEXPBD0HHHH@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_OpenShared(void* p0, sbyte* p1, sbyte* p2, int p3, int p4, int p5, int p6);


    [DllImport("scdriver.dll", EntryPoint = "?Close@CEmbeddedDB@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Close(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Shutdown@CEmbeddedDB@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Shutdown(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?Connect@CEmbeddedDB@scdriver@@QAEXPAVCConnection@2@@Z", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void CEmbeddedDB_Connect(void* p0, void* p1);


    [DllImport("scdriver.dll", EntryPoint = "?AbortTransaction@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _AbortTransaction(void* p0);


    [DllImport("scdriver.dll", EntryPoint = "?CommitTransaction@CConnection@scdriver@@QAEXXZ", CallingConvention = CallingConvention.ThisCall)]
    public static extern unsafe void _CommitTransaction(void* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _unlock(int _File);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _lock(int _File);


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


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);


    [DllImport("USER32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PostMessageA(HWND__* p0, uint p1, uint p2, int p3);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPAX@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void OperatorDelete(void* p0);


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


    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateActCtxW(tagACTCTXW* p0);


    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);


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


    [DllImport("msvcm80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?RegisterModuleUninitializer@<CrtImplementationDetails>@@YAXP$AAVEventHandler@System@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer(System.EventHandler p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?terminate@@YAXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();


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


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _invoke_watson(char* p0, char* p1, char* p2, uint p3, uint p4);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* __AdjustPointer(void* p0, PMD* p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_inconsistency@@YAXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _inconsistency();


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _IsExceptionObjectToBeDestroyed(void* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_ValidateRead@@YAHPBXI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _ValidateRead(void* p0, uint p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _tiddata* _getptd();


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe FrameInfo* _CreateFrameInfo(FrameInfo* p0, void* p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_ValidateWrite@@YAHPAXI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _ValidateWrite(void* p0, uint p1);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _FindAndUnlinkFrame(FrameInfo* p0);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memmove(void* p0, void* p1, uint p2);


    [DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    internal static unsafe int _atexit_m(delegate*<void> _Function) {
        return _atexit_m_appdomain(_Function);
    }

    internal static unsafe int atexit(delegate*<void> _Function) {
        return _atexit_m_appdomain(_Function);
    }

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

    [SpecialName]
    internal static unsafe std.al* AssignAllocator(std.al* target, std.al* source) {
        return target;
    }

    internal static void InitializeModuleConstantA() {
        moduleConstantA = 32;
    }

    internal static unsafe af* CreateCallbackRoot(af* root, scdriverNative.CONNECTION_STATE_CALLBACK callback) {
        // The GCHandle keeps the callback delegate reachable while native code holds its pointer;
        // GetCallback reads it back through the same slot.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(callback);
        *(void**)root = intPtr.ToPointer();
        return root;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right) {
        *_Left = *_Right;
    }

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
        return (uint)(int)(ptr - _First);
    }

    internal static unsafe sbyte* CopyChars(sbyte* _First1, uint _Size_in_bytes, sbyte* _First2, uint _Count) {
        memcpy_s(_First1, _Size_in_bytes, _First2, _Count);
        return _First1;
    }

    internal static unsafe sbyte* MoveChars(sbyte* _First1, uint _Size_in_bytes, sbyte* _First2, uint _Count) {
        memmove_s(_First1, _Size_in_bytes, _First2, _Count);
        return _First1;
    }

    internal static unsafe sbyte* LogicErrorWhat(std.logic_error* error)
    {
        // The string object starts at offset 12 of the exception. The short-string rule applies:
        // with a capacity (offset 24) of 16 or more, offset 4 holds a heap pointer; otherwise the
        // characters sit inline at offset 4.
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

    [SpecialName]
    internal static unsafe std.bo* ConstructString(std.bo* str, std.bo* _Right)
    {
        *(int*)((byte*)str + 24) = 15;
        *(int*)((byte*)str + 20) = 0;
        *((sbyte*)str + 4) = 0;
        // uint.MaxValue as the count means "the whole of _Right from position 0".
        ta(str, _Right, 0u, uint.MaxValue);
        return str;
    }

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

    internal static unsafe void DestroyString(std.bo* str)
    {
        // Only a string with capacity 16 or more owns a heap buffer; a short string is just reset.
        if (16u <= (uint)(*(int*)((byte*)str + 24)))
        {
            delete(*(void**)((byte*)str + 4));
        }
        *(int*)((byte*)str + 24) = 15;
        *(int*)((byte*)str + 20) = 0;
        *((sbyte*)str + 4) = 0;
    }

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

    internal static unsafe void TidyString(std.bo* str, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
    {
        if (_Built)
        {
            if (16u <= (uint)(*(int*)((byte*)str + 24)))
            {
                std.bo* buffer = (std.bo*)((byte*)str + 4);
                sbyte* data = *(sbyte**)buffer;
                if (0u < _Newsize)
                {
                    // When the string shrinks back to short mode, the first _Newsize characters
                    // are copied from the heap into the 16-byte inline buffer before the heap
                    // buffer is freed. _Newsize must be 15 or less to leave room for the
                    // terminator.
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

    internal static unsafe uint StringSize(std.bo* str)
    {
        return (uint)(*(int*)((byte*)str + 20));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GrowString(std.bo* str, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
    {
        // 4294967294 is the largest size StringMaxSize allows; anything beyond it goes to se.
        if (4294967294u < _Newsize)
        {
            se();
        }
        int result;
        // The string grows only when the new size exceeds capacity; trimming happens only when
        // _Trim is set and the new size fits inline. The return value is true when _Newsize is
        // non-zero.
        if ((uint)(*(int*)((byte*)str + 24)) < _Newsize)
        {
            tl(str, _Newsize, (uint)(*(int*)((byte*)str + 20)));
        }
        else if (_Trim && _Newsize < 16u)
        {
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

    internal static unsafe void DeallocateChars(std.bp* allocator, sbyte* _Ptr, uint __unnamed001) {
        delete(_Ptr);
    }

    internal static unsafe uint StringMaxSize(std.bo* str) {
        return 4294967294u;
    }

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
            // True only when _Ptr lies within [start, start + length); the terminator position
            // doesn't count as inside.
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

    internal static unsafe sbyte* CopyCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count) {
        memcpy_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    internal static unsafe sbyte* MoveCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count) {
        memmove_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    internal static std._Secure_char_traits_tag SecureCharTraitsTag() {
        std._Secure_char_traits_tag tag = default(std._Secure_char_traits_tag);
        return tag;
    }

    internal static unsafe sbyte* CopyCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count, std._Secure_char_traits_tag __unnamed004) {
        memcpy_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    internal static unsafe sbyte* MoveCharsSecure(sbyte* _First1, uint _Size, sbyte* _First2, uint _Count, std._Secure_char_traits_tag __unnamed004) {
        memmove_s(_First1, _Size, _First2, _Count);
        return _First1;
    }

    internal static unsafe scdriverNative._node_exception* InitializeExceptionNode(scdriverNative._node_exception* node) {
        *(sbyte*)node = 0;
        return node;
    }

    internal static unsafe void RegisterExceptionHandler(scdriverNative._node_exception* node) {
        SetExceptionHandler((sbyte*)node);
    }

    internal static unsafe void ThrowIfServerError(scdriverNative._node_exception* node) {
        if (*(sbyte*)node != 0)
        {
            // A non-zero first byte means the native side wrote an error message into the node
            // registered with SetExceptionHandler.
            throw new Obbetec.Data.ObbetecClient.ServerException(Marshal.PtrToStringAnsi((IntPtr)node));
        }
    }

    internal static unsafe scdriverNative.CRecordset* CreateRecordset(scdriverNative.CRecordset* recordset) {
        // Each Create method makes a Dependency before it allocates. The native object is sized by
        // the driver's get_class_size, so allocation follows the driver's own layout, and the
        // wrapper holds only the pointer.
        new scdriverNative.Dependency();
        void* native = @new((uint)CRecordset_GetSize());
        *(void**)recordset = native;
        CRecordset_ctor(native);
        return recordset;
    }

    internal static unsafe scdriverNative.CCommand* CreateCommand(scdriverNative.CCommand* command) {
        new scdriverNative.Dependency();
        void* native = @new((uint)CCommand_GetSize());
        *(void**)command = native;
        CCommand_ctor(native);
        return command;
    }

    internal static unsafe void DestroyCommand(scdriverNative.CCommand* command) {
        CCommand_dtor(*(void**)command);
        // Commands and recordsets are freed through delete (CRT free) after their destructor runs,
        // while connections, bulk files and embedded databases use OperatorDelete; each Destroy
        // must use the same allocator as its Create.
        delete(*(void**)command);
    }

    internal static void InitializeModuleConstantB() {
        moduleConstantB = 32;
    }

    internal static unsafe Obbetec.Data.ObbetecClient.ConnectionWrapper* CreateConnectionWrapper(Obbetec.Data.ObbetecClient.ConnectionWrapper* wrapper, Obbetec.Data.ObbetecClient.ObbetecCommand command) {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(command);
        *(void**)wrapper = intPtr.ToPointer();
        return wrapper;
    }

    internal static unsafe void* DeleteConnectionWrapper(Obbetec.Data.ObbetecClient.ConnectionWrapper* wrapper, uint flags) {
        // The pointer is a GCHandle made by CreateConnectionWrapper. Freeing it lets the command
        // be collected, and the slot is nulled so the handle can't be freed twice.
        IntPtr intPtr = new IntPtr(*(void**)wrapper);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(void**)wrapper = null;
        // Bit 0 of flags asks for the wrapper's own memory to be freed as well, on top of
        // releasing what it holds.
        if ((flags & 1u) != 0u)
        {
            delete(wrapper);
        }
        return wrapper;
    }

    internal static unsafe void DestroyConnectionWrapper(Obbetec.Data.ObbetecClient.ConnectionWrapper* wrapper) {
        IntPtr intPtr = new IntPtr(*(void**)wrapper);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(void**)wrapper = null;
    }

    internal static unsafe scdriverNative.CONNECTION_STATE_CALLBACK GetCallback(af* root) {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (scdriverNative.CONNECTION_STATE_CALLBACK)gCHandle.Target;
    }

    internal static unsafe am* CreateCommandRoot(am* root, Obbetec.Data.ObbetecClient.ObbetecCommand command) {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(command);
        *(void**)root = intPtr.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    internal static unsafe void DestroyCommandRoot(am* root)
    {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(void**)root = null;
    }

    internal static unsafe Obbetec.Data.ObbetecClient.ObbetecCommand GetCommand(am* root) {
        IntPtr intPtr = new IntPtr(*(void**)root);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Obbetec.Data.ObbetecClient.ObbetecCommand)gCHandle.Target;
    }

    internal static unsafe scdriverNative.CConnection* CreateConnection(scdriverNative.CConnection* connection) {
        new scdriverNative.Dependency();
        void* native = OperatorNew((uint)_GetSize());
        *(void**)connection = native;
        ctor(native);
        return connection;
    }

    internal static unsafe void DestroyConnection(scdriverNative.CConnection* connection) {
        dtor(*(void**)connection);
        OperatorDelete(*(void**)connection);
    }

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

    internal static unsafe void* DeleteConnection(scdriverNative.CConnection* connection, uint flags) {
        dtor(*(void**)connection);
        OperatorDelete(*(void**)connection);
        // This follows the same flag rule: bit 0 also frees the wrapper storage, after the native
        // connection it points to has been freed.
        if ((flags & 1u) != 0u)
        {
            OperatorDelete(connection);
        }
        return connection;
    }

    internal static unsafe int GetFieldSize(scdriverNative.CFieldStream* stream) {
        return CFieldStream_GetFieldSize(stream);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFieldNull(scdriverNative.CFieldStream* stream) {
        int result;
        if (CFieldStream_IsNull(stream) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }

    internal static unsafe void DestroyRecordset(scdriverNative.CRecordset* recordset) {
        CRecordset_dtor(*(void**)recordset);
        delete(*(void**)recordset);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRecordsetEOF(scdriverNative.CRecordset* recordset) {
        int result;
        if (CRecordset_IsEOF(*(void**)recordset) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return (byte)result != 0;
    }

    internal static unsafe void GetRecordsetSchemaInfo(scdriverNative.CRecordset* self, int* recordset, long* affected_rows, sbyte* allow_add, sbyte* allow_edit, sbyte* allow_delete) {
        CRecordset_GetSchemaInfo(*(void**)self, recordset, affected_rows, allow_add, allow_edit, allow_delete);
    }

    internal static unsafe void* DeleteRecordset(scdriverNative.CRecordset* recordset, uint flags) {
        CRecordset_dtor(*(void**)recordset);
        delete(*(void**)recordset);
        if ((flags & 1u) != 0u)
        {
            delete(recordset);
        }
        return recordset;
    }

    internal static unsafe scdriverNative.CEmbeddedDB* CreateEmbeddedDB(scdriverNative.CEmbeddedDB* database) {
        new scdriverNative.Dependency();
        void* native = OperatorNew((uint)CEmbeddedDB_GetSize());
        *(void**)database = native;
        CEmbeddedDB_ctor(native);
        return database;
    }

    internal static unsafe void DestroyEmbeddedDB(scdriverNative.CEmbeddedDB* database) {
        // No native destructor runs here, unlike the other Destroy methods; only the memory is
        // returned.
        OperatorDelete(*(void**)database);
    }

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

    internal static unsafe b.ActivationContext* ConstructActivationContext(b.ActivationContext* context) {
        *(int*)context = -1;
        *(int*)((byte*)context + 4) = 0;
        ConstructStringRoot((ft*)((byte*)context + 8));
        return context;
    }

    internal static unsafe void ActivateContext(b.ActivationContext* context) {
        uint handle = (uint)(*(int*)context);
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
                uint activeCookie = cookie;
                *(int*)((byte*)context + 4) = 0;
                if (DeactivateActCtx(0u, activeCookie) == 0)
                {
                    ptr = (b.ActivationContext*)((byte*)context + 8);
                    SetStringRoot((ft*)ptr, "The C++ module failed to Deactivate WinSXS Activation Context.\n");
                    ThrowModuleLoadException(GetStringRoot((ft*)ptr));
                }
            }
        }
    }

    internal static unsafe void ReleaseContext(b.ActivationContext* context) {
        if (*(int*)context != -1)
        {
            // The context is deactivated before it is released, and the handle is set back to -1
            // so that a second call does nothing.
            DeactivateContext(context);
            ReleaseActCtx((void*)*(int*)context);
            *(int*)context = -1;
        }
    }

    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadHandler(b.LanguageSupport* support)
    {
        // The message is set before the registration call, so a failure while registering reports
        // this text.
        SetStringRoot((ft*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(OnDomainUnload));
    }

    internal static void InvokeAppExitCallback() {
        _app_exit_callback();
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnDomainUnload(object source, EventArgs arguments) {
        // This runs only after initialization has finished, and the Interlocked exchange makes
        // sure the exit callbacks run at most once even if several unload events fire.
        if (initializedFlag != 0 && Interlocked.Exchange(ref uninitializedFlag, 1) == 0)
        {
            _app_exit_callback();
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void CleanupAfterFailure(b.LanguageSupport* support, Exception innerException)
    {
        // If the exit callbacks throw during cleanup after a failed load, that failure is nested
        // with the original one, so neither cause is lost.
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
        try
        {
            // The message is set before any work starts, so a load failure at any later step
            // reports this text.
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
        // The handle starts with a null target; SetStringRoot later swaps in the message without
        // making a new handle.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = intPtr.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    internal static unsafe void DestroyStringRoot(ft* root)
    {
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
        _atexit_m_appdomain(&akb);
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureInitialized()
    {
        // Initialization is attempted only if ajx reports false, and ajx is asked again
        // afterwards, so the caller sees whether it succeeded.
        if (!ajx())
        {
            ajw();
        }
        return ajx();
    }

    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        bool expected = true;
        if (EnsureInitialized() == expected)
        {
            // 128 bytes holds 32 four-byte function pointers, the size recorded just below; begin
            // and end start equal, which means an empty list.
            IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)intPtr.ToPointer();
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
            // The type-name list is freed through the same per-domain exit list, so the demangled
            // names are released when the domain shuts down.
            _atexit_m_appdomain(&__clean_type_info_names);
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static unsafe void ConstructHandleHolder(b.fv* holder, object value)
    {
        *(int*)holder = 0;
        akj(holder, value);
    }

    [DebuggerStepThrough]
    internal static unsafe ValueType GetHandleValue(b.fv* holder)
    {
        // A zero handle means the holder is empty, and the method returns null for it.
        uint handle = (uint)(*(int*)holder);
        if (handle != 0u)
        {
            IntPtr intPtr = new IntPtr(handle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    internal static unsafe void delete(void* p) {
        free(p);
    }

    internal static unsafe type_info* AssignTypeInfo(type_info* target, type_info* rhs) {
        return target;
    }

    internal static unsafe void _invoke_watson_if_error(int _ExpressionError, char* _Expression, char* _Function, char* _File, uint _Line, uint _Reserved) {
        if (_ExpressionError != 0)
        {
            _invoke_watson(_Expression, _Function, _File, _Line, _Reserved);
        }
    }

    internal static unsafe sbyte* GetTypeName(type_info* type, __type_info_node* __ptype_info_node) {
        return GetDemangledTypeName(type, __ptype_info_node);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TypeInfoEquals(type_info* type, type_info* rhs)
    {
        int result;
        // Names are compared from offset 9, the decorated name after its leading byte, while
        // GetRawTypeName returns offset 8.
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
        // This returns 1 only when rhs's name sorts strictly after type's name.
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
        return (sbyte*)((byte*)type + 8);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe sbyte* GetDemangledTypeName(type_info* __unnamed000, __type_info_node* __ptype_info_node)
    {
        // Offset 4 caches the demangled name; zero means it hasn't been produced yet.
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
            // When every character is a space the loop ends with length 0 and foundText false, so
            // this step wraps length to uint.MaxValue; the malloc below then asks for length + 2,
            // which wraps back to 1 byte.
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
                // Taking the lock in the finally of an empty try means a thread abort can't land
                // between _lock and locked = true, so the outer finally always knows whether to
                // unlock.
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    // Thread affinity is begun before the CRT lock because that lock belongs to
                    // the OS thread, and the managed thread must not move to another OS thread
                    // while it is held.
                    Thread.BeginThreadAffinity();
                    _lock(14);
                    locked = true;
                }
                // The name slot is checked again under the lock because another thread may have
                // filled it between the first unlocked check and taking lock 14; only the first
                // thread to arrive allocates and links a node.
                if (*(int*)((byte*)__unnamed000 + 4) == 0)
                {
                    node = (__type_info_node*)malloc(8u);
                    if (node != null)
                    {
                        // The buffer holds length + 2 bytes: length is the index of the last
                        // non-space character, so one byte more covers that character and another
                        // covers the terminator. Example: "int " trims to "int", length is 2, and
                        // 4 bytes are allocated.
                        name = malloc(length + 2u);
                        *(void**)((byte*)__unnamed000 + 4) = name;
                        if (name != null)
                        {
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
                            // When the name buffer can't be allocated the node is freed at once,
                            // so nothing half built is ever linked into the list.
                            free(node);
                        }
                    }
                }
                // The demangled text from __unDNameHelper is always freed here, whether or not it
                // was copied into a node.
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
        // May return null if both mallocs failed or demangling returned null; callers must handle
        // a null name.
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
            // This uses the same lock pattern as GetDemangledTypeName, so the list can't be freed
            // while another thread is pushing onto it.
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
            // Offset 4 of the root node is the head of the name list that GetDemangledTypeName
            // builds; each node and the name it owns are freed, and the next link is read before
            // either is freed.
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
            uint recordAddress = (uint)(*(int*)ppExcept);
            if (recordAddress != 0u)
            {
                record = *(EHExceptionRecord**)ppExcept;
                // A native C++ exception is matched by its exception code together with a
                // parameter count of 3; the checks that follow tell a rethrow, which has no throw
                // information, from a new throw.
                if (*(int*)record == -529697949 && *(int*)((byte*)record + 16) == 3)
                {
                    if (*(int*)((byte*)record + 20) == 26820608 || *(int*)((byte*)record + 28) == 0)
                    {
                        if (*(int*)((byte*)record + 28) == 0)
                        {
                            // For a rethrow the record in hand has no throw information, so the
                            // record still stored in per-thread data at offset 136 is used in its
                            // place.
                            record = *(EHExceptionRecord**)((byte*)_getptd() + 136);
                        }
                    }
                }
                _CreateFrameInfo((FrameInfo*)pStorage, *(void**)((byte*)record + 24));
                *(int*)((byte*)pStorage + 8) = *(int*)((byte*)_getptd() + 136);
                *(int*)((byte*)pStorage + 8 + 4) = *(int*)((byte*)_getptd() + 140);
                *(EHExceptionRecord**)((byte*)_getptd() + 136) = record;
                registered = true;
            }
        }
        // If nothing was registered, -1 in both saved slots marks that there is nothing to
        // restore.
        if (!registered)
        {
            *(int*)((byte*)pStorage + 8) = -1;
            *(int*)((byte*)pStorage + 8 + 4) = -1;
        }
        // This undoes the increment that ___CxxDetectRethrow makes at offset 144 and clamps it at
        // zero, so the counter never goes negative.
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

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static int ___CxxQueryExceptionSize() {
        // This must match the storage pStorage needs: the frame info plus two saved ints from
        // offset 8, 16 bytes in all.
        return 16;
    }

    internal static unsafe void OperatorDeleteWrapper(void* p) {
        OperatorDelete(p);
    }

    internal static unsafe void* OperatorNewWrapper(uint cb) {
        return @new(cb);
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The function-pointer value is taken as a metadata method token and resolved within this
        // module.
        RuntimeMethodHandle methodHandle = GetThisModuleHandle().ResolveMethodHandle((int)methodToken);
        IntPtr functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
