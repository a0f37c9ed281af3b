/*
 * Parses a semicolon-separated connection string into host, port, instance, database and protocol,
 * and owns the native connection object. Setting ConnectionString is allowed only while Closed; it
 * restores the defaults and then parses the key=value pairs. Open lazily allocates a pointer cell
 * and the native object, then opens the object against Host, Port and Instance. Close runs the
 * native close, sets Closed and frees both allocations. ObbetecCommand uses sdkConnection for
 * native calls and uses ChangeState to put the state back to Open after an asynchronous query.
 */
using System;
using System.Data;
using System.Data.Common;

using scdriverNative;

namespace Obbetec.Data.ObbetecClient
{
    public partial class ObbetecConnection : DbConnection, IDisposable
    {
        /// <summary>
        /// Thrown while parsing for an unknown key, a non-numeric integer value, or a non-blank
        /// string in which no pair was recognized.
        /// </summary>
        public class InvalidConnectionString : Exception
        {
        }
        
        /// <summary>
        /// Port, instance and protocol get their defaults from ResetConnectionParameters; timeout
        /// is set to -1 by Init and nothing in this class changes it.
        /// </summary>
        private string connectionString;
        private string host;
        private int port;
        private int instance;
        private string database;
        private int protocol;
        private int timeout;

        /// <summary>
        /// Closed is the enum's zero value, so a new connection starts Closed until Open succeeds.
        /// </summary>
        private ConnectionState state;
        private ConnectionLanguage language;

        /// <summary>
        /// Points to a pointer-sized native cell that holds the address of the native connection object;
        /// null until Open and after Close.
        /// </summary>
        unsafe internal scdriverNative.CConnection* sdkConnection;

        /// <summary>
        /// Init goes through the ConnectionString setter, so a bad string throws from the
        /// constructor, after base.Dispose(true) has run.
        /// </summary>
        public ObbetecConnection(String connectionString)
        {
            bool valid = false;
            try
            {
                Init(connectionString);
                valid = true;
            }
            finally
            {
                if (!valid)
                    base.Dispose(true);
            }
        }

