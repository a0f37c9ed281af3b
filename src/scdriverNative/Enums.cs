namespace scdriverNative
{
    // The driver's enums carry the managed enums' numbers: DATA_TYPE ObbetecDbType's,
    // DBPARAMETER_DIRECTION ParameterDirection's, TRAN_ISOLATION_LEVEL IsolationLevel's and
    // CONNECTION_LANG ConnectionLanguage's; values are cast across.
    internal enum DATA_TYPE { }

    internal enum DBPARAMETER_DIRECTION { }

    internal enum TRAN_ISOLATION_LEVEL { }

    internal enum CONNECTION_LANG { }

    internal enum CONNECTION_EVENT
    {
        CONNECTION_EVENT_QUERY_DONE = 1
    }
}
