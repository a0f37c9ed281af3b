/*
 * Runs a command through the native driver. BeginExecuteReader stores the window and calls
 * _Execute asynchronously; _Execute prepares a native command on the connection, sends each
 * parameter through AddParameter, opens a recordset and wraps it in a new active reader. Every
 * native phase registers an exception node first and calls ThrowIfServerError after. A synchronous
 * run then loads the reader's fields and reads back each non-input parameter through GetParameter,
 * which decodes with the reader's DecodeValue. An asynchronous run gives the connection's
 * query-done callback a GCHandle to this command and returns the reader before any fields are
 * read.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using scdriverNative;

namespace Obbetec.Data.ObbetecClient
{
    public partial class ObbetecCommand
    {
        /// <summary>
        /// Starts the command asynchronously. When it ends, WM_ASYNC_EXECUTE_DONE or
        /// WM_ASYNC_EXECUTE_ERROR (see AsyncErrorMessage) is posted to the window, and the
        /// connection is Open again; then the returned reader holds the rows.
        /// </summary>
        public ObbetecDataReader BeginExecuteReader(int windowHandle)
        {
            // The window is stored before _Execute starts, so it is already set when the driver
            // reports the end of the run.
            this.windowHandle = windowHandle;
            // With async true, _Execute returns straight after CCommand_Open, skipping ReadFields
            // and the read-back of output parameters.
            return _Execute(true);
        }

        /// <summary>
        /// Runs the command in the driver and returns its reader, which becomes the ActiveReader.
        /// An asynchronous run returns at once, and QueryDone reads the fields when the driver
        /// reports the end.
        /// </summary>
        private unsafe ObbetecDataReader _Execute(bool async)
        {
            // The adapter's insert command gets its text from the builder, row by row.
            if (builder != null)
                builder.MakeInsert(this);
            // These checks come after MakeInsert because the builder can set this command's text.
            // CloseReader releases the previous active reader before activeReader is replaced
            // below.
            CheckConnectionAndCommandText();
            CloseReader();

            // The one node serves both checked phases, prepare and open. recordset starts null so
            // that finally deletes only a recordset this method still owns. text and command are
            // created here and freed in finally on every path.
            _node_exception node;
            CCommand command;
            CRecordset* recordset = null;
            AnsiString text = new AnsiString(commandText);
            ScdriverInterop.CreateCommand(&command);
            try
            {
                // The memory comes from @new (malloc) and is sized for the managed cell;
                // CreateRecordset builds the recordset in it. If a step throws before the reader
                // takes it, finally deletes it.
                recordset = ScdriverInterop.CreateRecordset((CRecordset*)ScdriverInterop.@new((uint)sizeof(CRecordset)));
                ScdriverInterop.RegisterExceptionHandler(ScdriverInterop.InitializeExceptionNode(&node));
                // StoredProcedure prepares the text as a procedure name; every other CommandType
                // prepares it as statement text.
                if (commandType == CommandType.StoredProcedure)
                    ScdriverInterop.CCommand_PrepareProcedure(*(void**)&command, *(void**)connection.sdkConnection, text.Value);
                else
                    ScdriverInterop.CCommand_PrepareText(*(void**)&command, *(void**)connection.sdkConnection, text.Value);
                ScdriverInterop.ThrowIfServerError(&node);

                // Parameters are sent after the prepare and before the open, in collection order.
                // Each AddParameter registers and checks its own node.
                foreach (ObbetecParameter parameter in parameters)
                    AddParameter(*(void**)&command, parameter);

                void* nativeRecordset = *(void**)recordset;
                activeReader = new ObbetecDataReader(recordset);
                recordset = null;
                if (async)
                {
                    // A 4-byte block from @new holds this command's GCHandle as an int. It is
                    // passed as user data in the query-done registration.
                    void* userData = ScdriverInterop.@new(4u);
                    *(int*)userData = (int)(IntPtr)GCHandle.Alloc(this);
                    // The first int of scdriver_callback is a GCHandle, and its target is the
                    // delegate registered for the connection's query-done event.
                    CONNECTION_STATE_CALLBACK callback = (CONNECTION_STATE_CALLBACK)((GCHandle)(IntPtr)(*(int*)scdriver_callback)).Target;
                    ScdriverInterop.CConnection_SetConnectionStateCallback(*(void**)connection.sdkConnection, CONNECTION_EVENT.CONNECTION_EVENT_QUERY_DONE, callback, userData);
                    // The error text is cleared, and the state is set to Executing, before
                    // CCommand_Open starts the run.
                    asyncErrorMessage = string.Empty;
                    connection.ChangeState(ConnectionState.Executing);
                }
                // The node is registered again before the open, so an open failure is reported
                // here rather than carried over from the prepare.
                ScdriverInterop.RegisterExceptionHandler(ScdriverInterop.InitializeExceptionNode(&node));
                ScdriverInterop.CCommand_Open(*(void**)&command, nativeRecordset);
                ScdriverInterop.ThrowIfServerError(&node);
                // An asynchronous run returns at this point; reading the fields is left to the end
                // of the run, as the summary states.
                if (async)
                    return activeReader;
                // ReadFields fills the counts, the allow flags and the field list from the opened
                // recordset.
                activeReader.ReadFields();

                foreach (ObbetecParameter parameter in parameters)
                {
                    // Output, InputOutput and ReturnValue parameters all take the driver's value,
                    // or DBNull when the driver has none.
                    if (parameter.Direction != ParameterDirection.Input)
                        parameter.Value = GetParameter(*(void**)&command, parameter);
                }
                return activeReader;
            }
            finally
            {
                if (recordset != null)
                    ScdriverInterop.DeleteRecordset(recordset, 1u);
                text.Dispose();
                ScdriverInterop.DestroyCommand(&command);
            }
        }

        /// <summary>
        /// Sends one parameter: an input value encoded for its type, an output parameter or a
        /// null value without data.
        /// </summary>
        private unsafe void AddParameter(void* command, ObbetecParameter parameter)
        {
            // name, the optional text copy and the converter's buffer are all released in finally,
            // including when the parameter is rejected.
            AnsiString name = new AnsiString(parameter.ParameterName);
            AnsiString textValue = null;
            sbyte* allocated = null;
            object value = parameter.Value;
            // Both values cross to the driver enums by number.
            DBPARAMETER_DIRECTION direction = (DBPARAMETER_DIRECTION)parameter._Direction;
            DATA_TYPE type = (DATA_TYPE)parameter.ObbetecType;
            _node_exception node;
            ScdriverInterop.RegisterExceptionHandler(ScdriverInterop.InitializeExceptionNode(&node));
            try
            {
                // Output and ReturnValue parameters, and null or DBNull inputs, are sent without
                // data. An InputOutput parameter that has a value takes the data branch.
                if (parameter._Direction == ParameterDirection.Output || parameter._Direction == ParameterDirection.ReturnValue
                    || value == null || value is DBNull)
                {
                    ScdriverInterop.CCommand_AddParameter(command, name.Value, direction, type);
                }
                else
                {
                    // Fixed-width values are written into the 8-byte local number, so data points
                    // at the stack; the converter sets size. For example, a SmallInt fills the
                    // first two bytes.
                    long number;
                    int size;
                    void* data = &number;
                    switch (parameter.ObbetecType)
                    {
                        case ObbetecDbType.SmallInt:
                            TypeConverter.ObjectToNative(value, (short*)data, &size);
                            break;
                        case ObbetecDbType.Int:
                            TypeConverter.ObjectToNative(value, (int*)data, &size);
                            break;
                        case ObbetecDbType.Float:
                            TypeConverter.ObjectToNative(value, (float*)data, &size);
                            break;
                        case ObbetecDbType.Double:
                        // DateTime is sent as a double, the same form DecodeValue reads back with
                        // DateTime.FromOADate.
                        case ObbetecDbType.DateTime:
                            TypeConverter.ObjectToNative(value, (double*)data, &size);
                            break;
                        case ObbetecDbType.BigInt:
                        // UniqueIdentifier is handled as a 64-bit integer here and in DecodeValue.
                        case ObbetecDbType.UniqueIdentifier:
                            TypeConverter.ObjectToNative(value, (long*)data, &size);
                            break;
                        case ObbetecDbType.Blob:
                            // Blob and Guid bytes are placed in a native buffer that the converter
                            // allocates; finally frees it. A Guid is sent as the 16 bytes from
                            // ToByteArray.
                            data = allocated = TypeConverter.ObjectToNative(value, &size);
                            break;
                        case ObbetecDbType.Guid:
                            data = allocated = TypeConverter.ObjectToNative(((Guid)value).ToByteArray(), &size);
                            break;
                        case ObbetecDbType.VarChar:
                        case ObbetecDbType.NVarChar:
                        case ObbetecDbType.Text:
                        case ObbetecDbType.NText:
                        case ObbetecDbType.TimeStamp:
                        case ObbetecDbType.DateTimeOffset:
                            // These types are sent as Ansi text from Convert.ToString. size is the
                            // length before the terminating NUL, so the NUL itself is not counted.
                            textValue = new AnsiString(Convert.ToString(value));
                            data = textValue.Value;
                            size = (int)ScdriverInterop.StringLength(textValue.Value);
                            break;
                        default:
                            // Any other type throws before the driver is called; finally still
                            // releases the name.
                            throw new UnsupportedDataType();
                    }
                    ScdriverInterop.CCommand_AddParameter(command, name.Value, direction, type, data, size);
                }
                ScdriverInterop.ThrowIfServerError(&node);
            }
            finally
            {
                if (allocated != null)
                    ScdriverInterop.free(allocated);
                if (textValue != null)
                    textValue.Dispose();
                name.Dispose();
            }
        }

        /// <summary>
        /// The value the batch left in a parameter or variable, or DBNull when it has none.
        /// </summary>
        private unsafe object GetParameter(void* command, ObbetecParameter parameter)
        {
            AnsiString name = new AnsiString(parameter.ParameterName);
            try
            {
                DATA_TYPE type;
                // The buffer holds at least 8192 bytes, or Size + 1 when that is larger, which
                // leaves room for a NUL. Size 100 gives 8192; Size 10000 gives 10001.
                int size = Math.Max(parameter.Size + 1, 8192);
                byte[] buffer = new byte[size];
                fixed (byte* data = buffer)
                {
                    // A zero return means the parameter has no value.
                    if (ScdriverInterop.CCommand_GetParameter(command, name.Value, &type, data, size) == 0)
                        return DBNull.Value;
                    // The length passed is the count of bytes before the first zero. DecodeValue
                    // uses it only for text and Blob; numeric types read their fixed width.
                    return activeReader.DecodeValue((ObbetecDbType)type, (sbyte*)data, (int)ScdriverInterop.StringLength((sbyte*)data));
                }
            }
            finally
            {
                name.Dispose();
            }
        }
    }
}