        public ObbetecConnection()
        {
            bool valid = false;
            try
            {
                Init(string.Empty);
                valid = true;
            }
            finally
            {
                if (!valid)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Performs the same teardown as the end of Close: it destructs the native object, frees
        /// it, then frees the outer cell. Nulling sdkConnection turns a second call into a no-op.
        /// </summary>
        private unsafe void DestroyConnection()
        {
            scdriverNative.CConnection* connection = sdkConnection;
            if (connection != null)
            {
                ScdriverInterop.CConnection_dtor(*(void**)connection);
                ScdriverInterop.free(*(void**)connection);
                ScdriverInterop.free(connection);
            }
            sdkConnection = null;
        }

        /// <summary>
        /// ServerVersion and DataSource always return null.
        /// </summary>
        public override String ServerVersion
        {
            get { return null; }
        }

        public override String ConnectionString
        {
            set
            {
                // The state is formatted as its integer value, so an Open connection reports 1.
                if (State != ConnectionState.Closed)
                    throw new InvalidOperationException(String.Format("Setting the ConnectionString property is not allowed while the connection is in state {0}", (int)this.State));
                connectionString = value;
                // The defaults are restored before parsing, so a key missing from the new string
                // gets its default rather than the previous string's value.
                ResetConnectionParameters();
                ParseConnectionString();
            }
            get { return connectionString; }
        }

        public override String DataSource
        {
            get { return null; }
        }

        public override String Database
        {
            get { return database; }
        }

        public override ConnectionState State
        {
            get { return state; }
        }

        public override int ConnectionTimeout
        {
            get { return timeout; }
        }

        public virtual ConnectionLanguage Language
        {
            get { return language; }
        }

        public virtual String Host
        {
            get { return host; }
        }

        public virtual int Port
        {
            get { return port; }
        }

        public virtual int Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Only the "tables" collection, matched case-insensitively, is filled; any other name
        /// returns an empty table. A null collectionName throws at ToLower, and restrictionValues
        /// is not read.
        /// </summary>
        public override DataTable GetSchema(String collectionName, String[] restrictionValues)
        {
            if (State == ConnectionState.Closed)
                throw new InvalidOperationException("The connection is closed.");

            string db; //database filter

            DataTable ret = new DataTable();

            if (String.Compare(collectionName.ToLower(), "tables") == 0)
            {
                // With no database chosen, the filter falls back to the "system" catalog.
                if (Database == String.Empty)
                    db = "system";
                else
                    db = Database;
                string query = "SELECT" +
                    "\tt.name       AS [Name]," +
                    "\tc.name       AS [Database]," +
                    "\t'schema'     AS [Schema]," +
                    "\t'BASE TABLE' AS [Type]" +
                " FROM [system.systables] t" +
                " JOIN [system.syscatalogs] c ON c.id = t.catalog_id" +
                " WHERE" +
                "\tc.name = '" + db.Replace("'", "''") + "'";
                new ObbetecDataAdapter(query, this).Fill(ret);
            }
            return ret;
        }

        public override DataTable GetSchema(String collectionName)
        {
            return GetSchema(collectionName, null);
        }

        public override DataTable GetSchema()
        {
            return GetSchema("");
        }

        /// <summary>
        /// Does nothing unless the state is Closed, so calling Open on an open connection returns
        /// silently. An empty Host throws before any native allocation.
        /// </summary>
        public override unsafe void Open()
        {
            AnsiString asHost = null;
            if (State == ConnectionState.Closed)
            {
                if (String.Compare(Host, String.Empty) == 0)
                    throw new InvalidOperationException("Host is not defined. Unable to connect.");

                // The native object is built only when none exists, and it is reused while
                // sdkConnection stays non-null.
                if (sdkConnection == null)
                {
                    // The outer cell holds one pointer-sized address of the native object sized by
                    // CConnection_GetSize.
                    CConnection* connection = (CConnection*)ScdriverInterop.malloc((uint)sizeof(void*));
                    bool valid = false;
                    try
                    {
                        if (connection != null)
                        {
                            new scdriverNative.Dependency();
                            void* pScdriver = ScdriverInterop.malloc((uint)ScdriverInterop.CConnection_GetSize());
                            *(void**)connection = pScdriver;
                            ScdriverInterop.CConnection_ctor(pScdriver);
                        }
                        valid = true;
                    }
                    finally
                    {
                        // If anything inside the try throws, the outer cell is freed and
                        // sdkConnection is left unassigned.
                        if (!valid)
                            ScdriverInterop.free(connection);
                    }
                    sdkConnection = connection;
                }
                // AnsiString holds the host as narrow characters for the native open call.
                asHost = new AnsiString(Host);
                bool opened = false;
                try
                {
                    try
                    {
                        ScdriverInterop.IScdriverConnection_Open(sdkConnection, asHost.Value, Port, Instance);
                        state = ConnectionState.Open;
                        opened = true;
                    }
                    catch (ServerException ex)
                    {
                        // On a server error, Close frees the native object and sets Closed before
                        // the exception is rethrown, so the next Open starts from scratch.
                        Close();
                        throw ex;
                    }
                }
                finally
                {
                    // asHost is disposed here when the open fails, and after the try block when it
                    // succeeds.
                    if (!opened)
                        asHost.Dispose();
                }
                asHost.Dispose();
            }
        }

        /// <summary>
        /// Errors from the native close are swallowed, and the state always ends as Closed with the
        /// native memory freed. With no native object, only the state changes.
        /// </summary>
        public override unsafe void Close()
        {
            try
            {
                if (sdkConnection != null)
                    ScdriverInterop.IScdriverConnection_Close(sdkConnection);
            }
            catch (ServerException) { }

            state = ConnectionState.Closed;

            scdriverNative.CConnection* connection = sdkConnection;
            if (connection != null)
            {
                ScdriverInterop.CConnection_dtor(*(void**)connection);
                ScdriverInterop.free(*(void**)connection);
                ScdriverInterop.free(connection);
            }
            sdkConnection = null;
        }

        public ObbetecCommand CreateCommand()
        {
            return new ObbetecCommand(String.Empty, this);
        }

        public virtual ObbetecTransaction BeginTransaction()
        {
            return CreateTransaction(DefaultIsolationLevel());
        }

        public virtual ObbetecTransaction BeginTransaction(IsolationLevel isolation)
        {
            return CreateTransaction(isolation);
        }

        /// <summary>
        /// Only stores the name; nothing is sent to the server. GetSchema uses it as its catalog
        /// filter.
        /// </summary>
        public override void ChangeDatabase(String databaseName)
        {
            database = databaseName;
        }

        /// <summary>
        /// Fallback values written by ResetConnectionParameters: port 999, and instance -1 for
        /// automatic instance selection.
        /// </summary>
        public static int DefaultPort()
        {
            return 999;
        }

        public static int AutoInstance()
        {
            return -1;
        }

        public static IsolationLevel DefaultIsolationLevel()
        {
            return IsolationLevel.ReadCommitted;
        }

        public static ConnectionLanguage DefaultLanguage()
        {
            return ConnectionLanguage.SQL;
        }

        protected override DbCommand CreateDbCommand()
        {
            return new ObbetecCommand(string.Empty, this);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel iso)
        {
            return CreateTransaction(iso);
        }

        /// <summary>
        /// Splits the string on ';', skips pieces without '=', and counts each recognized pair. For
        /// example, "host=a;port=12" counts 2. "foo" counts 0 and is non-blank, so it throws. An
        /// empty or all-blank string counts 0 and is accepted.
        /// </summary>
        private void ParseConnectionString()
        {
            int temp = 0;
            
            foreach (string p in SplitString(connectionString, ";"))
            {
                if (SupposeToBeParameter(p))
                {
                    temp += RecognizeParameter(p);
                }
            }
            if (String.Compare(connectionString.Trim(), String.Empty) != 0 && temp == 0)
                throw new InvalidConnectionString();
        }

        private String[] SplitString(String str, String delimiters)
        {
            char[] delim = delimiters.ToCharArray();
            return str.Split(delim);
        }

        private bool SupposeToBeParameter(String str)
        {
            return (String.Compare(str, string.Empty) != 0 && str.IndexOf("=") != -1); //parameter=value
        }

        //returns the number of recognized parameters
        private int RecognizeParameter(String parameter)
        {
            // A piece with more than one '=', such as "host=a=b", splits into three parts and
            // counts 0, so it is ignored rather than rejected.
            String[] vals = SplitString(parameter, "=");
            if (vals.Length == 2)
            {
                String key = vals[0];
                String value = vals[1];
                return RecognizeKeyValuePair(key, value);
            }
            return 0;
        }

        private int RecognizeKeyValuePair(String key, String value)
        {
            // Keys are trimmed and lower-cased, so "  Data Source " matches "data source". Values
            // are only trimmed. An unknown key throws instead of being skipped.
            String k = key.Trim().ToLower();
            String v = value.Trim();
            if (IsKey(k, "host") || IsKey(k, "data source") || IsKey(k, "server"))
            {
                host = v;
            }
            else if (IsKey(k, "port"))
            {
                port = GetIntParameterValue(v);
            }
            else if (IsKey(k, "instance"))
            {
                instance = GetIntParameterValue(v);
            }
            else if (IsKey(k, "database") || IsKey(k, "initial catalog"))
            {
                database = v;
            }
            else if (IsKey(k, "protocol"))
            {
                SetProtocol(GetIntParameterValue(v));
            }
            else
                throw new InvalidConnectionString();

            return 1;
        }

        private bool IsKey(String key, String keyName)
        {
            return String.Compare(key, keyName) == 0;
        }

        private void ResetConnectionParameters()
        {
            host = String.Empty;
            port = ObbetecConnection.DefaultPort();
            instance = ObbetecConnection.AutoInstance();
            database = String.Empty;
            protocol = 1;
        }

        /// <summary>
        /// A non-numeric or empty value becomes InvalidConnectionString, while a number outside the
        /// int range lets Convert's OverflowException through unchanged.
        /// </summary>
        private int GetIntParameterValue(String value)
        {
            int retVal;
            try
            {
                retVal = Convert.ToInt32(value);
            }
            catch (FormatException)
            {
                throw new InvalidConnectionString();
            }
            return retVal;
        }

        /// <summary>
        /// The ConnectionString setter succeeds here because a new object's state is still Closed.
        /// </summary>
        unsafe private void Init(string connectionString)
        {
            timeout = -1;
            ConnectionString = connectionString;
            sdkConnection = null;
            language = ConnectionLanguage.SQL;
        }

        /// <summary>
        /// The value 2 is kept; any other number, including 0 or 3, becomes 1.
        /// </summary>
        private void SetProtocol(int value)
        {
            this.protocol = (value == 2) ? 2 : 1;
        }

        /// <summary>
        /// Only to be used when overiding the connection state (such as in error situations)
        /// </summary>
        /// <param name="newState"></param>
        internal void ChangeState(ConnectionState newState)
        {
            state = newState;
        }

        /// <summary>
        /// Closes the connection, so the native close runs and the state becomes Closed, then frees
        /// whatever native connection is left.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    //dispose connection
                    Close();
                    // Frees any native connection that Close left in place.
                    DestroyConnection();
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
