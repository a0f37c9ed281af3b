/*
 * Implements a DbCommand over the native scdriver connection. It holds the command text,
 * connection, transaction and parameters. ExecuteNonQuery, ExecuteScalar, ExecuteReader and
 * ExecuteDbDataReader all reach _Execute(false). Completion of an asynchronous query comes back
 * through ScdriverQueryDoneCallback. That callback queues QueryDone on a thread-pool thread.
 * QueryDone finishes the native query, reads the reader's fields, returns the connection to Open
 * and posts a done or error message to windowHandle.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
using scdriverNative;

namespace Obbetec.Data.ObbetecClient
{
    public partial class ObbetecCommand : DbCommand
    {
        //see scdriver.h
        public static int WM_ASYNC_EXECUTE_DONE = 1124;
        public static int WM_ASYNC_EXECUTE_ERROR = 1125;
        

        // notification callback
        private static unsafe void* scdriver_callback;
        private delegate void QueryDoneDelegate();

        /// <summary>
        /// Set through ActiveReader. QueryDone calls ReadFields on it, CloseReader closes and
        /// clears it, and Dispose disposes it.
        /// </summary>
        private ObbetecDataReader activeReader;
        private ObbetecCommandBuilder builder;
        private string commandText;
        private ObbetecConnection connection;
        private ObbetecTransaction transaction;
        private CommandType commandType;
        private ObbetecParameterCollection parameters;
        /// <summary>
        /// Empty until an asynchronous completion fails; QueryDone then stores the exception's
        /// message here, and Init resets it to empty.
        /// </summary>
        private string asyncErrorMessage;
        /// <summary>
        /// The window that completion messages are posted to; it is cast to HWND__* at each post.
        /// </summary>
        private int windowHandle;

        static unsafe ObbetecCommand()
        {
            // If the 4-byte allocation returns null, nothing is stored, and valid still becomes
            // true, so the cell is not deleted. The finally block deletes the cell only when
            // something inside the try throws, such as GCHandle.Alloc.
            scdriver_callback = ScdriverInterop.@new(4u);
            bool valid = false;
            try
            {
                if (scdriver_callback != null) //if not out of memory
                {
                    // The GCHandle keeps the delegate reachable while native code may still call
                    // it. The handle's value is narrowed to int to fit the 4-byte cell.
                    IntPtr handle = (IntPtr)GCHandle.Alloc(new scdriverNative.CONNECTION_STATE_CALLBACK(ScdriverQueryDoneCallback));
                    *(int*)scdriver_callback = (int)handle;
                } 

                valid = true;
            }
            finally
            {
                if (!valid) ScdriverInterop.delete(scdriver_callback);
            }
        }

        /// <summary>
        /// Each constructor runs its setup inside try; if Init throws, base.Dispose(true) runs
        /// before the exception leaves the constructor.
        /// </summary>
        public ObbetecCommand(string commandText, ObbetecConnection connection, ObbetecTransaction transaction)
        {
            bool valid = false;
            try
            {
                Init(commandText, connection, transaction);
                valid = true;
            }
            finally
            {
                if (!valid)
                    base.Dispose(true);
            }
        }

        public ObbetecCommand(string commandText, ObbetecConnection connection)
        {
            bool valid = false;
            try
            {
                Init(commandText, connection, null);
                valid = true;
            }
            finally
            {
                if (!valid)
                    base.Dispose(true);
            }
        }

        public ObbetecCommand(string commandText)
        {
            bool valid = false;
            try
            {
                Init(commandText, null, null);
                valid = true;
            }
            finally
            {
                if (!valid)
                    base.Dispose(true);
            }
        }

        public ObbetecCommand()
        {
            bool valid = false;
            try
            {
                activeReader = null;
                Init(string.Empty, null, null);
                valid = true;
            }
            finally
            {
                if (!valid)
                    base.Dispose(true);
            }
        }

        public ObbetecConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public ObbetecTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; }
        }

        /// <summary>
        /// Always reports 0, and the setter discards any value, so no timeout is applied by this
        /// property.
        /// </summary>
        public override int CommandTimeout
        {
            get { return 0; }
            set { }
        }

        public override CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value; }
        }

        public string AsyncErrorMessage
        {
            get { return asyncErrorMessage; }
        }

        public ObbetecParameterCollection Parameters
        {
            get { return parameters; }
        }

        public override bool DesignTimeVisible
        {
            get { return false; }
            set { }
        }

        public override System.Data.UpdateRowSource UpdatedRowSource
        {
            get { return UpdateRowSource.None; }
            set { }
        }

        public ObbetecDataReader ActiveReader
        {
            get { return activeReader; }
            set { activeReader = value; }
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// Acts only while the connection is in the Executing state, so connection must be non-null
        /// here. A ServerException from the native cancel is swallowed, so cancelling a query that
        /// already finished returns quietly.
        /// </summary>
        public override unsafe void Cancel()
        {
            if (connection.State == ConnectionState.Executing)
            {
                try
                {
                    ScdriverInterop.IScdriverConnection_Cancel(connection.sdkConnection);
                }
                catch (ServerException) { }
            }
        }

        public virtual ObbetecParameter CreateParameter()
        {
            return new ObbetecParameter();
        }

        /// <summary>
        /// The reader is closed after the count is read.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            // RecordsAffected is read before CloseReader runs, and CloseReader closes whatever
            // reader activeReader currently holds.
            int cnt = _Execute(false).RecordsAffected;
            CloseReader();
            return cnt;
        }

        /// <summary>
        /// Returns column 0 of the first row, or null when there are no rows. The reader is closed
        /// in finally, even if Read or GetValue throws.
        /// </summary>
        public override object ExecuteScalar()
        {
            ObbetecDataReader reader = _Execute(false);
            object val = null;
            try
            {
                if (reader.Read())
                    val = reader.GetValue(0);
            }
            finally
            {
                reader.Close();
            }
            return val;
        }

        public virtual ObbetecDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// The behavior argument is not passed on; each ExecuteReader overload reaches
        /// _Execute(false).
        /// </summary>
        public virtual ObbetecDataReader ExecuteReader(CommandBehavior behavior)
        {
            return _Execute(false);
        }

        /// <summary>
        /// Copies Output and InputOutput parameter values into the row column named by each
        /// parameter's SourceColumn. For example, an Output parameter with SourceColumn "id" and
        /// Value 7 sets row["id"] to 7. Null and DBNull values are skipped, so the row keeps its
        /// existing value for those columns.
        /// </summary>
        public void UpdateRow(DataRow row)
        {
            for (int i = 0; i < parameters.Count; ++i)
            {
                if (parameters[i].Direction == ParameterDirection.Output || parameters[i].Direction == ParameterDirection.InputOutput)
                {
                    if (!(parameters[i].Value is System.DBNull) && parameters[i].Value != null)
                        row[parameters[i].SourceColumn] = parameters[i].Value;
                }
            }
        }

        /// <summary>
        /// Clears values only: every parameter stays in the collection with Value set to DBNull.
        /// </summary>
        public void ResetParameters()
        {
            for (int i = 0; i < parameters.Count; ++i)
            {
                parameters[i].Value = System.DBNull.Value;
            }
        }

        public void SetBuilder(ObbetecCommandBuilder _builder)
        {
            builder = _builder;
        }

        public static CommandType DefaultCommandType()
        {
            return CommandType.Text;
        }

        public static UpdateRowSource DefaultUpdatedRowSource()
        {
            return UpdateRowSource.None;
        }

        /// <summary>
        /// Each call makes a new parameter collection, so earlier parameters are dropped. The
        /// command type falls back to Text and the builder is cleared.
        /// </summary>
        private void Init(String commandText, ObbetecConnection connection, ObbetecTransaction transaction)
        {
            asyncErrorMessage = string.Empty;
            this.parameters = new ObbetecParameterCollection();
            CommandText = commandText;
            Connection = connection;
            this.transaction = transaction;
            commandType = CommandType.Text;
            builder = null;
        }

        /// <summary>
        /// Passes only when the connection is non-null and exactly Open; Executing or Closed
        /// throws. A null command text compares unequal to the empty string, so it passes the
        /// second check.
        /// </summary>
        private void CheckConnectionAndCommandText()
        {
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Cannot execute, connection must be valid and open.");
            if (String.Compare(commandText, String.Empty) == 0)
                throw new InvalidOperationException("Cannot execute, command text is not defined.");

        }

        /// <summary>
        /// Runs on a thread-pool thread queued by Fire_QueryDone, not on the native callback's
        /// thread.
        /// </summary>
        unsafe void QueryDone()
        {
            UInt32 msg;
            try
            {
                ScdriverInterop.QueryDone(connection.sdkConnection);
                ActiveReader.ReadFields();
                msg = (UInt32)WM_ASYNC_EXECUTE_DONE;
            }
            catch (Exception e)
            {
                msg = (UInt32)WM_ASYNC_EXECUTE_ERROR;
                asyncErrorMessage = e.Message;
            }
            // The state goes back to Open on both the success and the error path, so the
            // connection can run another command. Only after that is the message posted.
            connection.ChangeState(ConnectionState.Open);
            ScdriverInterop.PostMessageA((HWND__*)windowHandle, msg, 0, 0);
        }

        /// <summary>
        /// Tries to close the currently active reader.
        /// </summary>
        private void CloseReader()
        {
            if (activeReader != null)
            {
                activeReader.Close();
                // Clearing the field keeps a later CloseReader or Dispose from acting on the
                // already closed reader.
                activeReader = null;
            }
        }

        /// <summary>
        /// The native driver calls this with the connection and the user-data cell. It first resets
        /// the connection's query-done callback. It then resolves the command from the GCHandle
        /// stored in the cell and queues its completion. Finally it frees the handle, zeroes the
        /// cell and deletes it, so each cell serves one completion.
        /// </summary>
        private static unsafe void ScdriverQueryDoneCallback(void* conn, void* _userData)
        {
            ScdriverInterop.CConnection_ResetConnectionStateCallback(conn, scdriverNative.CONNECTION_EVENT.CONNECTION_EVENT_QUERY_DONE);
            GCHandle handle = (GCHandle)(IntPtr)(*(int*)_userData);
            ((ObbetecCommand)handle.Target).Fire_QueryDone();
            handle.Free();
            *(int*)_userData = 0;
            ScdriverInterop.delete(_userData);
        }

        private void Fire_QueryDone()
        {
            // BeginInvoke lets the native callback return without waiting for QueryDone; EndInvoke
            // completes the call when it ends.
            QueryDoneDelegate d = new QueryDoneDelegate(QueryDone);
            d.BeginInvoke(new AsyncCallback(d.EndInvoke), null);
        }

        /// <summary>
        /// Chooses the message from asyncErrorMessage: empty means DONE, anything else means ERROR.
        /// It then restores Open, posts the message, and calls EndInvoke unless it has already been
        /// called.
        /// </summary>
        private unsafe void QueryDoneAsyncCallback(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            QueryDoneDelegate d = (QueryDoneDelegate)asyncResult.AsyncDelegate;
            UInt32 msg;
            if (String.Compare(asyncErrorMessage, String.Empty) == 0)
                msg = (UInt32)WM_ASYNC_EXECUTE_DONE;
            else
                msg = (UInt32)WM_ASYNC_EXECUTE_ERROR;
            connection.ChangeState(ConnectionState.Open);
            ScdriverInterop.PostMessageA((HWND__*)windowHandle, msg, 0, 0);
            if (!asyncResult.EndInvokeCalled)
                d.EndInvoke(ar);
        }

        /// <summary>
        /// This is the DbCommand entry behind the base ExecuteReader; behavior is not used here
        /// either.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return _Execute(false);
        }

        protected override DbParameter CreateDbParameter()
        {
            return new ObbetecParameter();
        }

        /// <summary>
        /// The setter casts the value to ObbetecConnection, so any other DbConnection type throws
        /// InvalidCastException.
        /// </summary>
        protected override DbConnection DbConnection
        {
            set { Connection = (ObbetecConnection)value; }
            get { return Connection; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (ObbetecTransaction)value; }
        }

        /// <summary>
        /// Disposes the active reader and then the base command; the finally block runs the base
        /// dispose even if the reader's Dispose throws. The connection is not closed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    //dispose reader
                    if (ActiveReader != null) ActiveReader.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
