namespace Obbetec.Data.ObbetecClient
{
	using System;
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// Represents a set of data commands and a database connection that are used to fill a DataSet and update a Obbetec server.
	/// </summary>
	public class ObbetecDataAdapter : DbDataAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecDataAdapter"/> class.
		/// </summary>
		/// <param name="selectCommandText">The select command text.</param>
		/// <param name="connection">The connection.</param>
		public ObbetecDataAdapter(string selectCommandText, ObbetecConnection connection) : base()
		{
		  // If building the select command throws, the adapter is disposed before the exception
		  // propagates.
		  bool result = false;
		  try
		  {
				SelectCommand = new ObbetecCommand(selectCommandText, connection);
				result = true;
		  }
		  finally
		  {
				if (!result)
				{
					base.Dispose(true);
				}
		  }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecDataAdapter"/> class.
		/// </summary>
		/// <param name="selectCommandText">The select command text.</param>
		/// <param name="connectionString">The connection string.</param>
		public ObbetecDataAdapter(string selectCommandText, string connectionString) : base()
		{
		  bool result = false;
		  try
		  {
				// The connection created here is owned only through the select command.
				ObbetecConnection connection = new ObbetecConnection(connectionString);
				SelectCommand = new ObbetecCommand(selectCommandText, connection);
				result = true;
		  }
		  finally
		  {
				if (!result)
				{
					base.Dispose(true);
				}		  		
		  }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecDataAdapter"/> class.
		/// </summary>
		/// <param name="selectCommand">The select command.</param>
		public ObbetecDataAdapter(ObbetecCommand selectCommand) : base()
		{
		  bool result = false;
		  try
		  {
				SelectCommand = selectCommand;
				result = true;
		  }
		  finally
		  {
				if (!result)
				{
					base.Dispose(true);
				}
		  }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecDataAdapter"/> class.
		/// </summary>
		public ObbetecDataAdapter() : base()
		{
		}

		private void DisposeCommands()
		{
			IDisposable selectCommand = SelectCommand;
			if (selectCommand != null)
			{
				selectCommand.Dispose();
			}
			IDisposable insertCommand = InsertCommand;
			if (insertCommand != null)
			{
				insertCommand.Dispose();
			}
			IDisposable deleteCommand = DeleteCommand;
			if (deleteCommand != null)
			{
				deleteCommand.Dispose();
			}
			IDisposable updateCommand = UpdateCommand;
			if (updateCommand != null)
			{
				updateCommand.Dispose();
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Data.Common.DbDataAdapter"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The base disposal runs even if disposing a command throws.
					this.DisposeCommands();
					if (builder != null)
					{
						builder.Dispose();
					}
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
		
		/// <summary>
		/// Adds or refreshes rows in a <see cref="DataTable"/> to match those in an existing <see cref="IDataReader"/>.
		/// </summary>
		/// <param name="dataTable">The <see cref="DataTable"/> to add or refresh and extract columen information from.</param>
		/// <param name="reader">An <see cref="IDataReader"/>.</param>
		/// <returns>Returns the number of rows that are successfully added or refreshed in <see cref="DataTable"/>.</returns>
		protected override int Fill(DataTable dataTable, IDataReader reader)
		{
			int result = base.Fill(dataTable, reader);
			// The reader must be a ObbetecDataReader or the cast throws. Styling runs after
			// base.Fill because the columns exist only then.
			SetColumnStyle(dataTable, (ObbetecDataReader)reader);
			return result;
		}

		/// <summary>
		/// Adds or refreshes rows in a <see cref="DataSet"/> to match those in an existing <see cref="IDataReader"/>.
		/// </summary>
		/// <param name="dataSet">The <see cref="DataSet"/> to add or refresh and extract columen information from.</param>
		/// <param name="startRecord">The zero-based record number to start with.</param>
		/// <param name="maxRecords">The maximum number of records to retrieve.</param>
		/// <param name="srcTable">The name of the source table to use for table mapping.</param>
		/// <returns>Returns the number of rows that are successfully added or refreshed in <see cref="DataSet"/> and index to start at.</returns>
		public virtual int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable)
		{
			int result = base.Fill(dataSet, startRecord, maxRecords, srcTable);
			// The table filled from srcTable is styled, using the select command's ActiveReader.
			SetColumnStyle(FilledTable(dataSet, srcTable), SelectCommand.ActiveReader);
			return result;
		}

		/// <summary>
		/// Adds or refreshes rows in a <see cref="DataSet"/> to match those in an existing <see cref="IDataReader"/>.
		/// </summary>
		/// <param name="dataSet">The <see cref="DataSet"/> to add or refresh and extract columen information from.</param>
		/// <param name="srcTable">The name of the source table to use for table mapping.</param>
		/// <returns>Returns the number of rows that are successfully added or refreshed in <see cref="DataSet"/>.</returns>
		public virtual int Fill(DataSet dataSet, string srcTable)
		{
			int result = base.Fill(dataSet, srcTable);
			SetColumnStyle(FilledTable(dataSet, srcTable), SelectCommand.ActiveReader);
			return result;
		}

		/// <summary>
		/// Adds or refreshes rows in a <see cref="DataSet"/> to match those in an existing <see cref="DataTable"/>.
		/// </summary>
		/// <param name="dataTable">The <see cref="DataTable"/> to add or refresh and extract columen information from.</param>
		/// <returns>Returns the number of rows that are successfully added or refreshed in <see cref="DataSet"/>.</returns>
		public virtual int Fill(DataTable dataTable)
		{
			int result = base.Fill(dataTable);
			SetColumnStyle(dataTable, SelectCommand.ActiveReader);
			return result;
		}

		/// <summary>
		/// Adds or refreshes rows in a <see cref="DataSet"/> to match those in an existing <see cref="DataSet"/>.
		/// </summary>
		/// <param name="dataSet">The <see cref="DataSet"/> to add or refresh and extract columen information from.</param>
		/// <returns>Returns the number of rows that are successfully added or refreshed in <see cref="DataSet"/>.</returns>
		public override int Fill(DataSet dataSet)
		{
			int result = base.Fill(dataSet);
			DataTable tbl = FilledTable(dataSet, DefaultSourceTableName);
			SetColumnStyle(tbl, SelectCommand.ActiveReader);
			return result;
		}

		/// <summary>
		/// Updates the values in the <see cref="DataSet"/> with those in the selected <see cref="DataTable"/>.
		/// </summary>
		/// <param name="dataRows">The <see cref="DataSet"/> with updated values.</param>
		/// <param name="tableMapping">The name of the source table to use for table mapping.</param>
		/// <returns>Returns the number of rows that are successfully updated in <see cref="DataSet"/>.</returns>
		protected override int Update(DataRow[] dataRows, DataTableMapping tableMapping)
		{
			// The command builder is created lazily on the first Update. This needs the select
			// command's ActiveReader still to be available.
			InitializeCommandBuilder();
			return base.Update(dataRows, tableMapping);
		}

		/// <summary>
		/// Gets a ObbetecCommand to use for selecting data from the data store.
		/// </summary>
		/// <value>The select command.</value>
		new public ObbetecCommand SelectCommand
		{
			get
			{
				return (ObbetecCommand) base.SelectCommand;
			}
			set
			{
				// Replacing the select command discards the builder, so the generated commands are
				// rebuilt on the next Update.
				if (builder != null)
				{
					builder.Dispose();
				}
				builder = null;
				base.SelectCommand = value;
			}
		}
		
		/// <summary>
		/// The table of the set that Fill loads from srcTable, through the adapter's table mappings.
		/// </summary>
		private DataTable FilledTable(DataSet dataSet, string srcTable)
		{
			return dataSet.Tables[DataTableMappingCollection.GetTableMappingBySchemaAction(TableMappings, srcTable, srcTable, MissingMappingAction.Passthrough).DataSetTable];
		}

		private void SetColumnStyle(DataTable dataTable, ObbetecDataReader reader)
		{
			for (int i = 0; i < reader.FieldCount; i++)
			{
				// Columns at or beyond VisibleFieldCount are hidden. This relies on the
				// table's column order matching the reader's field order.
				if (i >= reader.VisibleFieldCount)
				{
					dataTable.Columns[i].ColumnMapping = MappingType.Hidden;
				}
				else
				{
					// A TableOrdinal of UInt64.MaxValue marks a field with no base table,
					// which therefore cannot be written back.
					if (reader.Fields[i].TableOrdinal == UInt64.MaxValue)
					{
						dataTable.Columns[i].ReadOnly = true;
					}
				}
			}
			// The default view permits only the operations the reader reports as allowed.
			dataTable.DefaultView.AllowNew = reader.AllowAdd;
			dataTable.DefaultView.AllowEdit = reader.AllowEdit;
			dataTable.DefaultView.AllowDelete = reader.AllowDelete;
		}
		
		private void InitializeCommandBuilder()
		{
			if (builder == null)
			{
				builder = new ObbetecCommandBuilder(SelectCommand);
			
				// Commands are generated only for the operations the reader allows, and only once
				// per builder.
				if (SelectCommand.ActiveReader.AllowAdd)
				{
					InsertCommand = builder.PrepareInsertCommand();
				}
				if (SelectCommand.ActiveReader.AllowDelete)
				{
					DeleteCommand = builder.MakeDeleteCommand();
				}
				if (SelectCommand.ActiveReader.AllowEdit)
				{
					UpdateCommand = builder.MakeUpdateCommand();
				}
			}
		}

		/// <summary>
		/// Raises the RowUpdated event.
		/// </summary>
		/// <param name="args">A ObbetecRowUpdatedEventArgs that contains the event data. </param>
		protected override void OnRowUpdated(RowUpdatedEventArgs args)
		{
			// After an insert or update, the row is refreshed through the command and its
			// parameters are reset. Deletes skip this because the row is gone.
			if (args.StatementType != StatementType.Delete)
			{
				DataRow row = args.Row;
				ObbetecCommand cmd = (ObbetecCommand) args.Command;
				cmd.UpdateRow(row);
				cmd.ResetParameters();
			}
		}

		/// <summary>
		/// Raises the RowUpdating event.
		/// </summary>
		/// <param name="args">A ObbetecRowUpdatingEventArgs that contains the event data. </param>
		protected override void OnRowUpdating(RowUpdatingEventArgs args)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecRowUpdatedEventArgs"/> class.
		/// </summary>
		/// <param name="dataRow">The data row.</param>
		/// <param name="command">The command.</param>
		/// <param name="statementType">Type of the statement.</param>
		/// <param name="tableMapping">The table mapping.</param>
		/// <returns></returns>
		public virtual RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, DbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new ObbetecRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ObbetecRowUpdatingEventArgs"/> class.
		/// </summary>
		/// <param name="dataRow">The data row.</param>
		/// <param name="command">The command.</param>
		/// <param name="statementType">Type of the statement.</param>
		/// <param name="tableMapping">The table mapping.</param>
		/// <returns></returns>
		public virtual RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, DbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return new ObbetecRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		private ObbetecCommandBuilder builder;
	}
}
